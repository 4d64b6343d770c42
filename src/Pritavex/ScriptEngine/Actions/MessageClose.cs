using HutongGames.PlayMaker;
using Pritavex.UI;

namespace Pritavex.ScriptEngine.Actions
{
	/// <summary>
	/// Closes the message window; the state goes on once it is closed.
	/// </summary>
	public class MessageClose : FsmStateAction
	{
		public override void OnEnter()
		{
			MessageController.Instance.CloseMessage(Finish);
		}
	}
}
