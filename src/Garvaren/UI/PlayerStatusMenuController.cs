/*
 * Fills the status menu screen with the active player's name, level, gold and HP when the sequence
 * starts, and recolors the HP gauge by warning thresholds. Initialize, run from MenuInitualize,
 * subscribes HPWarningCheck to the gauge's value-change event, so SetHp sets the text, updates the
 * gauge, and the gauge's event picks the color. The other setters write their text fields
 * directly. Attack, defence and buff change only through their own setters or SetAllStatus.
 * OnCancel closes the menu.
 */
using DG.Tweening;
using Dogs.Core;
using Garvaren.Core;
using Garvaren.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Garvaren.UI
{
    /// <summary>
    /// ステータス画面
    /// </summary>
    public class PlayerStatusMenuController : MenuSequenceBase
    {
        [SerializeField] MenuText _playerName = default;
        [SerializeField] MenuText _lv = default;
        [SerializeField] MenuText _hpValue = default;
        [SerializeField] HudGaugeController _hpGauge = default;
        [SerializeField] MenuText _attack = default;
        [SerializeField] MenuText _defence = default;
        [SerializeField] MenuText _buff = default;
        [SerializeField] Image _buffIcon = default;
        [SerializeField] MenuText _gold = default;
        /// <summary>
        /// Four sprites that SetBuff picks by index: 0 burn, 1 frozen, 2 poison, 3 paralysis.
        /// </summary>
        [SerializeField] Sprite[] _buffIconArray = new Sprite[4];

        public void Initialize()
        {
            // Must run before the first SetHp, or that gauge change happens with no color update
            // attached.
            _hpGauge.OnValueChange.AddListener(HPWarningCheck);
        }

        public void HPWarningCheck(float value, float maxValue)
        {
            // A zero maximum leaves the color as it is and avoids dividing by zero below.
            if (maxValue == 0)
            {
                return;
            }

            // The Const values are percentages, so they are divided by 100 to match the 0 to 1
            // ratio computed below.
            float warningValue1 = Const.Get("DOGS_HP_WARNING_LV1") / 100f;
            float warningValue2 = Const.Get("DOGS_HP_WARNING_LV2") / 100f;

            float ratio = value / maxValue;
            // The LV2 threshold is checked first. With LV1 at 50 and LV2 at 25, 20 of 100 gives
            // orange, 40 of 100 gives yellow and 60 of 100 gives green.
            if (ratio <= warningValue2)
            {
                _hpGauge.SetColor(new Color(1.0f, 0.5f, 0.0f, 1.0f));
                return;
            }

            if (ratio <= warningValue1)
            {
                _hpGauge.SetColor(Color.yellow);
                return;
            }

            _hpGauge.SetColor(Color.green);
        }

        /// <summary>
        /// プレイヤーの名前のセット
        /// </summary>
        public void SetPlayerName(string name)
        {
            _playerName.text = name;
        }

        /// <summary>
        /// Lvをセットする。
        /// </summary>
        public void SetLv(int lv)
        {
            _lv.text = lv.ToString();
        }

        /// <summary>
        /// HPをセットする。
        /// </summary>
        public void SetHp(int hp, int hpMax)
        {
            // Written as current over max, e.g. "45/120", then passed to the gauge, whose change
            // event recolors it.
            _hpValue.text = hp.ToString() + "/" + hpMax.ToString();
            _hpGauge.UpdateValue(hp, hpMax);
        }

        /// <summary>
        /// 攻撃力をセットする。
        /// </summary>
        public void SetAttack(int attack)
        {
            _attack.text = attack.ToString();
        }

        /// <summary>
        /// 防御力をセットする。
        /// </summary>
        public void SetDefence(int defence)
        {
            _defence.text = defence.ToString();
        }

        /// <summary>
        /// Goldをセットする。
        /// </summary>
        public void SetGold(int gold)
        {
            _gold.text = gold.ToString();
        }

        /// <summary>
        /// バフをセットする。
        /// </summary>
        public void SetBuff(UI_BUFF_TEST buff)
        {
            // NONE clears both text and icon; any enum value not listed throws
            // ArgumentOutOfRangeException.
            switch (buff)
            {
                case UI_BUFF_TEST.NONE:
                    _buff.text = null;
                    _buffIcon.sprite = null;
                    break;
                case UI_BUFF_TEST.BURN:
                    _buff.text = "炎上";
                    _buffIcon.sprite = _buffIconArray[0];
                    break;
                case UI_BUFF_TEST.FROZEN:
                    _buff.text = "凍結";
                    _buffIcon.sprite = _buffIconArray[1];
                    break;
                case UI_BUFF_TEST.POIZON:
                    _buff.text = "毒";
                    _buffIcon.sprite = _buffIconArray[2];
                    break;
                case UI_BUFF_TEST.PARALYSIS:
                    _buff.text = "麻痺";
                    _buffIcon.sprite = _buffIconArray[3];
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(buff));
            }
        }

        /// <summary>
        /// Applies name, level, HP, attack, defence, gold and buff in that order through the
        /// individual setters.
        /// </summary>
        public void SetAllStatus(string name, int lv, int hp, int hpMax, int satiation, int satiationMax, int attack, int defence, int gold, UI_BUFF_TEST buff)
        {
            SetPlayerName(name);
            SetLv(lv);
            SetHp(hp, hpMax);
            SetAttack(attack);
            SetDefence(defence);
            SetGold(gold);
            SetBuff(buff);
        }

        public void OnCancel()
        {
            // Cancel closes this menu through the base class's MenuClose.
            MenuClose();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void MenuInitualize()
        {
            Initialize();
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {

        }

        /// <summary>
        /// シーケンス開始。
        /// </summary>
        public override void MenuStart()
        {
            // When GameManager is not ready, the fields keep whatever they last showed, but the
            // sequence still advances.
            if (GameManager.IsReady())
            {
                SetPlayerName(UiUtils.GetCharacterName(GameManager.GetActivePc().CharacterId));
                SetLv(GameManager.GetActivePc().Level);
                SetGold(GameManager.Gold);
                SetHp(GameManager.GetActivePc().Hp, GameManager.GetActivePc().GetMaxHp());
            }

            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuIn()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// Nothing is polled while open, so the screen shows the values captured in MenuStart.
        /// </summary>
        public override void MenuUpdate()
        {

        }

        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// シーケンス完了。
        /// </summary>
        public override void MenuFinish()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }
    }
}
