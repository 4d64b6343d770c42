using System.Collections.Generic;
using HutongGames.PlayMaker;
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.UI;

namespace Pritavex.ScriptEngine.Actions
{
	/// <summary>
	/// Sets a quest's release bits (checkpoints opened) and clear bits. A main quest's go through
	/// its progress pop-up QuestFieldMain, which releases bit 0 as it opens and sets only the bits
	/// of the checkpoints it shows a row for, as it shows them; bit 0 gets no row, so a main
	/// quest's clear bit 0 is not set here (with waitEnd the state goes on once the pop-up has
	/// gone); other quests' are all set through QuestFlagManager.
	/// </summary>
	public class QuestFlagSet : FsmStateAction
	{
		public string questId;
		public int[] releaseBits = new int[0];
		public int[] clearBits = new int[0];
		public bool waitEnd;

		public override void OnEnter()
		{
			if (MasterManager.Instance.QuestGuides.Find(questId).questType == MmQuestGuide.QuestGuideType.MAIN)
			{
				QuestFieldMain.Open(questId, new List<int>(clearBits), new List<int>(releaseBits));
				if (waitEnd)
				{
					return;
				}
			}
			else
			{
				foreach (int bit in releaseBits)
				{
					QuestFlagManager.Instance.SetQuestReleaseFlag(questId, bit, true);
				}
				foreach (int bit in clearBits)
				{
					QuestFlagManager.Instance.SetQuestClearFlag(questId, bit, true);
				}
			}
			Finish();
		}

		public override void OnUpdate()
		{
			if (QuestFieldMain.IsEnd())
			{
				Finish();
			}
		}
	}
}
