using HutongGames.PlayMaker;
using Pritavex.Core;

namespace Pritavex.ScriptEngine.Actions
{
	/// <summary>
	/// Sets a game flag to value.
	/// </summary>
	public class FlagSet : FsmStateAction
	{
		public string flagName;
		public int value;

		public override void OnEnter()
		{
			GameManager.Instance.SetFlag(flagName, value);
			Finish();
		}
	}
}
