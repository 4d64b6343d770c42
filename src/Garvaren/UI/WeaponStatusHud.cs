/*
 * Shows one equipment slot's weapon on the HUD: its name and icon colored by mod score, one icon
 * per bullet of capacity, a reload gauge and message, and, when a flag is set, a magazine count
 * taken from inventory. Initalize must run first, because StatusUpdate does nothing before it.
 * After that, each StatusUpdate re-reads the equipped weapon, rebuilds the icons only when the
 * weapon object changes, and ticks a two-state machine. The loaded state mirrors the bullet count
 * and switches to reloading when a reload begins. The reloading state fills the gauge and switches
 * back when the reload ends. Icons come from a UIIconPool.
 */
using System.Collections.Generic;
using Dogs.Character;
using Dogs.Core;
using Dogs.Item;
using Dogs.Master;
using Garvaren.Core;
using Garvaren.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
	public class WeaponStatusHud : MenuSequenceBase
	{
		private enum Weapon_Hud_State
		{
			LODED,
			RELODING
		}

		/// <summary>
		/// State 0: on every tick, shows each icon filled or empty from the weapon's current bullet
		/// count.
		/// </summary>
		private class LoadedState : UIInnerStateBase<WeaponStatusHud>
		{
			private ItemEntity _weapon;

			public LoadedState(WeaponStatusHud weaponStatusHud)
				: base(weaponStatusHud)
			{
				StateID = 0;
			}

			public override void OnStateEnter()
			{
				// Each state uses the weapon captured in its own OnStateEnter, not the HUD's field
				// at update time.
				_weapon = Menu._weapon;
				Menu._reroadingMessage.gameObject.SetActive(false);
				Menu._gaugeController.UpdateValue(0f, 1f);
			}

			public override void StateUpdate()
			{
				if (_weapon == null)
				{
					return;
				}
				for (int i = 0; i < Menu._bullets.Count; i++)
				{
					// With Bullet 5 and 8 icons, icons 0–4 are filled and icons 5–7 are emptied.
					if (i < _weapon.Bullet)
					{
						Menu._bullets[i].FillBullet();
					}
					else
					{
						Menu._bullets[i].EmptyBullet();
					}
				}
				if (_weapon.IsReloading())
				{
					Menu.ChangeState(Weapon_Hud_State.RELODING);
				}
			}

			public override void OnStateExit()
			{
			}
		}

		/// <summary>
		/// State 1: shows the reload message and drives the gauge from GetReloadingProgress against
		/// a maximum of 1.
		/// </summary>
		private class ReloadingState : UIInnerStateBase<WeaponStatusHud>
		{
			private ItemEntity _weapon;

			public ReloadingState(WeaponStatusHud weaponStatusHud)
				: base(weaponStatusHud)
			{
				StateID = 1;
			}

			public override void OnStateEnter()
			{
				_weapon = Menu._weapon;
				Menu._reroadingMessage.gameObject.SetActive(true);
			}

			public override void StateUpdate()
			{
				if (_weapon == null)
				{
					return;
				}
				Menu._gaugeController.UpdateValue(_weapon.GetReloadingProgress(), 1f);
				if (!_weapon.IsReloading())
				{
					// When the reload ends, it plays the finish sound and fills every icon at
					// once. The loaded state then sets the icons from the bullet count on its own
					// update.
					Menu.ChangeState(Weapon_Hud_State.LODED);
					SoundManager.Instance.PlaySe("RELOAD_FINISH", SoundManager.SeType.FX);
					for (int i = 0; i < Menu._bullets.Count; i++)
					{
						Menu._bullets[i].FillBullet();
					}
				}
			}

			public override void OnStateExit()
			{
			}
		}

		[SerializeField]
		private MenuText _weaponName;

		[SerializeField]
		private HudGaugeController _gaugeController;

		[SerializeField]
		private MenuText _reroadingMessage;

		[SerializeField]
		private Transform _bulletsIconRoot;

		[SerializeField]
		private GameObject _bulletPrefab;

		[SerializeField]
		private UIIconPool _bulletPool;

		[SerializeField]
		private Image _weaponIcon;

		[SerializeField]
		private Sprite _cannonSprite;

		[SerializeField]
		private Sprite _mgSprite;

		[SerializeField]
		private Sprite _seSprite;

		[SerializeField]
		private Sprite _cannonBullet;

		[SerializeField]
		private Sprite _machinegunBullet;

		[SerializeField]
		private Sprite _seBullet;

		[SerializeField]
		private float _minBulletSpacing;

		[SerializeField]
		private float _maxBulletSpacing;

		[SerializeField]
		private MenuText _magazineCount;

		[SerializeField]
		private GameObject _magazineCountRoot;

		private bool _initialized;

		private CharacterEntity _player;

		private ItemEntity _weapon;

		private UIInnerStateMachine _stateMachine;

		private LoadedState _loadedState;

		private ReloadingState _reloadingState;

		private CharacterEntity.EquipSlot _equipSlot;

		private List<WeaponStatusHudBullet> _bullets;

		private float _defaultIconWidth;

		private float _defaultIconHeight;

		private float _bulletsRootWidth;

		/// <summary>
		/// Size given up front to the pool and to the icon list.
		/// </summary>
		private const int _bulletPoolMax = 32;

		/// <summary>
		/// X offset added to every icon in the two-row layout.
		/// </summary>
		private const float _halfBulletIconOffset = 3.5f;

		/// <summary>
		/// int.MinValue marks that no count is shown, so the next count, including 0, is always
		/// written.
		/// </summary>
		private int _previousMagazineCount = int.MinValue;

		/// <summary>
		/// Capacities up to this value fit in one full-size row. Larger capacities use two rows at
		/// half scale.
		/// </summary>
		private const int twoLineThreshold = 24;

		private const string cannonMagazineId = "DOID_EXTEND_ITEM_022";

		private const string seMagazineId = "DOID_EXTEND_ITEM_023";

		private const string machinegunMagazineId = "DOID_EXTEND_ITEM_021";

		private const string mameCannonid = "VWID_C_MAME_CANNON";

		private bool _isHardCoreMode;

		public void Initalize(CharacterEntity.EquipSlot slot)
		{
			_equipSlot = slot;
			_player = GameManager.GetActivePc();
			_bullets = new List<WeaponStatusHudBullet>(32);
			_bulletPool.Initialize(32, _bulletsIconRoot);
			_defaultIconWidth = _bulletPrefab.GetComponent<RectTransform>().sizeDelta.x;
			_defaultIconHeight = _bulletPrefab.GetComponent<RectTransform>().sizeDelta.y;
			_loadedState = new LoadedState(this);
			_reloadingState = new ReloadingState(this);
			_stateMachine = new UIInnerStateMachine(_loadedState);
			_reroadingMessage.gameObject.SetActive(false);
			_bulletsRootWidth = _bulletsIconRoot.gameObject.GetComponent<RectTransform>().sizeDelta.x;
			// A flag value of 0 hides the magazine count. Any other value turns on hard-core mode,
			// where the count is shown.
			if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") == 0)
			{
				_magazineCountRoot.SetActive(false);
				_isHardCoreMode = false;
			}
			else
			{
				_isHardCoreMode = true;
			}
			ItemEntity equipment = GameManager.GetActivePc().GetEquipment(slot, true);
			if (equipment == null)
			{
				SetNullWeapon();
			}
			else
			{
				SetWeapon(equipment);
			}
			_initialized = true;
		}

		public void SetWeapon(ItemEntity weapon)
		{
			// The same object reference returns early, so the layout is rebuilt only when a
			// different item is equipped.
			if (_weapon == weapon)
			{
				return;
			}
			if (weapon == null)
			{
				SetNullWeapon();
			}
			else
			{
				UpdateWeaponData(weapon);
			}
		}

		private void SetNullWeapon()
		{
			_weapon = null;
			_weaponIcon.gameObject.SetActive(false);
			_weaponName.text = (string)MasterManager.MessageTexts.Find("COMMON_NO_EQUIP").Text;
			_weaponName.color = Color.white;
			_magazineCount.text = string.Empty;
			_previousMagazineCount = int.MinValue;
			ChangeState(Weapon_Hud_State.LODED);
			ClearBullet();
		}

		private void UpdateWeaponData(ItemEntity weapon)
		{
			if (weapon != null)
			{
				// _weapon is assigned first because LayOutBullet reads it to decide how many
				// trailing icons to empty.
				_weapon = weapon;
				_weaponName.text = (string)_weapon.PublicName;
				_weaponName.color = UiUtils.GetModScoreColor(weapon.GetModTotalScore());
				LayOutBullet(weapon.BulletCapacity, weapon);
				SetWeaponIcon(weapon.Categoly);
				SetWeaponIconColor(weapon.GetModTotalScore());
				SetWeaponMagazineCount(weapon);
				if (weapon.IsReloading())
				{
					ChangeState(Weapon_Hud_State.RELODING);
				}
				else
				{
					ChangeState(Weapon_Hud_State.LODED);
				}
			}
		}

		private void ClearBullet()
		{
			for (int i = 0; i < _bullets.Count; i++)
			{
				if (_bullets[i] != null)
				{
					// Each icon is reset to filled and hidden, then the list is cleared. The
					// objects themselves are not destroyed.
					_bullets[i].OnInActive();
					_bullets[i].gameObject.SetActive(false);
				}
			}
			_bullets.Clear();
		}

		private void LayOutBullet(int capacity, ItemEntity weapon)
		{
			ClearBullet();
			if (capacity <= 24)
			{
				float width = _defaultIconWidth;
				// Spacing is root width divided by capacity, minus the icon width, then clamped.
				// At the minimum, the icon width shrinks instead, so the row still spans the root.
				// For example, root 200, capacity 10 and icon 16 give spacing 4. If the minimum is
				// 6, spacing becomes 6 and the width becomes 14.
				float value = _bulletsRootWidth / capacity - width;
				if (value > _maxBulletSpacing)
				{
					value = _maxBulletSpacing;
				}
				else if (value < _minBulletSpacing)
				{
					value = _minBulletSpacing;
					width = _bulletsRootWidth / capacity - value;
				}
				for (int i = 0; i < capacity; i++)
				{
					WeaponStatusHudBullet bullet = _bulletPool.GetObject().GetComponent<WeaponStatusHudBullet>();
					bullet.FillBullet();
					if (weapon != null)
					{
						bullet.SetSprite(GetBulletSprite(weapon.Categoly));
					}
					_bullets.Add(bullet);
					bullet.SetWidth(width);
					bullet.SetScale(1f);
					// Each icon starts at (width + spacing) × i. This equals i × root width /
					// capacity unless spacing was capped at the maximum.
					bullet.GetComponent<RectTransform>().anchoredPosition = new Vector2((width + value) * i, 0f);
				}
			}
			else
			{
				// The upper row holds half the capacity (rounded down) but never fewer than 24.
				// For example, capacity 30 puts 24 icons above and 6 below, and capacity 60 puts
				// 30 in each row.
				int rowCount = ((capacity / 2 >= 24) ? (capacity / 2) : 24);
				float iconWidth = _defaultIconWidth / 2f;
				float spacing = _bulletsRootWidth / rowCount - iconWidth;
				if (spacing > _maxBulletSpacing / 2f)
				{
					spacing = _maxBulletSpacing / 2f;
				}
				else if (spacing < _minBulletSpacing / 2f)
				{
					spacing = _minBulletSpacing / 2f;
					iconWidth = _bulletsRootWidth / rowCount - spacing;
				}
				for (int j = 0; j < capacity; j++)
				{
					WeaponStatusHudBullet bullet = _bulletPool.GetObject().GetComponent<WeaponStatusHudBullet>();
					bullet.FillBullet();
					if (weapon != null)
					{
						bullet.SetSprite(GetBulletSprite(weapon.Categoly));
					}
					_bullets.Add(bullet);
					bullet.SetScale(0.5f);
					bullet.SetWidth(iconWidth);
					if (j < rowCount)
					{
						// The upper row sits a quarter icon-height above the root's origin, and
						// the lower row sits the same distance below.
						bullet.GetComponent<RectTransform>().anchoredPosition = new Vector2((iconWidth + spacing) * j + 3.5f, _defaultIconHeight / 4f);
					}
					else
					{
						bullet.GetComponent<RectTransform>().anchoredPosition = new Vector2((iconWidth + spacing) * (j - rowCount) + 3.5f, _defaultIconHeight / -4f);
					}
				}
			}
			// Empties icons from the end. For example, capacity 8 with Bullet 5 empties the last
			// 3.
			int emptyCount = _weapon.BulletCapacity - _weapon.Bullet;
			for (int k = 0; k < emptyCount; k++)
			{
				_bullets[_bullets.Count - 1 - k].EmptyBullet();
			}
		}

		public void SetWeaponIcon(WeaponCategoly categoly)
		{
			_weaponIcon.gameObject.SetActive(true);
			switch (categoly)
			{
			case WeaponCategoly.CANNON:
				_weaponIcon.sprite = _cannonSprite;
				break;
			case WeaponCategoly.MACHINEGUN:
				_weaponIcon.sprite = _mgSprite;
				break;
			case WeaponCategoly.SE:
				_weaponIcon.sprite = _seSprite;
				break;
			}
		}

		public void SetWeaponMagazineCount(ItemEntity weapon)
		{
			if (!_isHardCoreMode)
			{
				return;
			}
			if (weapon == null)
			{
				return;
			}
			// This item shows no magazine count. It clears the text and resets the cached count.
			if (weapon.ItemId == "VWID_C_MAME_CANNON")
			{
				if (_magazineCount.text != string.Empty)
				{
					_magazineCount.SetText(string.Empty);
				}
				_previousMagazineCount = int.MinValue;
				return;
			}
			WeaponCategoly categoly = weapon.Categoly;
			int value = 0;
			switch (categoly)
			{
			case WeaponCategoly.CANNON:
				value = InventoryManager.Instance.GetStackInventoryCount("DOID_EXTEND_ITEM_022");
				break;
			case WeaponCategoly.MACHINEGUN:
				value = InventoryManager.Instance.GetStackInventoryCount("DOID_EXTEND_ITEM_021");
				break;
			case WeaponCategoly.SE:
				value = InventoryManager.Instance.GetStackInventoryCount("DOID_EXTEND_ITEM_023");
				break;
			}
			// The text is rewritten only when the count changes. Categories other than the three
			// listed count as 0.
			if (value == _previousMagazineCount)
			{
				return;
			}
			_previousMagazineCount = value;
			_magazineCount.SetText(value.ToString());
		}

		public void SetWeaponIconColor(int modScore)
		{
			_weaponIcon.color = UiUtils.GetModScoreColor(modScore);
		}

		public Sprite GetBulletSprite(WeaponCategoly type)
		{
			switch (type)
			{
			case WeaponCategoly.CANNON:
				return _cannonBullet;
			case WeaponCategoly.MACHINEGUN:
				return _machinegunBullet;
			case WeaponCategoly.SE:
				return _seBullet;
			default:
				return null;
			}
		}

		/// <summary>
		/// Returns the x size of the category's bullet sprite bounds, or 0 for any other category.
		/// </summary>
		public float GetBulletSpriteSize(WeaponCategoly type)
		{
			switch (type)
			{
			case WeaponCategoly.CANNON:
				return _cannonBullet.bounds.size.x;
			case WeaponCategoly.MACHINEGUN:
				return _machinegunBullet.bounds.size.x;
			case WeaponCategoly.SE:
				return _seBullet.bounds.size.x;
			default:
				return 0f;
			}
		}

		public void StatusUpdate()
		{
			if (!_initialized)
			{
				return;
			}
			// A missing player gives null here, which switches the HUD to the no-equipment
			// display.
			SetWeapon(_player?.GetEquipment(_equipSlot, true));
			_stateMachine.StateMachineUpdate();
			if (_weapon != null)
			{
				SetWeaponMagazineCount(_weapon);
			}
		}

		private void ChangeState(Weapon_Hud_State state)
		{
			// Calls made before Initalize builds the machine are ignored.
			if (_stateMachine == null)
			{
				return;
			}
			switch (state)
			{
			case Weapon_Hud_State.LODED:
				_stateMachine.ChangeState(_loadedState);
				break;

			case Weapon_Hud_State.RELODING:
				_stateMachine.ChangeState(_reloadingState);
				break;
			}
		}
	}
}
