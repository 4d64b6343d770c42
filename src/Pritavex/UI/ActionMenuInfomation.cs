/*
 * Fills the action menu's information panel with a name and a description, and for enemies adds
 * five resistance gauges plus range and hostility text; it also slides the panel in and out. Each
 * typed Initialize overload copies fields from its entity into an ActionMenuInfomation and passes
 * it to the general Initialize, which picks layout A or B by resistPanel. SetGaugeFill turns each
 * resistance into a fill amount and a colour. Visibility is kept in _informationPanelFlag: showing
 * activates the object at once, while hiding waits for the slide-out animation to call
 * SlideOutCallBack.
 */
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.UI.MainMenu;
using UnityEngine;

namespace Pritavex.UI
{
    /// <summary>
    /// Plain data carrier from the typed Initialize overloads to the general one; the defaults
    /// apply to any field an overload leaves unset.
    /// </summary>
    public class ActionMenuInfomation
    {
        /// <summary>
        /// True selects layout B with the gauges, range and state; false selects layout A with only
        /// the name and description.
        /// </summary>
        public bool resistPanel;
        public string name = "アイテム名";
        public string description = "アイテムの説明文";
        /// <summary>
        /// SetGaugeFill reads the resistances on a scale clamped to -100..0.
        /// </summary>
        public float resistFire = 0.0f;
        public float resistElectric = 0.0f;
        public float resistRadioWave = 0.0f;
        public float resistCold = 0.0f;
        public float resistBeam = 0.0f;
        public string range = ("近");
        public string state = ("敵対");
    }

    public class ActionMenuInformation : MonoBehaviour
    {
        #region SerializeField
        [SerializeField] [Header("表示グループA")]
        private GameObject _infomationGroupA;

        [SerializeField] [Header("表示グループB")]
        private GameObject _infomationGroupB;

        [SerializeField] [Header("アイテム名")]
        private TMPro.TextMeshProUGUI[] _name = new TMPro.TextMeshProUGUI[2];

        [SerializeField] [Header("説明文")]
        private TMPro.TextMeshProUGUI[] _description = new TMPro.TextMeshProUGUI[2];

        [SerializeField] [Header("ゲージ用テキスト弱点")]
        private TMPro.TextMeshProUGUI[] _gaugeTextWeak = new TMPro.TextMeshProUGUI[5];

        [SerializeField] [Header("ゲージ用テキスト")]
        private TMPro.TextMeshProUGUI[] _gaugeTextStrong = new TMPro.TextMeshProUGUI[5];

        [SerializeField] [Header("ゲージ用アイコン青")]
        private UnityEngine.UI.Image[] _iconBlue = new UnityEngine.UI.Image[5];

        [SerializeField] [Header("ゲージ用アイコン赤")]
        private UnityEngine.UI.Image[] _iconRed = new UnityEngine.UI.Image[5];

        [SerializeField] [Header("ゲージ用イメージ青")]
        private UnityEngine.UI.Image[] _gaugeBlue = new UnityEngine.UI.Image[5];

        [SerializeField] [Header("ゲージ用イメージ青")]
        private UnityEngine.UI.Image[] _gaugeRed = new UnityEngine.UI.Image[5];

        float _gaugeColorChangeLimit = 0.5f;

        [SerializeField] [Header("距離閾値")]
        private float[] _distanceLimit = new float[3];

        [SerializeField] [Header("距離文言")]
        private string[] _distanceText = new string[3];

        [SerializeField] [Header("状態文言")]
        private string[] _statusText = new string[3];

        [SerializeField] [Header("表示非表示用アニメーション")]
        private MenuSlideInOut _menuInOut;

        [SerializeField][Header("距離状態")]
        private TMPro.TextMeshProUGUI _textRange;

        [SerializeField][Header("敵対状態")]
        private TMPro.TextMeshProUGUI _textState;

        [SerializeField][Header("ボタンテキスト")]
        private TMPro.TextMeshProUGUI[] _buttonText = new TMPro.TextMeshProUGUI[2];

