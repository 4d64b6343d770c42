using HutongGames.PlayMaker;

namespace Pritavex.ScriptEngine.Actions
{
	/// <summary>
	/// Ends the owner's running event with result (a negative one refuses or cancels), first
	/// giving back the exclusive control when the script took it.
	/// </summary>
	public class EventEnd : FsmStateAction
	{
		public int result;
		public bool exclusive;

		public override void OnEnter()
		{
			if (exclusive)
			{
				EventScriptEngine.Instance.ExitExclusive(Owner);
			}
			Finish();
			EventScriptEngine.Instance.Finalize(Owner, result);
		}
	}
}
