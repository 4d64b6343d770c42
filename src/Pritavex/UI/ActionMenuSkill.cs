using System.Collections.Generic;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.UI
{
	/// <summary>
	/// The action menu's skill list: the member's learned skills usable in battle, with the uses
	/// left (a used-up skill is sealed). Deciding a skill puts it in data1 and moves on to the item
	/// or weapon the skill needs, else to the menu for its target; a skill on oneself or on a
	/// whole side is decided at once.
	/// </summary>
	public class ActionMenuSkill : ActionMenuBase
	{
		private readonly List<SkillEntity> _skills = new List<SkillEntity>();

		protected override void InitActionMenu()
		{
			_skills.Clear();
			var list = new List<ListControllerParameterBase>();
			foreach (SkillEntity skill in _humanEntity.GetAllLearnedSkills())
			{
				UseTiming timing = skill.MasterData.SkillType;
				if (timing != UseTiming.ACTIVE_ONLY_IN_BATTLE && timing != UseTiming.ACTIVE_ALWAYS) continue;
				var row = new ListControllerParameterBase();
				row.Initialize(ListController.FactorType.SKILL, skill.MasterData.PublicName, false, skill.IsInfinity() ? -1 : skill.GetRemainningCount(), -1, _skills.Count, !skill.IsRemains());
				_skills.Add(skill);
				list.Add(row);
			}
			if (list.Count == 0)
			{
				var blank = new ListControllerParameterBase();
				blank.Initialize(ListController.FactorType.BLANK, GetCautionMessage(), true, -1, -1, 0, true);
				list.Add(blank);
			}
			_listController.Initialize(list, _cursorPositon, 5, Decide, Cancel);
		}

		protected override void Decide(int id)
		{
			if (id >= _skills.Count || !_skills[id].IsRemains()) return;
			SkillEntity skill = _skills[id];
			_info.data1 = skill;
			_info.data2 = null;
			ActionMenuRoot.MenuListType next = ActionMenuRoot.MenuListType.ACTION;
			switch (skill.MasterData.SelectItem)
			{
			case MmSkill.SelectItem.WEAPON: next = ActionMenuRoot.MenuListType.WEAPON; break;
			case MmSkill.SelectItem.OTHER: next = ActionMenuRoot.MenuListType.ITEM; break;
			default:
				switch (skill.MasterData.TargetType)
				{
				case TargetType.ENEMY_SINGLE:
				case TargetType.ENEMY_ALL: next = ActionMenuRoot.MenuListType.ENEMY; break;
				case TargetType.PARTY_SINGLE: next = ActionMenuRoot.MenuListType.HUMAN; break;
				case TargetType.PARTY_VEHICLE_SINGLE: next = ActionMenuRoot.MenuListType.VEHICLE; break;
				default: SetSelfTargets(skill.MasterData.TargetType); break;
				}
				break;
			}
			_decideCallBack(next, id);
			Exit(id, next == ActionMenuRoot.MenuListType.ACTION);
		}

		protected override void Cancel(int id)
		{
			_cancelCallBack(id);
			Exit(id);
		}

		/// <summary>The user acts and is the selected target; a party-wide skill hits every member.</summary>
		private void SetSelfTargets(TargetType targetType)
		{
			GameManager gm = Singleton<GameManager>.Instance;
			var self = ReferenceHelper.Get(gm.FindHumanGameObject(_humanEntity).gameObject, true, true);
			_info.actionCharacter = self;
			_info.selectTarget = self;
			_info.decidedTargets = new List<ReferenceHelper> { self };
			if (targetType != TargetType.PARTY_ALL && targetType != TargetType.PARTY_WALKING_ALL) return;
			_info.decidedTargets.Clear();
			foreach (HumanEntity member in gm.GetAllPartyMembers())
				_info.decidedTargets.Add(ReferenceHelper.Get(gm.FindHumanGameObject(member).gameObject, true, true));
		}
	}
}