        #endregion

        /// <summary>
        /// These point at the name and description texts of the layout chosen in Initialize.
        /// SetText writes through them, so it must run after they are set.
        /// </summary>
        private TMPro.TextMeshProUGUI _targetName;
        private TMPro.TextMeshProUGUI _targetDescription;

        /// <summary>
        /// The visibility currently wanted. ChangeActive toggles it, and it is read again when the
        /// slide-out finishes.
        /// </summary>
        private bool _informationPanelFlag;

        /// <summary>
        /// 初期化 アイテム
        /// </summary>
        /// <param name="itemEntity"></param>
        public void Initialize(Item.ItemHumanOtherEntity itemEntity)
        {
            ActionMenuInfomation info = new ActionMenuInfomation();

            info.name = itemEntity.MasterData.PublicName;
            info.description = itemEntity.MasterData.Description;

            // Items always use layout A, so their resistances stay 0 and the range and state texts
            // are not updated.
            info.resistPanel = false;

            info.resistFire = 0.0f;
            info.resistElectric = 0.0f;
            info.resistRadioWave = 0.0f;
            info.resistCold = 0.0f;
            info.resistBeam = 0.0f;

            //情報が追加されたら変更する
            info.range = "試";
            info.state = "試";

            Initialize(info);

        }

        /// <summary>
        /// スキルの初期化
        /// </summary>
        /// <param name="skillEntity"></param>
        public void Initialize(SkillEntity skillEntity)
        {
            ActionMenuInfomation info = new ActionMenuInfomation();

            int step = skillEntity.GetMasteringStep();

            // Placeholders in the description are replaced with the parameter set for the skill's
            // current mastering step, so Params must have an entry at that index.
            string text = TextUtils.GetReplaceValue(skillEntity.MasterData.Description, skillEntity.MasterData.Params[step]);

            info.name = skillEntity.MasterData.PublicName;
            info.description = text;

            info.resistPanel = false;

            info.resistFire = 0.0f;
            info.resistElectric = 0.0f;
            info.resistRadioWave = 0.0f;
            info.resistCold = 0.0f;
            info.resistBeam = 0.0f;

            //情報が追加されたら変更する
            info.range = "試";
            info.state = "試";

            Initialize(info);
        }

        /// <summary>
        /// チップ
        /// </summary>
        /// <param name="traitChipEntity"></param>
        public void Initialize(ItemVehicleTraitChipEntity traitChipEntity)
        {
            ActionMenuInfomation info = new ActionMenuInfomation();

            // Chips show their description as stored, without any value replacement.
            string text = traitChipEntity.MasterData.Description;


            info.name = traitChipEntity.MasterData.PublicName;
            info.description = text;

            info.resistPanel = false;

            info.resistFire = 0.0f;
            info.resistElectric = 0.0f;
            info.resistRadioWave = 0.0f;
            info.resistCold = 0.0f;
            info.resistBeam = 0.0f;

            //情報が追加されたら変更する
            info.range = "試";
            info.state = "試";

            Initialize(info);
        }

