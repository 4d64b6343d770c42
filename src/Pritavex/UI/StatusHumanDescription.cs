/*
 * Each SetUp method casts both items to its panel's type, writes the name and stats through
 * SetText and SetStat, then calls Show to switch to that panel. The stats are read as nullable
 * floats, so a missing item or one of the other kind reaches SetStat as null and shows "？？？" in
 * the normal colour. HideAll turns both panels off.
 */
using Pritavex.Item;
using TMPro;
using UnityEngine;

namespace Pritavex.UI
{
	/// <summary>
	/// The human counterpart of StatusVehicleDescription: shows the weapon or the protector panel
	/// for an item (a null item shows the unknown "？？？" state) and colours each stat against the
	/// item it would replace. A rotation turns the item's preview.
	/// </summary>
	public class StatusHumanDescription : MonoBehaviour
	{
		[SerializeField] private Color _textColorNormal = Color.white;
		[SerializeField] private Color _textColorPositive = Color.blue;
		[SerializeField] private Color _textColorNegative = Color.red;
		[SerializeField] private GameObject _weapon;
		[SerializeField] private GameObject _protector;
		[SerializeField] private Transform _preview;
		[Header("Weapon")]
		[SerializeField] private TextMeshProUGUI _textNameWeapon;
		[SerializeField] private TextMeshProUGUI _textAttack;
		[SerializeField] private TextMeshProUGUI _textAccuracy;
		[SerializeField] private TextMeshProUGUI _textCritical;
		[SerializeField] private TextMeshProUGUI _textRange;
		[Header("Protector")]
		[SerializeField] private TextMeshProUGUI _textNameProtector;
		[SerializeField] private TextMeshProUGUI _textDefence;
		[SerializeField] private TextMeshProUGUI _textDodge;

		public void SetUpWeapon(ItemEntityBase itemEntity, ItemEntityBase beforeItemEntity = null, Vector3? rotation = null)
		{
			// The cast gives null for a protector passed here, so such an item shows as unknown
			// rather than throwing.
			var item = itemEntity as ItemHumanWeaponEntity;
			var before = beforeItemEntity as ItemHumanWeaponEntity;
			SetText(_textNameWeapon, item?.MasterData.PublicName);
			// For example, an item with Accuracy 5 formatted with "+{0}%" shows "+5%".
			SetStat(_textAttack, item?.MasterData.Attack, before?.MasterData.Attack, "{0}");
			SetStat(_textAccuracy, item?.MasterData.Accuracy, before?.MasterData.Accuracy, "+{0}%");
			SetStat(_textCritical, item?.MasterData.CriticalRate, before?.MasterData.CriticalRate, "+{0}%");
			SetStat(_textRange, item?.MasterData.RangeDistance, before?.MasterData.RangeDistance, "{0}m");
			Show(true, rotation);
		}

		public void SetUpProtector(ItemEntityBase itemEntity, ItemEntityBase beforeItemEntity = null, Vector3? rotation = null)
		{
			var item = itemEntity as ItemHumanProtectorEntity;
			var before = beforeItemEntity as ItemHumanProtectorEntity;
			SetText(_textNameProtector, item?.MasterData.PublicName);
			SetStat(_textDefence, item?.MasterData.Defence, before?.MasterData.Defence, "{0}");
			SetStat(_textDodge, item?.MasterData.DodgeRate, before?.MasterData.DodgeRate, "+{0}%");
			Show(false, rotation);
		}

		public void HideAll()
		{
			_weapon?.SetActive(false);
			_protector?.SetActive(false);
		}

		private void Show(bool weapon, Vector3? rotation)
		{
			_weapon?.SetActive(weapon);
			_protector?.SetActive(!weapon);
			// Without a rotation the preview keeps whatever angles it already had.
			if (rotation.HasValue && _preview != null) _preview.localEulerAngles = rotation.Value;
		}

		private void SetText(TextMeshProUGUI text, string value)
		{
			if (text != null) text.text = value ?? "？？？";
		}

		/// <summary>A higher value than the replaced item's shows positive, a lower one negative.</summary>
		private void SetStat(TextMeshProUGUI text, float? value, float? before, string format)
		{
			if (text == null) return;
			// The format string supplies each stat's sign and unit, so the same method serves
			// percentages, metres and plain numbers.
			text.text = value.HasValue ? string.Format(format, value.Value) : "？？？";
			// A missing replaced item means nothing to compare against, so the colour stays
			// normal; Attack 12 against a replaced 10 shows positive, and against 15 negative.
			text.color = !value.HasValue || !before.HasValue || value == before ? _textColorNormal
				: value > before ? _textColorPositive : _textColorNegative;
		}
	}
}
