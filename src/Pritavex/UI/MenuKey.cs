/*
 * Tracks one named Unity Input button, deriving press and release edges from the held state of
 * consecutive frames, and reports nothing for a few frames after being enabled or refreshed.
 */
using UnityEngine;

namespace Pritavex.UI
{
    public class MenuKey : MonoBehaviour
    {
        const int SAFE_FRAME = 3;

        [SerializeField]
        private string _name;

        //変更時は Refresh() を呼ぶこと
        bool _last = false;
        bool _now = false;
        bool _down = false;
        bool _up = false;
        int _inputSafeFrame = 0;

        void OnEnable()
        {
            Refresh();
        }

        private void Update()
        {
            _last = _now;
            _now = Input.GetButton(_name);

            //入力セーフフレーム
            if (++_inputSafeFrame > SAFE_FRAME)
            {
                _down = !_last && _now;
                _up = _last && !_now;
            }
        }

        public bool Get()
        {
            return _inputSafeFrame > SAFE_FRAME && _now;
        }

        public bool GetDown()
        {
            return _inputSafeFrame > SAFE_FRAME && _down;
        }
        public bool GetUp()
        {
            return _inputSafeFrame > SAFE_FRAME && _up;
        }

        //これ呼ぶと次の Update から数フレームまでは GetDown(), GetUp() は false 扱い（状態変数はFrameごとupdate）
        public void Refresh()
        {
            _inputSafeFrame = 0;
        }
    }
}
