using HutongGames.PlayMaker;

namespace Pritavex.ScriptEngine.Actions
{
	/// <summary>
	/// Takes the script engine's exclusive control for this script's owner; the state goes on once
	/// control reaches it.
	/// </summary>
	public class EventExclusive : FsmStateAction
	{
		public override void OnEnter()
		{
			EventScriptEngine.Instance.EnterExclusive(Owner, Finish);
		}
	}
}
