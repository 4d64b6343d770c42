/*
 * An action menu entry that carries the skill it represents, set through SetSkillEntity.
 */
using Pritavex.Character;

namespace Pritavex.UI
{
	public class ActionSkillElement : ActionMenuElement
	{
		private SkillEntity _skillEntity;

		public SkillEntity SkillEntity => _skillEntity;

		public void SetSkillEntity(SkillEntity skillEntity)
		{
			_skillEntity = skillEntity;
		}
	}
}
