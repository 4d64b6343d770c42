/*
 * Base MonoBehaviour for equipment description panels: it holds the serialized text, icon and
 * background references and fills in the name, rarity, description, dog-type icon and mod list. It
 * also offers helpers that compare and subtract stats at two-decimal precision. Initialize hides
 * the background and then calls the OnInitialize hook, and SetElements runs the SetTitle and
 * SetModPosition hooks in that order. The four SetItemDescription overloads are empty virtuals
 * here. The rounding helpers all share floorDigit and compareThresHold, so changing either one
 * alters every comparison at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Garvaren.UI
{
    public class EquipItemDescriptionBase : MonoBehaviour
    {
        /// <summary>
        /// Pairs the direction of a stat change with its size; CompareDiff always stores a
        /// non-negative diffValue, so the sign lives only in diff.
        /// </summary>
        public struct DiffParam
        {
            public ItemDescriptionUnit.StatusDiff diff;
            public float diffValue;
            
            public DiffParam(ItemDescriptionUnit.StatusDiff statusDiff, float diffValue)
            {
                this.diff = statusDiff;
                this.diffValue = diffValue;
            }

            public override string ToString()
            {
                // Formats the direction name and size, for example UP/0.3.
                return diff.ToString() + "/" + diffValue;
            }

            /// <summary>
            /// Shared value meaning no comparison: NONE with a size of zero.
            /// </summary>
            public static readonly DiffParam noneDiff = new DiffParam(ItemDescriptionUnit.StatusDiff.NONE, 0.0f);
        }

        protected enum ModSumType
        {
            ADD,
            RATIO,
        }

        [SerializeField]
        protected MenuText _name = null;
        [SerializeField]
        protected MenuText _rarity = null;

        [SerializeField]
        protected MenuText[] _mods;

        [SerializeField]
        protected MenuText[] _modsLv;

        [SerializeField]
        protected MenuText _description = null;

        [SerializeField]
        protected GameObject _descriptionRoot = null;

        [SerializeField]
        private GameObject _bg = null;

        [SerializeField]
        protected UnityEngine.UI.Image _dogTypeIcon = null;

        [SerializeField]
        protected CharcterSprites _iconSprites = null;

        [SerializeField, Header("MODリストの親")]
        protected RectTransform ModListTransform = null;

        [SerializeField, Header("MODの表示位置")]
        protected Vector2 ModListPosition;

        [SerializeField, Header("MOD追加効果ルート")]
        protected GameObject _modEfficientPlate = null;

        /// <summary>
        /// Text fragments for composing labels; none of them change at runtime.
        /// </summary>
        protected readonly string hyphen = " - ";
        protected const string star = "★";
        protected const string cross = "×";
        protected const string space = " ";
        protected const string upDelta = "▲";
        protected const string downDelta = "▼";
        protected const string leftBraket = "(";
        protected const string rightBraket = ")";

        protected const string plus = "+";
        protected const string minus = "-";

        /// <summary>
        /// Opens a rich text size tag at 80 percent, preceded by a space.
        /// </summary>
        protected readonly string fontSizeTag = " <size=80%>";

        /// <summary>
        /// Reused by SetRarity so a new builder is not allocated on each call; it is cleared before
        /// each use.
        /// </summary>
        private System.Text.StringBuilder _strBuilder = new System.Text.StringBuilder();

        protected const string percent = "%";

        /// <summary>
        /// Differences below this count as equal, which matches the 0.01 step that floorDigit
        /// rounds to.
        /// </summary>
        protected const float compareThresHold = 0.01f;

        /// <summary>
        /// Scale for rounding to two decimals: values are multiplied by 100, rounded to an int and
        /// divided back.
        /// </summary>
        protected const float floorDigit = 100.0f;
        protected const string lv = "lv";
        protected Dictionary<int, string> elementsTitle;
        public GameObject BG { get { return _bg; } }

        public void Initialize()
        {
            if(BG != null)
            {
                BG.SetActive(false);
            }

            OnInitialize();
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void SetTitle()
        {

        }

        /// <summary>
        /// Moves the mod list to the anchored position set in the inspector; does nothing when no
        /// list parent is assigned.
        /// </summary>
        protected virtual void SetModPosition()
        {
            if (ModListTransform == null)
            {
                return;
            }

            ModListTransform.anchoredPosition = ModListPosition;
        }

        public void SetElements()
        {
            SetTitle();
            SetModPosition();
        }

        /// <summary>
        /// Rounds through integer hundredths, e.g. 1.234 becomes 123.4, rounds to 123, and returns
        /// 1.23.
        /// </summary>
        public static float CheckDigit(float value)
        {
            return Mathf.RoundToInt(value * floorDigit) / floorDigit;
        }

        /// <summary>
        /// Rounds both values to hundredths before measuring the gap, so 10.004 against 10.0 gives
        /// 1000 and 1000, a diffValue of 0 and EVEN. Otherwise the unrounded values decide the
        /// direction: 10.5 against 10.2 gives diffValue 0.3 and UP, and reverse swaps UP and DOWN.
        /// </summary>
        protected DiffParam CompareDiff(float itemValue, float previousItemValue, bool reverse = false)
        {
            int checkVal = Mathf.RoundToInt(itemValue * floorDigit);
            int checkPreval = Mathf.RoundToInt(previousItemValue * floorDigit);
            float diffValue = Mathf.Abs((checkVal - checkPreval) / floorDigit);
            // NONE is only a starting value; every branch below overwrites it, so CompareDiff
            // never returns NONE.
            var diff = ItemDescriptionUnit.StatusDiff.NONE;
            if (diffValue < compareThresHold)
            {
                diff = ItemDescriptionUnit.StatusDiff.EVEN;
            }
            else if (itemValue > previousItemValue)
            {
                if (reverse)
                {
                    diff = ItemDescriptionUnit.StatusDiff.DOWN;
                }
                else
                {
                    diff = ItemDescriptionUnit.StatusDiff.UP;
                }
            }
            else
            {
                if (reverse)
                {
                    diff = ItemDescriptionUnit.StatusDiff.UP;
                }
                else
                {
                    diff = ItemDescriptionUnit.StatusDiff.DOWN;
                }
            }
            return new DiffParam(diff, diffValue);
        }

        /// <summary>
        /// Colors the name by score through UiUtils.GetModScoreColor; the default score is 0, and
        /// with no name text assigned the call does nothing.
        /// </summary>
        public void SetName(string name, int score = 0)
        {
            if(_name == null)
            {
                return;
            }

            _name.SetText(name);
            _name.color = UiUtils.GetModScoreColor(score);
        }

        public void SetRarity(int rarity)
        {
            if(_rarity == null)
            {
                return;
            }
            // A negative rarity clears the label instead of showing a number.
            if (rarity < 0)
            {
                _rarity.text = string.Empty;
                return;
            }
            _strBuilder.Clear();
            // The label is the WEAPON_SLOT message text followed directly by the number, with no
            // separator.
            _strBuilder.Append((string)Dogs.Core.MasterManager.MessageTexts.Find("WEAPON_SLOT").Text);
            _strBuilder.Append(rarity);
            _rarity.text = _strBuilder.ToString();
        }

        public void SetDescriptionText(string description)
        {
            if(_description == null)
            {
                return;
            }
            _description.text = description;
        }

        public void SetDescriptionVisible(bool active)
        {
            if(_description == null)
            {
                return;
            }
            // Toggles the whole description root rather than the text object; _descriptionRoot
            // must be assigned whenever _description is.
            _descriptionRoot.SetActive(active);
        }

        public void SetDogTypeIcon(Dogs.Master.DogType dogType)
        {
            // Uses the sprite at index 0 for this dog type and hides the icon object when no
            // sprite is found.
            var icon = _iconSprites.GetCharacterSprite(dogType, 0);
            if(icon==null)
            {
                _dogTypeIcon.gameObject.SetActive(false);
                return;
            }
            _dogTypeIcon.sprite = icon;
            _dogTypeIcon.gameObject.SetActive(true);
        }

        /// <summary>
        /// Empty here; an overriding class decides what each overload shows, and the overloads with
        /// a second argument also receive a previous item.
        /// </summary>
        public virtual void SetItemDescription(Dogs.Item.ItemEntity item, bool descriptionVisible = true)
        {

        }

        public virtual void SetItemDescription(Dogs.Item.ItemEntity item, Dogs.Item.ItemEntity preveiousItem, bool descriptionVisible = true)
        {

        }

        public virtual void SetItemDescription(Dogs.Master.MmItem.Param param, bool descriptionVisible = true)
        {

        }

        public virtual void SetItemDescription(Dogs.Master.MmItem.Param param, Dogs.Master.MmItem.Param preveiousItem, bool descriptionVisible = true)
        {

        }

        //武器のパッシブ
        public void SetMod(List<Dogs.Item.ModEntity> mods, int ratity)
        {
            // Clears every mod and level slot first, then fills slots 0 to ratity minus 1. This
            // means ratity must not exceed the length of _mods or _modsLv, and _modsLv must be
            // assigned whenever _mods is. A null mods list leaves every slot blank.
            if (_mods == null)
            {
                return;
            }
            foreach (var mod in _mods)
            {
                mod.text = string.Empty;
            }
            foreach(var modlv in _modsLv)
            {
                modlv.text = string.Empty;
            }

            if (mods == null)
            {
                return;
            }

            // ratity sets how many slots are used; slots within that range but past mods.Count
            // stay blank.
            for (int i = 0; i < ratity; i++)
            {
                if (i < mods.Count)
                {
                    var modName = (string)Dogs.Core.MasterManager.MmMod.Find(mods[i].ModId).ModNamae;
                    var empty = string.Empty;
                    
                    // Splits the master mod name at the first "lv", matched without regard to
                    // case, e.g. "Power Lv2" puts "Lv2" in the level slot and "Power " with its
                    // trailing space in the name slot.
                    int findIndex = modName.IndexOf(lv, System.StringComparison.OrdinalIgnoreCase);
                    if(findIndex != -1)
                    {
                        _modsLv[i].text = modName.Substring(findIndex);
                        _mods[i].text = modName.Remove(findIndex);
                    }
                    else
                    {
                        // Names without a level marker are shown whole, with an empty level slot.
                        _modsLv[i].text = empty;
                        _mods[i].text = modName;
                    }
                }
                else
                {
                    _mods[i].text = string.Empty;
                    _modsLv[i].text = string.Empty;
                }
            }
        }

        //値の等価判定
        protected bool IsValueEqual(float value1, float value2)
        {
            //差分が0.01未満
            if (!(Mathf.Abs(value1 - value2) < compareThresHold))
            {
                // Returns false when the values are 0.01 or more apart; the negated form also
                // sends NaN here, so NaN never counts as equal.
                return false;
            }

            return true;
        }

        //値の減算
        protected float Subtruct(float value1, float value2)
        {
            // Rounds each operand to hundredths before subtracting, so float noise is dropped:
            // 1.234 minus 0.111 becomes 123 minus 11 and returns 1.12.
            int sub1, sub2;

            sub1 = Mathf.RoundToInt(value1 * floorDigit);
            sub2 = Mathf.RoundToInt(value2 * floorDigit);

            return (sub1 - sub2) / floorDigit;

        }

        //MOD追加能力計算
        protected float ModEffecientSum(Dogs.Master.MmMod.ProcessType modType, List<Dogs.Item.ModEntity> mods)
        {
            // Adds the first float parameter of every mod whose ProcessType matches modType; a
            // null or empty list, or no match, gives 0.
            float result = 0.0f;
            if (mods == null)
            {
                return result;
            }
            foreach (var p in mods)
            {
                if (p.MmMod.ProcessType == modType)
                {
                    result += p.MmMod.GetFloatParam(0);
                }
            }
            return result;
        }
    }
}
