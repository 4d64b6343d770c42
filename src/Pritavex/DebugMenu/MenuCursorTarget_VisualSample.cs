/*
 * Pulses the color of a cursor mark image while this object's MenuCursorTarget is the menu
 * cursor's current target. Awake caches the image, its starting color and a realtime clock. Update
 * advances a phase only while focused, and the On*Proc methods show or hide the mark, restore the
 * color and reset the phase.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Map;
using Pritavex.UI;
using Pritavex.Master;

namespace Pritavex.DebugMenu
{
  public class MenuCursorTarget_VisualSample : UnityEngine.MonoBehaviour
  {
    [SerializeField] MonoBehaviour _cursorMark = null;

    private static readonly float LOOP_DURATION = 1.0f;
    private static readonly Color CURRENT_COLOR = new Color(0.8f, 0.4f, 0.2f);

    private Image _image;
    private Color _color;
    private float _time;
    private float _last;

    void Awake()
    {
      _image = _cursorMark.GetComponent<Image>();
      _color = _image.color;
      _last = Time.realtimeSinceStartup;
    }

    void Update()
    {
      // realtimeSinceStartup ignores Time.timeScale, so the pulse keeps its speed when game time
      // is paused or scaled.
      float now = Time.realtimeSinceStartup;
      float d = now - _last;

      var current = Singleton<MenuCursor>.Instance?.Current;
      if (current == GetComponent<MenuCursorTarget>())
      {
        _time += d;
        if (_time > LOOP_DURATION)
        {
          _time %= LOOP_DURATION;
        }
        // v goes 1, -1, 1 per loop. At _time 0 the color is the original, at 0.25 it is
        // CURRENT_COLOR, and at 0.5 it lies as far past CURRENT_COLOR as the original is before
        // it. The three-argument Color sets alpha to 1.
        var v = Mathf.Cos(2.0f * Mathf.PI * _time / LOOP_DURATION);
        _image.color = new Color(CURRENT_COLOR.r + (_color.r - CURRENT_COLOR.r) * v, CURRENT_COLOR.g + (_color.g - CURRENT_COLOR.g) * v, CURRENT_COLOR.b + (_color.b - CURRENT_COLOR.b) * v);
      }

      // Updated every frame, focused or not, so regaining focus does not add the unfocused gap to
      // _time.
      _last = now;
    }

    /// <summary>
    /// 焦点を得たときに処理されます。
    /// </summary>
    public void OnFocusProc(MenuCursorTarget sendor)
    {
      _cursorMark.enabled = true;
      _time = 0.0f;
    }

    /// <summary>
    /// 焦点を失ったときに処理されます。
    /// </summary>
    public void OnDefocusProc(MenuCursorTarget sendor)
    {
      _image.color = _color;
      _cursorMark.enabled = false;
    }

    /// <summary>
    /// 決定処理を受け取ったときに処理されます。
    /// </summary>
    public void OnDecideProc(MenuCursorTarget sendor)
    {
      _image.color = _color;
      _time = 0.0f;
    }
  }
}