        /// <summary>
        /// 初期化 敵
        /// </summary>
        /// <param name="enemyEntity"></param>
        /// <param name="enemyBrain"></param>
        public void Initialize(EnemyEntity enemyEntity, EnemyBrain enemyBrain)
        {
            ActionMenuInfomation info = new ActionMenuInfomation();

            info.name = enemyEntity.MasterData.Name;
            info.description = enemyEntity.MasterData.Description;

            info.resistPanel = true;

            // Lightning resistance feeds the electric gauge and Sonic resistance feeds the radio
            // wave gauge.
            info.resistFire = enemyEntity.FireResistance;
            info.resistElectric = enemyEntity.LightningResistance;
            info.resistRadioWave = enemyEntity.SonicResistance;
            info.resistCold = enemyEntity.ColdResistance;
            info.resistBeam = enemyEntity.BeamResistance;

            //情報が追加されたら変更する
            float distance = Utils.GetCharaToCharaDistance(GameManager.Instance.GetPlayerTransform().gameObject, enemyBrain.gameObject);
            // The player-to-enemy distance is bucketed: below 11 is near, below 51 is middle, and
            // anything else is far. A distance of 30, for example, fails the first test and gives
            // 中.
            if (distance < 11f)
            {
                info.range = "近";
            }
            else if (distance < 51f)
            {
                info.range = "中";
            }
            else
            {
                info.range = "遠";
            }

            // The enemy reads as hostile while any battle is on, or while its AI caution level is
            // above zero; only a calm enemy outside battle reads as non-hostile.
            if (BattleManager.IsInWar)
            {
                info.state = "敵対";
            }
            else if (enemyBrain.GetAi().CautionLevel > 0f)
            {
                info.state = "敵対";
            }
            else
            {
                info.state = "非敵対";
            }

            Initialize(info);
        }
        /// <summary>
        /// 初期化 全般
        /// </summary>
        /// <param name="info"></param>
        public void Initialize(ActionMenuInfomation info)
        {
            //敵か、それ以外か判定。表示内容を切り替える。
            if(info.resistPanel == false)
            {
                // Layout A fills only the index 0 name and description; the gauges and the range
                // and state texts keep whatever they last showed.
                _infomationGroupA.SetActive(true);
                _infomationGroupB.SetActive(false);
                _targetName = _name[0];
                _targetDescription = _description[0];
                SetText(info.name, info.description);
            }
            else
            {
                _infomationGroupA.SetActive(false);
                _infomationGroupB.SetActive(true);
                _targetName = _name[1];
                _targetDescription = _description[1];
                SetText(info.name, info.description);

                // Packed in the same order as the gauge arrays, so index i lines up with each
                // gauge element.
                float[] resist = new float[5];
                resist[0] = info.resistFire;
                resist[1] = info.resistElectric;
                resist[2] = info.resistRadioWave;
                resist[3] = info.resistCold;
                resist[4] = info.resistBeam;

                //耐性値を表示
                for (int i = 0; i < resist.Length; i++)
                {
                    SetGaugeFill(_gaugeBlue[i], _gaugeRed[i], _gaugeTextStrong[i], _gaugeTextWeak[i], _iconBlue[i], _iconRed[i], resist[i]);
                }

                //表示用テキスト追加
                _textRange.text = info.range;
                _textState.text = info.state;
            }

            // Runs for both layouts.
            SetPlatformButton();
        }
        /// <summary>
        /// 敵の耐性情報を表示
        /// </summary>
        /// <param name="imageBlue"></param>
        /// <param name="imageRed"></param>
        /// <param name="textBlue"></param>
        /// <param name="textRed"></param>
        /// <param name="iconBlue"></param>
        /// <param name="iconRed"></param>
        /// <param name="gaugeValue"></param>
        private void SetGaugeFill(UnityEngine.UI.Image imageBlue, UnityEngine.UI.Image imageRed, TMPro.TextMeshProUGUI textBlue, TMPro.TextMeshProUGUI textRed, UnityEngine.UI.Image iconBlue, UnityEngine.UI.Image iconRed, float gaugeValue)
        {
            //0～100で表示

            float resistMin = -100.0f;
            float resistMax = 0.0f;

            // Maps a resistance to a fill between 0 and 1 by clamping to -100..0 and then dividing
            // by -100. For example, -40 gives 0.4, -150 clamps to -100 and gives 1, and any
            // positive value clamps to 0 and leaves the gauge empty.
            float t = Mathf.Clamp(gaugeValue, resistMin, resistMax);
            t /= -100.0f;

            imageBlue.fillAmount = t;
            imageRed.fillAmount = t;

            // Only the blue image, icon and text are shown. The red set is hidden, and only the
            // blue set is recoloured below.
            imageBlue.enabled = true;
            imageRed.enabled = false;

            iconBlue.enabled = true;
            iconRed.enabled = false;

            textBlue.enabled = true;
            textRed.enabled = false;

            // The cast truncates toward zero before the comparison, so -40.7 is tested as -40. The
            // RED limit is checked first, so a value under both limits turns red; values at or
            // above the BLUE limit get the normal colour.
            if ((int)gaugeValue < Const.GetInt("ATTRIBUTE_EFFECTIVE_ENEMY_RED"))
            {
                imageBlue.color = UiUtils.GetImageColor(UiUtils.ColorType.RED);
                iconBlue.color = UiUtils.GetImageColor(UiUtils.ColorType.RED);
                textBlue.color = UiUtils.GetImageColor(UiUtils.ColorType.RED);
                return;
            }
            else if ((int)gaugeValue < Const.GetInt("ATTRIBUTE_EFFECTIVE_ENEMY_BLUE"))
            {
                imageBlue.color = UiUtils.GetImageColor(UiUtils.ColorType.BLUE);
                iconBlue.color = UiUtils.GetImageColor(UiUtils.ColorType.BLUE);
                textBlue.color = UiUtils.GetImageColor(UiUtils.ColorType.BLUE);
                return;
            }
            else
            {
                imageBlue.color = UiUtils.GetImageColor(UiUtils.ColorType.NORMAL);
                iconBlue.color = UiUtils.GetImageColor(UiUtils.ColorType.NORMAL);
                textBlue.color = UiUtils.GetImageColor(UiUtils.ColorType.NORMAL);
                return;
            }
        }

