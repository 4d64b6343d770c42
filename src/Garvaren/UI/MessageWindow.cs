/*
 * Dialogue window menu that shows master-data messages with a speaker name, portrait, face and
 * background image. It builds on MessageWindowsBase for letter-by-letter text and waiting for the
 * player to advance. Callers drive it through UpdateText once per message, OpenMenu and HideMenu
 * to register callbacks, and the background and face setters. The MenuSequenceBase hooks play the
 * window's in and out animations, pause in-game time and hide the HUD from MenuStart to
 * MenuFinish, and invoke the stored callbacks. Loaded image names are remembered so repeated
 * requests skip reloading, and MenuEnd resets all of that state.
 */
using System;
using Dogs.Master;
using Dogs.Core;
using Garvaren.Core;
using Garvaren.Library;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    public class MessageWindow : MessageWindowsBase
    {

        [SerializeField]
        [Header("メニューイン・アウトアニメーション")]
        private Animator _animator;
        [SerializeField]
        [Header("立ち絵アニメーション")]
        private Animator _portraitAnimator;
        [SerializeField]
        private GameObject _namePlate;
        [SerializeField]
        private MenuText _textName;
        [SerializeField]
        private Image _imageBG;
        [SerializeField]
        private Image _imagePortrait;
        [SerializeField]
        private Image _imageFace;
        [SerializeField]
        private Image _imageWindow;
        /// <summary>
        /// Index 0 serves NORMAL and any other value, index 1 serves TELL, so the array needs two
        /// entries before TELL is used.
        /// </summary>
        [SerializeField]
        private Sprite[] _spriteWindowType;

        // 背景設定コールバック
        private MessageWindowsBase.Callback _setBgCallback;

        // 表示してるかどうか
        private bool isShowPortrait;

        /// <summary>
        /// An empty string means nothing is loaded. Incoming names are compared against these to
        /// skip reloads, so requesting an empty portrait while this is empty does nothing.
        /// </summary>
        private string _currentPortraitImageName = "";
        private string _currentBackgroundImageName = "";
        private string _currentFaceImageName = "";

        /// <summary>
        /// ウインドウのタイプ
        /// </summary>
        public enum WindowType
        {
            NORMAL,
            TELL,
        }

        //--------------------
        // 初期化
        //--------------------
        private void Initialized()
        {
            // A null or non-string start-up value counts as no message and leaves the window
            // blank. Otherwise the message is typed out, and the player's advance press hides the
            // window.
            string startMessageId = _startUpData as string;
            if (string.IsNullOrEmpty(startMessageId))
            {
                ClearName();
                ClearText();
                SetVisibleNameplate(false);
            }
            else
            {
                UpdateText(startMessageId, false, () =>
                {
                    HideMenu(null);
                });
            }

            // The reference may be unset, hence the null-conditional; Init hides the advance icon
            // at zero alpha.
            _nextController?.Init();
        }

        //----------------------------
        // メッセージをスピーカー＆セリフ更新
        //----------------------------
        public void UpdateText(string msgId, bool immediate, Callback complete, bool portraitMove = true)
        {
            // For an unknown id the caller's completion runs at once and nothing on screen
            // changes.
            if (!MasterManager.MessageTexts.Dict.ContainsKey(msgId))
            {
                if (complete != null)
                    complete();
                return;
            }

            var m = MasterManager.MessageTexts.Find(msgId);

            bool showName;
            // With no speaker the nameplate is hidden, but its text is left as it was.
            if (string.IsNullOrEmpty(m.CharacterId))
            {
                showName = false;
            }
            else
            {
                showName = true;
                SetName(GetCharaName(m.CharacterId));
            }

            // ネームプレートのON/OFF
            SetVisibleNameplate(showName);

            // 立ち絵表示をチェック
            SetImagePortrait(m.ImageId, portraitMove);
            // 立ち絵演出用のメッセージかどうか
            bool standOnlyFlag = false;
            // This exact text marks a message that only changes the portrait and shows no text.
            if (m.Text == "<$STAND_ONLY$>")
            {
                standOnlyFlag = true;
            }

            // 立ち絵だけの表示ならウィンドウ、ネームプレートを隠す
            if (standOnlyFlag)
            {
                _imageWindow.enabled = false;
                SetMessageVisible(false);
                // A portrait-only message completes at once instead of waiting for input, so the
                // caller can move straight to the next message.
                if (complete != null)
                    complete();
            }
            else
            {
                _imageWindow.enabled = true;
                SetMessageVisible(true);
                // The completion becomes the page-eject callback, so it fires only after the
                // player dismisses the text.
                ShowText(m.Text, immediate, m.VoiceLabel, complete);
            }
        }

        /// <summary>
        /// 開くまでの処理
        /// </summary>
        public void OpenMenu(Callback complete)
        {
            // Only stores the callback; MenuIn invokes it after the open animation, so it must be
            // set before that stage to take effect.
            _openCallback = complete;
        }

        /// <summary>
        /// メニューインアウト音を再生するかどうかをセット
        /// </summary>
        /// <param name="playMenuInOutSe"></param>
        public void SetPlayMenuInOutSe(bool playMenuInOutSe)
        {
            SetMenuInOutSeFlag(playMenuInOutSe);
        }

        /// <summary>
        /// 閉じるまでの処理
        /// </summary>
        public void HideMenu(Callback complete)
        {
            // The close callback runs later in MenuFinish. With a portrait on screen, closing
            // waits for the portrait Out animation to finish.
            _closeCallback = complete;
            if (isShowPortrait)
            {
                PortraitOut(MenuClose);
            }
            else
            {
                MenuClose();
            }
        }

        /// <summary>
        /// 背景を変更する
        /// </summary>
        /// <param name="backGroundImageName">背景画像</param>
        public void SetBackGround(string backGroundImageName, Callback complete)
        {
            // complete runs only when a new, non-empty image finishes loading; a name equal to the
            // current one, or an empty name, returns without calling it.
            _setBgCallback = complete;
            SetImageBackGround(backGroundImageName);
        }

        /// <summary>
        /// 背景をクリアする
        /// </summary>
        public void ClearBackGround(Callback complete)
        {
            // Forgetting the name lets a later SetBackGround with the same file load it again.
            _currentBackgroundImageName = "";
            _imageBG.sprite = null;
            _imageBG.gameObject.SetActive(false);

            if (complete != null)
            {
                complete();
            }
        }

        public void SetVisibleBackGround(bool visible, Callback complete)
        {
            // Only toggles visibility; the sprite and remembered name are kept, so showing it
            // again needs no reload.
            _imageBG.gameObject.SetActive(visible);
            if (complete != null)
            {
                complete();
            }
        }

        //----------------------------
        // 背景色設定
        //----------------------------
        public void SetColorBackGround(Color color, Callback complete)
        {
            _imageBG.color = color;
            if (complete != null)
                complete();
        }

        //----------------------------
        // ウィンドウタイプ設定
        //----------------------------
        public void SetWindowType(WindowType type)
        {
            Sprite sprite;
            switch (type)
            {
                case WindowType.NORMAL:
                    sprite = _spriteWindowType[0];
                    break;
                case WindowType.TELL:
                    sprite = _spriteWindowType[1];
                    break;
                default:
                    sprite = _spriteWindowType[0];
                    break;
            }

            _imageWindow.sprite = sprite;
        }

        //--------------------
        // スピーカーネーム設定
        //--------------------
        private void SetName(string text)
        {
            _textName.SetText(text);
        }

        //----------------------------
        // ネームプレート表示フラグ
        //----------------------------
        private void SetVisibleNameplate(bool enable)
        {
            if (enable)
            {
                _namePlate.SetActive(true);
            }
            else
            {
                _namePlate.SetActive(false);
            }
        }

        //----------------------------
        // 背景画像のロード・表示
        //----------------------------
        private void SetImageBackGround(string fileName)
        {
            // Without a background Image this returns before touching the remembered name or the
            // callback.
            if (_imageBG == null) return;

            if (_currentBackgroundImageName == fileName)
            {
                return;
            }
            else
            {
                SetImage(_imageBG, fileName, _setBgCallback);
                // The name is recorded when the load is requested, not when its callback runs.
                _currentBackgroundImageName = fileName;
            }
        }

        //--------------------------
        // 立ち絵画像のロード・表示
        //--------------------------
        private void SetImagePortrait(string fileName, bool portraitMove)
        {
            // The same portrait name as before means no change and no animation.
            if (_currentPortraitImageName != fileName)
            {
                _currentPortraitImageName = fileName;

                // When a portrait is showing, it plays Out first, then loads the new one and plays
                // In; an empty name plays only Out.
                if (isShowPortrait)
                {
                    // fileNameが空ならアウトだけ
                    if (string.IsNullOrEmpty(fileName))
                    {
                        PortraitOut();
                    }
                    else
                    {
                        PortraitOut(() =>
                        {
                            SetImage(_imagePortrait, fileName, () =>
                            {
                                PortraitIn(portraitMove);
                            });
                        });
                    }
                }
                else
                {
                    // With no portrait showing it loads and then plays In. An empty name here only
                    // hides the image, because SetImage never calls back for it.
                    SetImage(_imagePortrait, fileName, () =>
                    {
                        PortraitIn(portraitMove);
                    });
                }
            }
        }

        //--------------------------
        // 表情画像のロード・表示
        //--------------------------
        public void SetImageFace(string fileName)
        {
            // The name is stored even when empty, so the sequence "A", "", "A" loads A a second
            // time.
            if (string.IsNullOrEmpty(fileName))
            {
                _imageFace.gameObject.SetActive(false);
            }
            else
            {
                if (_currentFaceImageName != fileName)
                {
                    SetImage(_imageFace, fileName);
                }
            }

            _currentFaceImageName = fileName;
        }

        //----------------------------
        // UnityEngine.UIのImage設定
        //----------------------------
        private void SetImage(Image image, string fileName, Callback callback = null)
        {
            // Hides the image first so the old sprite is not seen while the new one loads; an
            // empty name leaves it hidden and never calls back.
            image.gameObject.SetActive(false);
            if (!string.IsNullOrEmpty(fileName))
            {
                AssetUtils.LoadAsset<Sprite>(fileName, sprite =>
                {
                    image.sprite = sprite;
                    image.gameObject.SetActive(true);
                    if (callback != null)
                    {
                        callback();
                    }
                }, false, true);
            }
        }

        //--------------------
        // spkNameから発言者名文字列をゲットする
        //--------------------
        private string GetCharaName(string id)
        {
            if (MasterManager.Characters.Dict.ContainsKey(id))
            {
                return MasterManager.Characters.Find(id).PublicName;
            }
            else
            {
                // An unknown character id is shown as the name itself, prefixed with "Not Found :
                // ".
                return "Not Found : " + id;
            }
        }

        //--------------------
        // 発言者名のリセット（発言者名が変わる時）
        //--------------------
        private void ClearName()
        {
            _textName.text = "";
        }

        /// <summary>
        /// 確定ボタン入力
        /// </summary>
        public void OnDecide()
        {}

        /// <summary>
        /// キャンセルボタン入力
        /// </summary>
        public void OnCancel()
        {}

        //-------------------------
        // 立ち絵インアニメーション
        //-------------------------
        private void PortraitIn(bool portraitMove, Callback callback = null)
        {
            // Already shown means nothing happens, not even the callback; PortraitOut clears the
            // flag first, which lets the Out-then-In swap pass this check.
            if (isShowPortrait) return;

            isShowPortrait = true;

            // portraitMove chooses between the moving entrance trigger and the static one.
            string trigegrName = portraitMove ? "In" : "In_NotMove";
            _portraitAnimator.SetTrigger(trigegrName);
            if (callback != null)
                StartCoroutine(WaitAnimation(_portraitAnimator, () => callback()));
        }

        private void PortraitOut(Callback callback = null)
        {
            // Nothing happens when no portrait is showing, and the callback is not run; HideMenu
            // checks the flag first, so MenuClose still happens.
            if (!isShowPortrait) return;

            // The flag clears at once, before the Out animation ends, so an immediate PortraitIn
            // is allowed to start.
            isShowPortrait = false;

            _portraitAnimator.SetTrigger("Out");
            if (callback != null)
                StartCoroutine(WaitAnimation(_portraitAnimator, () => callback()));
        }

        /// <summary>
        /// Clearing the remembered names makes the next message reload every image even if a name
        /// repeats.
        /// </summary>
        private void InitImages()
        {
            // 最後に表示した画像を記録する
            _currentPortraitImageName = "";
            _currentBackgroundImageName = "";
            _currentFaceImageName = "";

            // 画像を非表示
            _imageBG.gameObject.SetActive(false);
            _imagePortrait.gameObject.SetActive(false);
            _imageFace.gameObject.SetActive(false);

            // 画像を登録解除
            _imageBG.sprite = null;
            _imagePortrait.sprite = null;
            _imageFace.sprite = null;

            //立ち絵が出ているフラグのOFF
            isShowPortrait = false;
        }

        //----------------------------------------------------------------------------------
        public override void MenuInitualize()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }
        public override void MenuStartWait()
        {
        }
        public override void MenuStart()
        {
            Initialized();

            // In-game time stays paused until MenuFinish resumes it.
            TimeManager.InGameTime.Pause();
            
            // The menu cursor is locked because this window reads advance input itself in
            // ObservePageEject.
            _menuCursor.SetInputLock();

            Singleton<MenuManager>.Instance.ChangeHUDVisible(false);
            // Unlike the base default, this advances without the half-second delay.
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }
        public override void MenuIn()
        {
            _animator.SetTrigger("MenuIn");
            // The open callback fires only once the open animation has played through, just before
            // the sequence advances.
            StartCoroutine(WaitAnimation(_animator, () =>
            {
                _openCallback?.Invoke();
                Singleton<MenuManager>.Instance.MenuSequenceNext(this);
            }));
        }
        public override void MenuUpdate()
        {
        }
        public override void MenuEnd()
        {
            // All images are hidden and forgotten here, before the out stage.
            InitImages();

            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }
        public override void MenuOut()
        {
            _animator.SetTrigger("MenuOut");
            StartCoroutine(WaitAnimation(_animator, () =>
            {
                Singleton<MenuManager>.Instance.MenuSequenceNext(this);
            }));
        }
        public override void MenuFinish()
        {
            // Restores time and the HUD, runs the close callback, then drops all three callbacks
            // so a reused window cannot fire stale ones.
            TimeManager.InGameTime.Resume();
            Singleton<MenuManager>.Instance.ChangeHUDVisible(true);
            _closeCallback?.Invoke();
            _openCallback = null;
            _closeCallback = null;
            _setBgCallback = null;

            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }
        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        // シェーダー用
        Shader m_shader;
        /// <summary>
        /// Created on first use and marked DontSave so the material is not saved with the scene.
        /// </summary>
        Material m_mat;

        /// <summary>
        /// Sent to the shader as _HorizonValue on every rendered frame; the inspector limits it to
        /// 0..1.
        /// </summary>
        [Range(0, 1)]
        public float horizonValue;

        /// <summary>
        /// Unity calls OnRenderImage only on components attached to a camera's GameObject; the
        /// source image is drawn through the material into dest.
        /// </summary>
        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            if (m_mat == null)
            {
                m_shader =  Shader.Find("Hidden/Noise2");
                m_mat = new Material(m_shader);
                m_mat.hideFlags = HideFlags.DontSave;
            }
 
            // The seed changes every rendered frame, so the effect differs from frame to frame.
            m_mat.SetInt("_Seed", Time.frameCount);
            m_mat.SetFloat("_HorizonValue",horizonValue);
            Graphics.Blit(src, dest, m_mat);
        }


        //---------------
        // Unity Function
        //---------------

        private void Update()
        {
            // Time.unscaledTime ignores Time.timeScale, so shaders reading this global keep
            // animating when the time scale is 0.
            Shader.SetGlobalFloat("_UnscaledTime", Time.unscaledTime);
        }
    }
}
