/*
 * Shows a run of numbered messages one after another. On entry the counter is set to startId. The
 * message window is opened first if it is not already the active menu. Each message is shown
 * through UpdateMessage with OnMessageEject as its callback. Each eject either finishes the
 * action, when the counter equals endId, or increments the counter and shows the next message, so
 * the window's callbacks drive the whole sequence.
 */
using HutongGames.PlayMaker;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine.Serialization;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("メッセージを表示する。")]
    public class MessageShowSequential : FsmStateAction
    {
        [RequiredFieldAttribute]
        public string messageId;
        public string faceImageName;
        [RequiredFieldAttribute]
        public int startId;
        [RequiredFieldAttribute]        
        public int endId;
        [RequiredFieldAttribute]
        public bool playMenuInOutSe;
        [RequiredFieldAttribute]
        public MessageWindow.WindowType windowType;
        [RequiredFieldAttribute]
        public bool portraitMove;

        private string _nowPlayMessageID;
        private int _nowPlayCount;

        public override void Reset()
        {
            messageId = null;
            faceImageName = "";
            playMenuInOutSe = true;
            windowType = MessageWindow.WindowType.NORMAL;
            portraitMove = true;
        }

        public override void OnEnter()
        {
            _nowPlayCount = startId;
            ShowMessage();
        }

        void ShowMessage()
        {
            if (MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.MESSAGE_WINDOWS))
            {
                UpdateMessage();
            }
            else
            {
                // Opening the window passes UpdateMessage as the callback, so the first message is
                // shown only once the window has opened.
                MenuManager.Instance.OpenMessageWindow(UpdateMessage, playMenuInOutSe, windowType);
            }
        }

        void UpdateMessage()
        {
            // The id is messageId, an underscore and the counter padded to three digits; for
            // example "EV" with count 7 gives "EV_007".
            _nowPlayMessageID = messageId + "_" + string.Format("{0:000}", _nowPlayCount);
            MenuManager.Instance.UpdateMessageWindow(_nowPlayMessageID, false, OnMessageEject,faceImageName,portraitMove);
        }

        void OnMessageEject()
        {
            // Equality is the only stop test, so endId has to be reachable by counting up one at a
            // time from startId.
            if (_nowPlayCount == endId)
            {
                Finish();
            }
            else
            {
                _nowPlayCount++;
                UpdateMessage();
            }
        }
    }
}