        /// <summary>
        /// 名前と説明文を表示
        /// </summary>
        /// <param name="name"></param>
        /// <param name="desc"></param>
        private void SetText(string name, string desc)
        {
            _targetName.text = name;
            _targetDescription.text = desc;
        }

        #region 表示周辺

        private void Start()
        {
            // The panel starts hidden and appears only through SetInformationActive(true).
            gameObject.SetActive(false);
        }

        /// <summary>
        /// インフォメーションパネル切替
        /// </summary>
        public void ChangeActive(bool forceDisable = false)
        {
            // Requests are ignored while the slide animation is still running, so a press
            // mid-animation leaves the flag unchanged.
            if(_menuInOut.IsFinish() == false)
            {
                return;
            }

            //forceeDisableは閉じる処理。デフォルトは開閉を交互に
            if (forceDisable == true)
            {
                // forceDisable always closes the panel; otherwise the flag flips between open and
                // closed.
                _informationPanelFlag = false;
            }
            else if (_informationPanelFlag == true)
            {
                _informationPanelFlag = false;
            }
            else
            {
                _informationPanelFlag = true;
            }

            //表示非表示を行う
            SetInformationActive(_informationPanelFlag);
        }

        /// <summary>
        /// 説明欄を強制的に閉じる
        /// </summary>
        public void ForceClose()
        {
            ChangeActive(true);
        }

        /// <summary>
        /// インフォメーションパネル表示非表示
        /// </summary>
        /// <param name="dispFlag"></param>
        public void SetInformationActive(bool dispFlag)
        {
            // Unlike ChangeActive, this does not wait for a running animation to finish.
            _informationPanelFlag = dispFlag;

            if (_informationPanelFlag == false)
            {
                // Hiding is deferred: the object stays active until the slide-out ends and calls
                // SlideOutCallBack.
                _menuInOut.StartOut(SlideOutCallBack);//表示終了関数を呼び出す
            }
            else
            {
                // Showing activates the object right away.
                gameObject.SetActive(_informationPanelFlag);
            }
        }
        public void SlideOutCallBack()
        {
            // The flag is read when the callback runs, so if the panel was shown again before the
            // slide-out ended, the object stays active.
            gameObject.SetActive(_informationPanelFlag);
        }
        #endregion

        private void SetPlatformButton()
        {
            foreach(var button in _buttonText)
            {
                // Every button text is set to the icon name that UiUtils gives for the ZR button
                // type.
                button.text = UiUtils.GetButtonIconName(UiUtils.IconType.TYPE_ZR);
            }
        }
    }
}
