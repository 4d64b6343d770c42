/*
 * Tints a button image and tracks whether it is held. At Start it adds PointerDown and PointerUp
 * entries to the EventTrigger on that image. Down sets the pressed colour and the flag, and up
 * restores the normal colour. Disabling the component while held resets both and forwards a
 * pointer-up to the trigger.
 */
using Garvaren.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(EventTrigger))]
public class MouseInputAssist : MonoBehaviour
{
    /// <summary>
    /// True from a pointer down until the next pointer up or disable; other scripts can poll it.
    /// </summary>
    public bool IsPointerDown { get; private set; }

    [SerializeField]
    private Image _buttonImage;

    [SerializeField]
    private Color _normalColor;

    [SerializeField]
    private Color _clikedColer;

    private EventTrigger eventTriger;
    
    void Start()
    {
        // The trigger is taken from _buttonImage's GameObject, which needs its own EventTrigger;
        // RequireComponent only guarantees one on this object.
        eventTriger = _buttonImage.GetComponent<EventTrigger>();

        EventTrigger.Entry pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.AddListener(OnPointerDown);

        EventTrigger.Entry pointerUp = new EventTrigger.Entry();
        pointerUp.eventID = EventTriggerType.PointerUp;
        pointerUp.callback.AddListener(OnPointerUp);

        eventTriger.triggers.Add(pointerDown);
        eventTriger.triggers.Add(pointerUp);
    }

    private void OnPointerDown(BaseEventData data)
    {
        SetColor(_clikedColer);
        IsPointerDown = true;
    }

    private void OnPointerUp(BaseEventData data)
    {
        SetColor(_normalColor);
        IsPointerDown = false;
    }

    private void SetColor(Color newColor)
    {
        if(_buttonImage != null)
        {
            _buttonImage.color = newColor;
        }
    }

    //無効化されたとき
    private void OnDisable()
    {
        // Without this reset, disabling mid-press would leave IsPointerDown true and the pressed
        // colour showing, because no pointer-up would arrive.
        if(IsPointerDown == true)
        {
            IsPointerDown = false;
            SetColor(_normalColor);
            if(eventTriger != null)
            {
                // Passes null event data to the trigger's pointer-up, which runs the listeners
                // registered for that event.
                eventTriger.OnPointerUp(null);
            }
        }
    }

    //クリック時コールバック
    public void OnClick()
    {
        Debug.Log("Hey");
    }

    private class OnClickCallback : UnityEvent<UnityAction>
    {
    }
}
