using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Dogs.Core;
using Garvaren.Core;

namespace Garvaren.UI
{
    public class DebugCameraManager : Singleton<DebugCameraManager>
    {
        [SerializeField, Header("カメラオブジェクト")]
        private GameObject _cameraObject;

        [SerializeField, Header("カメラコンポーネント")]
        private Camera _cameraComponent;

        private bool _enabled = false;

        private bool _defaultInitualized = false;
        private Vector3 _defaultRotationAngles;
        private Vector3 _defaultLocalPosition;
        private float _defaultFov;
        private Transform _defaultParent;

        private GameObject _miniMapObject;

        //カメラ移動入力
        private const string INPUT_HUMAN_MOVE_HORIZONTAL = "Move Horizontal";
        private const string INPUT_HUMAN_MOVE_VERTICAL = "Move Vertical";

        //カメラ視点変更入力
        private const string INPUT_CAMERA_HORIZONTAL = "Camera Horizontal";
        private const string INPUT_CAMERA_VERTICAL = "Camera Vertical";

        //移動速度
        private const float CAM_SPEED = 12f;
        private const float ZOOM_SPEED = 6f;

        private void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
#if !UNITY_EDITOR
            _enabled = false;
#endif
            if (!_enabled) {
                return;
            }
            if (_cameraObject == null) {
                return;
            }
            if (_cameraComponent == null) {
                return;
            }

            //メニュー中は抜ける
            if (MenuManager.Instance.IsActiveMenuOpen()) {
                return;
            }

            if (MenuManager.Instance.IsDebugMenuOpen()) {
                return;
            }

            //左右上下移動
            float cx = Input.GetAxis(INPUT_HUMAN_MOVE_HORIZONTAL) * (Time.unscaledDeltaTime * CAM_SPEED);
            float cy = Input.GetAxis(INPUT_HUMAN_MOVE_VERTICAL) * (Time.unscaledDeltaTime * CAM_SPEED);

            if (cx != 0 || cy != 0) {
                if (Input.GetButton(GameManager.GetControllerButtonDecide())) {
					_cameraObject.transform.Translate(this.transform.forward * cy);
				}
                else {
                    _cameraObject.transform.Translate(this.transform.right * cx);
                    _cameraObject.transform.Translate(this.transform.up * cy);
				}
            }

            //視点変更入力

            float cax = Input.GetAxis(INPUT_CAMERA_HORIZONTAL) * -1* (Time.unscaledDeltaTime * CAM_SPEED);
            float cay = Input.GetAxis(INPUT_CAMERA_VERTICAL) * -1* (Time.unscaledDeltaTime * CAM_SPEED);

            if (cax != 0 || cay != 0) {

                Quaternion rot = _cameraObject.transform.localRotation;
                Vector3 rotAngles = rot.eulerAngles;
                rotAngles.x += cay * -1;
                rotAngles.y += cax;
                _cameraObject.transform.localRotation = Quaternion.Euler(rotAngles);
            }

            //ズーム
            if (Input.GetButton("Reload")) {
                _cameraComponent.fieldOfView += (Time.unscaledDeltaTime * ZOOM_SPEED);
            }
            else if (Input.GetButton("Dodge")) {
                _cameraComponent.fieldOfView -= (Time.unscaledDeltaTime * ZOOM_SPEED);
            }

            //対象を向く
            if (Input.GetButton("LockOn")) {
                //とりあえず主人公を向く
                _cameraObject.transform.LookAt(GameManager.GetPlayerGameObject().transform);
            }

            //被写体深度（ぼけ）や描画処理のオンオフ
            if (Input.GetButtonUp(GameManager.GetControllerButtonCancel())) {
                PostProcessLayer ppl = _cameraObject.GetComponent<PostProcessLayer>();
                if (ppl.enabled) {
                    ppl.enabled = false;
                }
                else {
                    ppl.enabled = true;
                }
            }

            //キャラの近くでフォローする
            if (Input.GetButtonUp("Fire Right")) {
                if (_cameraObject.transform.parent == _defaultParent) {
                    SoundManager.Instance.PlaySe("NEW_GAME_START", SoundManager.SeType.COMMON);
                    _cameraObject.transform.parent = _cameraObject.transform.parent.gameObject.transform.parent;
                }
                else {
                    SoundManager.Instance.PlaySe("CURSOR_DECIDE", SoundManager.SeType.COMMON);
                    _cameraObject.transform.parent = _defaultParent;
                }
            }

            //タイムスケール切り替え
            if (Input.GetButtonUp("Fire Left")) {
                if (TimeManager.SystemTime.TimeScale < 1) {
                    SoundManager.Instance.PlaySe("CURSOR_DECIDE", SoundManager.SeType.COMMON);
                    TimeManager.SystemTime.TimeScale = 1;
                }
                else {
                    SoundManager.Instance.PlaySe("NEW_GAME_START", SoundManager.SeType.COMMON);
                    TimeManager.SystemTime.TimeScale = 0;
                }
            }

            //初期位置に戻す
            if (Input.GetButtonUp("Collar Action")) {
                SoundManager.Instance.PlaySe("NEW_GAME_START", SoundManager.SeType.COMMON);
                _cameraObject.transform.parent = _defaultParent;
                _cameraObject.transform.localPosition = _defaultLocalPosition;
                _cameraObject.transform.localRotation = Quaternion.Euler(_defaultRotationAngles);
                _cameraComponent.fieldOfView = _defaultFov;

                PostProcessLayer ppl = _cameraObject.GetComponent<PostProcessLayer>();
                ppl.enabled = true;
            }

            //HUD消し
            if (Input.GetButtonUp("DisposableItemUse01")) {
                MenuManager.Instance.SetHudCanvasVisible(false);
            }

            //ミニマップの表示切り替え
            if (Input.GetButtonUp("DisposableItemUse00")) {
                if (_miniMapObject.activeSelf) {
                    _miniMapObject.SetActive(false);
                }
                else {
                    _miniMapObject.SetActive(true);
                }
            }

            //ミニマップから戻る
			if (Input.GetButtonUp("MiniMapZoom") && IsDebugCameraControl())
			{
				SetDebugCameraControl(false);
				TimeManager.SystemTime.TimeScale = 1f;
            }
        }


        public void SetDebugCameraControl(bool setFlag)
        {
            //デバッグカメラの初期化
            if (setFlag == true) {
                //カメラオブジェクト設定
                _cameraObject = Camera.main.gameObject;
                _cameraComponent = Camera.main;

                if (!_defaultInitualized) {
                    //元の位置に戻すために現在の位置を保存しておく
                    _defaultLocalPosition = new Vector3(_cameraObject.transform.localPosition.x, _cameraObject.transform.localPosition.y, _cameraObject.transform.localPosition.z);
                    Quaternion rot = _cameraObject.transform.localRotation;
                    _defaultRotationAngles = rot.eulerAngles;
                    _defaultFov = _cameraComponent.fieldOfView;
                    _defaultInitualized = true;
                    _defaultParent = _cameraObject.transform.parent;
                }

                //[MiniMap]を探す
                _miniMapObject = GameObject.Find("[MiniMap]");
            }

            //デバッグカメラのON/OFF
            _enabled = setFlag;
        }

        public void ResetDebugCamera()
        {
            //デバッグカメラのカメラオブジェクト設定
            _cameraObject = null;
            _cameraComponent = null;
            _enabled = false;
        }

        public bool IsDebugCameraControl()
        {
            return _enabled;
        }
    }
}
