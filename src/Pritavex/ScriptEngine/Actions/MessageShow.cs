using HutongGames.PlayMaker;
using Pritavex.UI;

namespace Pritavex.ScriptEngine.Actions
{
	/// <summary>
	/// Shows a message (MmMessageText) in the window its type names; the state goes on when the
	/// player turns the page.
	/// </summary>
	public class MessageShow : FsmStateAction
	{
		public string msgId;

		public override void OnEnter()
		{
			MessageController.Instance.ShowMessage(msgId, Finish);
		}
	}
}
