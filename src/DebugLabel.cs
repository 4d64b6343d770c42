/*
 * Moves a UI label to the main camera's screen projection of this object plus an offset.
 */
using UnityEngine;

public class DebugLabel : MonoBehaviour
{
    [SerializeField] private RectTransform _label;
    [SerializeField] private Vector3 _offset;
    
    private void LateUpdate()
    {
        _label.position = RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position + _offset);
    }
}
