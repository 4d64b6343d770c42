/*
 * Keeps an object from sinking below a height above its owner. In each LateUpdate, the object is
 * put back at its starting local position and then raised, if needed, to the owner's world height
 * plus _heightOffset.
 */
namespace Pritavex.Character
{
    using UnityEngine;

    using Pritavex.Battle;

    /// <summary>
    /// 指定したオブジェクト表面に張り付ける。
    /// </summary>
    public class KeepOnGround : MonoBehaviour
    {
        [SerializeField]
        private float _heightOffset = 0.5f;

        private BattleBrainBase _owner;

        private Vector3 _initialLocalPosition;
        private Vector3 _initialPoint;

        private void Awake()
        {
            // The search starts at this object itself and walks up the parents until it finds a
            // BattleBrainBase.
            for(var t = this.transform; t != null; t = t.parent)
            {
                _owner = t.GetComponent<BattleBrainBase>();
                if(_owner != null) { break; }
            }

            _initialLocalPosition = transform.localPosition;
            _initialPoint = _owner.transform.InverseTransformPoint(transform.position);
        }

        private void LateUpdate()
        {
            // Restoring the local position first undoes the previous frame's lift, so the object
            // comes back down when the owner's height allows. For example, with the owner at y 2
            // and an offset of 0.5, any y below 2.5 becomes 2.5 while x and z stay unchanged.
            transform.localPosition = _initialLocalPosition;

            if(transform.position.y < _owner.transform.position.y + _heightOffset)
            {
                transform.position = new Vector3(transform.position.x, _owner.transform.position.y + _heightOffset, transform.position.z);
            }
        }
    }
}
