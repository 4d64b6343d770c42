/*
 * Draws the player's name, icon, level, HP and EXP for the HUD and remembers the last values
 * shown, so repeated per-frame calls redraw only on change. HP goes to an interpolating gauge,
 * whose value-change event recolors the main gauge through UiUtils. SetHp also flashes the
 * background between two inspector colors while HP is beyond the first warning level. UpdateExp
 * turns the character's total EXP into progress within the current level, using the MasterManager
 * level table, before passing it to SetExp. Initialize must run first so the recolor listener is
 * attached.
 */
using Dogs.Character;
using Dogs.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Garvaren.UI
{
    /// <summary>
    /// プレイヤーステータス。
    /// </summary>
    public class PlayerStatusModule : MonoBehaviour
    {
        [SerializeField] MenuText _playerName = default;
        [SerializeField] Image _playerIcon = default;
        [SerializeField] CharcterSprites _characterSprites = default;
        [SerializeField] MenuText _lv = default;
        [SerializeField] InterpolationGaugeController _hpGauge = default;
        [SerializeField] MenuText _hpValue = default;
        [SerializeField] MenuText _hpMaxValue = default;
        [SerializeField] HudGaugeController _expGauge = default;
        [SerializeField] Image _bg = default;

        /// <summary>
        /// Length in seconds of one full flash, from the middle color out to each end and back.
        /// </summary>
        [Header("HP僅少警告明滅周期(秒)")] [SerializeField] float _warningFlashCycle = 1.5f;
        [Header("HP僅少警告カラー設定値1"), Tooltip("設定値1と2の間で明滅します。")]
        [SerializeField] Color _hpWarningColor1 = default;
        [Header("HP僅少警告カラー設定値2"), Tooltip("設定値1と2の間で明滅します。")]
        [SerializeField] Color _hpWarningColor2 = default;

        /// <summary>
        /// These caches start at 0, so a first call whose values are exactly 0 is treated as
        /// unchanged and draws nothing.
        /// </summary>
        int _previousHP = default;
        int _previousHPMax = default;
        int _previousLv = default;
        int _previousExp = default;
        int _previousExpMax = default;
        int _previousTotalExp = default;

        /// <summary>
        /// Starts empty, so the first non-empty character ID loads a sprite.
        /// </summary>
        string _previousCharacterId = "";

        /// <summary>
        /// Opaque black, restored whenever HP is at normal or first-level warning.
        /// </summary>
        private Color _defaultBgColor = new Color(0f, 0f, 0f, 1f);

        /// <summary>
        /// 初期化。
        /// </summary>
        public void Initialize()
        {
            _hpGauge.Initialize();
            // Every animated HP value change recolors the main gauge through HPGaugeWarningCheck.
            _hpGauge.OnValueChange.AddListener(HPGaugeWarningCheck);
        }

        public void SetPlayerName(string name)
        {
            if (_playerName == null)
            {
                return;
            }

            _playerName.text = name;
        }

        public void SetPlayerIcon(string characterId)
        {
            if (_playerIcon == null)
            {
                return;
            }

            if (characterId == _previousCharacterId)
            {
                return;
            }

            _previousCharacterId = characterId;

            // Loads the sprite only when the ID changes, thanks to the comparison above.
            _playerIcon.sprite = _characterSprites.GetCharacterSprite(characterId);
        }

        public void SetLv(int lv)
        {
            if (lv == _previousLv)
            {
                return;
            }
            if (_lv == null)
            {
                return;
            }

            _previousLv = lv;
            _lv.text = lv.ToString();
        }

        /// <summary>
        /// HPをセットする。
        /// </summary>
        public void SetHp(int hp, int hpMax)
        {
            // Runs before the unchanged-value check, so the flashing background keeps animating on
            // every call even when HP stays the same.
            HpWarningCheck(hp, hpMax);  // HP表示のタイミングなので、ここに警告を仕込む
            // While the object is inactive in the hierarchy the gauge jumps straight to the value;
            // otherwise it interpolates.
            SetHp(hp, hpMax, !gameObject.activeInHierarchy);
        }

        public void SetHp(int hp, int hpMax, bool immediately)
        {
            // Skips only when both current and max HP match the last values drawn.
            if (hp == _previousHP && hpMax == _previousHPMax)
            {
                return;
            }

            _previousHP = hp;
            _previousHPMax = hpMax;

            if (immediately)
            {
                _hpGauge.UpdateValueImmediately(hp, hpMax);
            }
            else
            {
                _hpGauge.UpdateValue(hp, hpMax);
            }

            _hpValue.text = hp.ToString();
            _hpMaxValue.text = hpMax.ToString();
        }

        /// <summary>
        /// EXPをセットする。
        /// </summary>
        public void SetExp(int exp, int expMax)
        {
            if (_previousExp == exp && _previousExpMax == expMax)
            {
                return;
            }
            _expGauge.UpdateValue(exp, expMax);
        }

        public void UpdateExp(CharacterEntity chara)
        {
            if (chara == null)
            {
                return;
            }

            // Exp is used as the character's cumulative total, and the comparison below skips the
            // table walk when it has not changed.
            int totalExp = chara.Exp;
            if (totalExp == _previousTotalExp)
            {
                return;
            }

            _previousTotalExp = totalExp;

            int maxExp = 0;
            int exp = 0;
            var param = MasterManager.Characters.Find(chara.CharacterId);
            // Finds the first level whose RequiredExp for this character's LevelType exceeds the
            // total. With thresholds 0, 100 and 250 and a total of 130, i is 2, so progress is 30
            // of 150. If no threshold exceeds the total, both values stay 0.
            for (int i = 0; i < MasterManager.Levels.List.Count; i++)
            {
                var param2 = MasterManager.Levels.List[i];
                if (param2.RequiredExp[(int)param.LevelType] > totalExp)
                {
                    int maxTotalExp = param2.RequiredExp[(int)param.LevelType];
                    int minTotalExp = 0;
                    if (i > 0)
                    {
                        minTotalExp = MasterManager.Levels.List[i - 1].RequiredExp[(int)param.LevelType];
                    }

                    maxExp = maxTotalExp - minTotalExp;
                    exp = totalExp - minTotalExp;
                    break;
                }
            }

            SetExp(exp, maxExp);
        }

        public void HpWarningCheck(int hp, int hpMax)
        {
            var hpWarningLevel = UiUtils.GetHpWarningLevel(hp, hpMax);
            // NORMAL and WARNING_LV1 restore the default background; every other level flashes.
            if (hpWarningLevel == UiUtils.HpWarningLevel.NORMAL || hpWarningLevel == UiUtils.HpWarningLevel.WARNING_LV1)
            {
                _bg.color = _defaultBgColor;
            }
            else
            {
                float diffR = _hpWarningColor2.r - _hpWarningColor1.r;
                float diffG = _hpWarningColor2.g - _hpWarningColor1.g;
                float diffB = _hpWarningColor2.b - _hpWarningColor1.b;
                float diffA = _hpWarningColor2.a - _hpWarningColor1.a;

                float flashCycle = _warningFlashCycle;
                // Converts the cycle into an angular speed, so t swings from 0 to 1 and back once
                // per cycle. It uses real time, so the flash is not affected by Time.timeScale.
                float time = (2 * Mathf.PI) / flashCycle;
                float t = 0.5f * (Mathf.Sin(time * Time.realtimeSinceStartup) + 1);

                // Linear blend per channel: t of 0 gives color 1, t of 1 gives color 2, and 0.5
                // gives the midpoint.
                float x = _hpWarningColor1.r + diffR * t;
                float y = _hpWarningColor1.g + diffG * t;
                float z = _hpWarningColor1.b + diffB * t;
                float d = _hpWarningColor1.a + diffA * t;

                _bg.color = new Color(x, y, z, d);
            }
        }

        public void HPGaugeWarningCheck(float value, float maxValue)
        {
            // A zero maximum leaves the gauge color unchanged instead of dividing by zero.
            if (maxValue == 0)
            {
                return;
            }

            Color warningColor = UiUtils.HPWarningCheck(value, maxValue);

            _hpGauge.SetMainGaugeColor(warningColor);
        }
    }
}
