using HutongGames.PlayMaker;
using Pritavex.Core;

namespace Pritavex.ScriptEngine.Actions
{
	/// <summary>
	/// Sets a quest's release bit (a checkpoint opened) or, with clear, its clear bit, through
	/// QuestFlagManager.
	/// </summary>
	public class QuestFlagSet : FsmStateAction
	{
		public string questId;
		public int bit;
		public bool clear;

		public override void OnEnter()
		{
			if (clear)
			{
				QuestFlagManager.Instance.SetQuestClearFlag(questId, bit, true);
			}
			else
			{
				QuestFlagManager.Instance.SetQuestReleaseFlag(questId, bit, true);
			}
			Finish();
		}
	}
}
