/*
 * Invokes one UnityEvent, so every listener added through AddListener runs each time
 * FinishGetOnOffVehicleAnimation is called.
 */
namespace Pritavex.Character
{
  using UnityEngine;
  
  public class HumanGetOnOffVehicleEvent : MonoBehaviour
  {
    private UnityEngine.Events.UnityEvent _event = new UnityEngine.Events.UnityEvent();

    public void AddListener(UnityEngine.Events.UnityAction listener)
    {
      _event.AddListener(listener);
    }

    public void FinishGetOnOffVehicleAnimation()
    {
      _event.Invoke();
    }
  }
}
