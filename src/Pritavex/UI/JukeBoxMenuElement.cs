/*
 * Represents one jukebox row. Its item id keys a record that supplies the display message and the
 * names of the play and stop events, which are posted to the audio engine on the camera's game
 * object. A canvas group's alpha acts as the playing lamp.
 */
using Pritavex.Core;
using Pritavex.Master;
using UnityEngine;


namespace Pritavex.UI
{
    public class JukeBoxMenuElement : MonoBehaviour
    {
        [SerializeField]private string _itemId;
        [SerializeField]private MenuCursorTarget _target;
        [SerializeField]private int _index;
        [SerializeField]private TMPro.TextMeshProUGUI _textName;
        [SerializeField]private CanvasGroup _lamp;

        private bool _isPlay;
        private bool _canPlay;

        public string ItemId => _itemId;
        public MenuCursorTarget MenuCursorTarget => _target;
        public int Index => _index;
        public TMPro.TextMeshProUGUI Name => _textName;
        public bool IsPlay => _isPlay;
        public bool CanPlay => _canPlay;

        /// <summary>
        /// Overwrites the serialized index with the list position. A false isPlay leaves the
        /// playing state and lamp untouched.
        /// </summary>
        public void Setup(int i,bool isPlay)
        {
            _index = i;

            if (_target == null)
            {
                _target = GetComponent<MenuCursorTarget>();
            }

            if (isPlay)
            {
                _isPlay = true;
                _lamp.alpha = 1.0f;
            }
        }

        public void ClearName()
        {
            _textName.text = "";
            _canPlay = false;
        }

        /// <summary>
        /// The name comes from the record's message id, and only this method makes the row
        /// playable.
        /// </summary>
        public void CompletedDelivery()
        {
            var param = Singleton<MasterManager>.Instance.Record.Find(_itemId);
             _textName.text = TextUtils.GetMessage(param.MsgId);
             _canPlay = true;
        }

        public void PlayBGM()
        {
            _isPlay = true;
            _lamp.alpha = 1.0f;

            var param = Singleton<MasterManager>.Instance.Record.Find(_itemId);
            // The event name is taken from the record, so the record decides which music plays.
            AkSoundEngine.PostEvent(param.PlayBGM, Singleton<CamController>.Instance.Camera.gameObject);
        }

        public void StopBGM()
        {
            _isPlay = false;
            _lamp.alpha = 0.0f;

            var param = Singleton<MasterManager>.Instance.Record.Find(_itemId);
            AkSoundEngine.PostEvent(param.StopBGM, Singleton<CamController>.Instance.Camera.gameObject);
        }
    }
}
