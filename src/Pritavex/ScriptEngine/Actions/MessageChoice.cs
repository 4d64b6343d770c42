using HutongGames.PlayMaker;
using Pritavex.UI;

namespace Pritavex.ScriptEngine.Actions
{
	/// <summary>
	/// Opens the selection window with the messages msgIds; the chosen one sends the event at the
	/// same index of sendEvents.
	/// </summary>
	public class MessageChoice : FsmStateAction
	{
		public string[] msgIds = new string[0];
		public string[] sendEvents = new string[0];

		public override void OnEnter()
		{
			MessageController.Instance.ShowSelection(msgIds, index => Fsm.Event(sendEvents[index]));
		}
	}
}
