using HutongGames.PlayMaker;
using Pritavex.Library;

namespace Pritavex.ScriptEngine.Actions
{
	/// <summary>
	/// Sends trueEvent when the flags meet the condition (ConditionFlag: all of them for AND, any
	/// for OR), falseEvent otherwise.
	/// </summary>
	public class FlagCondition : FsmStateAction
	{
		public ConditionFlag[] flags = new ConditionFlag[0];
		public ConditionFlag.FlagType flagType;
		public string trueEvent;
		public string falseEvent;

		public override void OnEnter()
		{
			Fsm.Event(ConditionFlag.CheckFlag(flags, flagType) ? trueEvent : falseEvent);
		}
	}
}
