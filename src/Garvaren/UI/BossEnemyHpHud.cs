/*
 * Boss variant of the enemy HP display: shows the boss's name after setup, turns position and hide
 * checks into no-ops, and hides itself on death.
 */
using Dogs.Character;
using TMPro;
using UnityEngine;

namespace Garvaren.UI
{
	public class BossEnemyHpHud : EnemyHpHud
	{
		public override void Setup(CharacterEntity entity, GameObject target)
		{
			base.Setup(entity, target);
			this.UpdateEnemyName();
		}

		private void UpdateEnemyName()
		{
			if (this._text == null || this.CharacterEntity == null)
			{
				return;
			}
			this._text.SetText(this.CharacterEntity.Name, true);
		}

		protected override void UpdatePos()
		{
		}

		protected override void CheckHide()
		{
		}

		protected override void Dead()
		{
			this.SetVisible(false);
		}

		[SerializeField]
		[Header("ボスの名前表示")]
		private MenuText _text;
	}
}
