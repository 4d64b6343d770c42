/*
 * Extends MessageWindow with a tutorial layout that has two variants: index 0 with an image and
 * index 1 without, across the title, message, root object and page-scroll arrays. ShowImage looks
 * up the message's image ID, picks the layout and loads the sprite through Addressables. It keeps
 * the last loaded sprite so it can be released before the next load or on ClearImage.
 * ActiveSwitching also repoints the inherited _messageText at the chosen variant, so SetText
 * writes to whichever layout the last switch selected.
 */
using Pritavex.Core;
using Pritavex.Library;
using Pritavex.UI.MainMenu;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pritavex.UI
{
    public class TutorialMessageWindow : MessageWindow
    {
        // オブジェクト・UI等
        [SerializeField] private Image _image;
        [SerializeField, Tooltip("画像あり用、画像無し用の順番に登録してください")] private TMPro.TextMeshProUGUI[] _titleTexts; // オーバーライドしているのでTxt_Titleにも使用注意
        [SerializeField, Tooltip("画像あり用、画像無し用の順番に登録してください")] private TMPro.TextMeshProUGUI[] _messageTexts; // オーバーライドしているのでTxt_Messageにも使用注意
        [SerializeField, Tooltip("画像あり用、画像無し用の順番に登録してください")] private GameObject[] _tutorials;
        [SerializeField, Tooltip("画像あり用、画像無し用の順番に登録してください")] private PageScroll[] _pageScrolls;

        // 変数
        private string _lastImageId;
        private Sprite _loadedFromAddressables; 

        /// <summary>
        /// 画像の表示 ※IDがnullまたは空の場合は表示しない
        /// </summary>
        public void ShowImage(string messageId, UnityAction<bool> completed)
        {
            // IDから画像名を検索し、ロードする
            string imageId = MasterManager.Instance.MessageTexts.Find(messageId).ImageId;
            // An empty image ID clears any loaded sprite and selects the text-only layout.
            // completed is still invoked with true.
            if (string.IsNullOrEmpty(imageId))
            {
                ClearImage();
                ActiveSwitching(false);
                completed?.Invoke(true);
                return;
            }

            // 前回と同じ画像であれば通さない
            if (_lastImageId == imageId)
            {
                // The same ID reuses the sprite already assigned and skips the release and reload.
                ActiveSwitching(true);
                completed?.Invoke(true);
                return;
            }

            // ロード中にちらつくので先に隠しておく
            _image.gameObject.SetActive(false);

            // 前回のロードを開放
            ReleaseAddressablesAsset();

            // ロードして表示
            AssetUtils.LoadAsset<Sprite>(imageId, sprite =>
            {
                // The sprite and ID are stored only once loading finishes, so the release and the
                // same-ID check both refer to the sprite now shown.
                _loadedFromAddressables = sprite;
                _lastImageId = imageId;
                _image.sprite = sprite;
                _image.gameObject.SetActive(true);

                ActiveSwitching(true);
                completed?.Invoke(true);
            }, true, true);
        }

        /// <summary>
        /// Addressablesアセットの開放
        /// </summary>
        private void ReleaseAddressablesAsset()
        {
            if (_loadedFromAddressables != null)
            {
                // Nulling the field after release makes repeated calls do nothing until another
                // sprite is loaded.
                UnityEngine.AddressableAssets.Addressables.Release(_loadedFromAddressables);
                _loadedFromAddressables = null;
            }
        }

        /// <summary>
        /// 画像の非表示
        /// </summary>
        public void ClearImage()
        {
            ReleaseAddressablesAsset();
            // Resetting the ID means the next ShowImage with any non-empty ID loads again.
            _lastImageId = "";
            _image.sprite = null;
        }

        /// <summary>
        /// タイトルの設定
        /// </summary>
        public void SetTitle(string msgid)
        {
            string title = TextUtils.GetTitle(msgid);
            // Both layouts get the title, so either can be shown without setting it again.
            _titleTexts[0].text = title;
            _titleTexts[1].text = title;
        }

        /// <summary>
        /// ページの設定
        /// </summary>
        public void SetPage(string msgid)
        {
            int _currentpage = TextUtils.GetPageCurrent(msgid);
            int _pagemax = TextUtils.GetPageLast(msgid);
            // Show receives the last page and the current page minus one. For example, page 2 of 5
            // gives Show(5, 1).
            _pageScrolls[0].Show(_pagemax, _currentpage - 1);
            _pageScrolls[1].Show(_pagemax, _currentpage - 1);
        }

        /// <summary>
        /// テキストの設定
        /// </summary>
        public void SetText(string text)
        {
            _messageText.text = text;
        }

        /// <summary>
        /// チュートリアル表示の切替
        /// </summary>
        private void ActiveSwitching(bool isImage)
        {
            if (isImage)
            {
                _tutorials[0].SetActive(true);
                _tutorials[1].SetActive(false);
                _messageText = _messageTexts[0];
            }
            else
            {
                _tutorials[0].SetActive(false);
                _tutorials[1].SetActive(true);
                _messageText = _messageTexts[1];
            }
        }
    }
}
