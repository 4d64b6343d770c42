/*
 * Drives one row in a menu list. It stores the row id, behavior flags and callbacks, and the list
 * owner calls the On methods as input arrives. Each On method forwards _factorID to its callback
 * if that callback is set. Some flags gate them: the seal flag turns Decide into a failure sound,
 * the cancel flag blocks Cancel, and the limit flags gate Up and Down. SetName writes the label
 * and counts through an ActionMenuElement on the same object and marks names containing "BLANK".
 * SetIcon chooses sprites by FactorType and the equip flag. Because SetName and SetIcon read
 * flags, SetShop must come before SetName and SetEquip before SetIcon for those flags to count.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.UI.MainMenu;

namespace Pritavex.UI
{
    //アイテムリスト内のアイコン設定
    public class ListFactor : MonoBehaviour
    {
        public delegate void Callback();
        /// <summary>
        /// Every callback of this type receives this row's _factorID.
        /// </summary>
        public delegate void CallbackID(int id);

        private CallbackID _callBackLeft;
        private CallbackID _callBackRight;
        private CallbackID _callBackCancel;
        private CallbackID _callBackDecide;
        private CallbackID _callBackFocus;
        private CallbackID _callBackFunctionX;
        private CallbackID _callBackFunctionY;
        private CallbackID _callBackFunctionZR;
        /// <summary>
        /// Called only while _upLimit is set. _callBackDownLimit works the same way with
        /// _downLimit.
        /// </summary>
        private CallbackID _callBackUpLimit;
        private CallbackID _callBackDownLimit;

        /// <summary>
        /// Shown while the row has focus. SetName hides it again.
        /// </summary>
        [SerializeField] GameObject _forcusObject = default;
        [SerializeField] Animator _animator = default;
        /// <summary>
        /// SetIcon needs at least two entries: [0] takes the normal sprite and [1] takes the active
        /// sprite.
        /// </summary>
        [SerializeField] [Header("アイコンオブジェクト")] GameObject[] _iconObject = default;
        [SerializeField] [Header("フォローオブジェクト")] GameObject _followObject = default;
        [SerializeField] [Header("装備中アイコンオブジェクト")] GameObject _equipMarkObject = default;
        [SerializeField] [Header("プライスオブジェクト")] GameObject _priceObject = default;
        [SerializeField] [Header("プライス数字")] TextMeshProUGUI _textPrice = default;
        [SerializeField] [Header("拡張背景-名前")] TextMeshProUGUI _textName = default;
        [SerializeField] [Header("拡張背景-数字")] TextMeshProUGUI _textNumber = default;
        [SerializeField] [Header("クエストクリア用")] GameObject _questClearObject = default;
        /// <summary>
        /// SetIcon reads indexes 0 to 19 here and in the active array below, one per mapped
        /// FactorType in the same order.
        /// </summary>
        [SerializeField] [Header("名前の前につくアイコンスプライト")] Sprite[] _factorIcon = default;
        [SerializeField] [Header("名前の前につくアイコンスプライトアクティブ用")] Sprite[] _factorActiveIcon = default;

        //特別動作フラグ
        private bool _upLimit = false;
        private bool _downLimit = false;
        private bool _sealFlag = false;
        /// <summary>
        /// SetName sets this when the name contains "BLANK".
        /// </summary>
        private bool _blankFlag = false;
        private bool _equipFlag = false;
        /// <summary>
        /// When set, SetName puts a "所持" prefix on the single-count text.
        /// </summary>
        private bool _shopFlag = false;

        //プログラムで参照するID
        private int _factorID = -1;
        private string _name = "";

        /// <summary>
        /// Cancel is allowed by default.
        /// </summary>
        private bool _cancelFlag = true;

        void Start()
        {
        }

        /// <summary>
        /// 汎用LISTのID情報をセット
        /// </summary>
        /// <param name="id"></param>
        public void SetID(int id)
        {
            _factorID = id;
        }

        /// <summary>
        /// 汎用LISTのID情報を取得（ListController側で初期化で行います）
        /// </summary>
        public int GetID()
        {
            return _factorID;
        }

        /// <summary>
        /// ファクターのキャンセルを許可する
        /// </summary>
        /// <param name="setFlag"></param>
        public void SetCanCancel(bool setFlag)
        {
            _cancelFlag = setFlag;
        }

        /// <summary>
        /// 装備中を通知する
        /// </summary>
        /// <param name="setFlag"></param>
        public void SetEquip(bool setFlag)
        {
            _equipFlag = setFlag;
        }

        /// <summary>
        /// ショップ通知
        /// </summary>
        /// <param name="setFlag"></param>
        public void SetShop(bool setFlag)
        {
            _shopFlag = setFlag;
        }

        /// <summary>
        /// ショップ用プライスの設定
        /// </summary>
        /// <param name="price">金額</param>
        /// <param name="sellFlag">売却</param>
        public void SetPrice(int price, bool sellFlag)
        {
            if (null == _priceObject)
            {
                return;
            }
            // A negative price returns before the price object is touched, so any earlier price
            // stays on screen.
            if (price < 0)
            {
                return;
            }
            _priceObject.SetActive(true);

            string priceStr = price.ToString();
            //売却ではない場合は所持金を参照して文字を赤にするかどうかを判定する
            if (false == sellFlag && (price > Singleton<GameManager>.Instance.Gold))
            {
                // Only the opening color tag is prepended; the code adds no closing tag.
                priceStr = UiUtils.GetTextColorTag(UiUtils.ColorType.RED) + price.ToString();
            }

            _textPrice.text = priceStr;
        }

        /// <summary>
        /// 拡張背景の設定
        /// </summary>
        /// <param name="name"></param>
        /// <param name="number"></param>
        public void SetBgName(string name, int number)
        {
            // Both text fields must be assigned, or neither one is updated.
            if(null == _textName)
            {
                return;
            }
            if(null == _textNumber)
            {
                return;
            }

            _textName.text = name;
            _textNumber.text = number.ToString();
        }

        /// <summary>
        /// クエストクリアの通知
        /// </summary>
        /// <param name="setFlag"></param>
        public void SetQuestClear(bool setFlag)
        {
            if (null == _questClearObject)
            {
                return;
            }
            _questClearObject.SetActive(setFlag);
        }

        /// <summary>
        /// リストの上限下限
        /// </summary>
        /// <param name="upLimitFlag"></param>
        /// <param name="downLimitFlag"></param>
        public void SetLimit(bool upLimitFlag, bool downLimitFlag)
        {
            // Passing null clears any limit callbacks set earlier, so after this call OnUp and
            // OnDown do nothing even when a flag is true.
            SetLimitUp(upLimitFlag, null);
            SetLimitDown(downLimitFlag, null);
        }

        /// <summary>
        /// 下限設定コールバック
        /// </summary>
        /// <param name="downLimitFlag"></param>
        /// <param name="down"></param>
        public void SetLimitDown(bool downLimitFlag, CallbackID down)
        {
            _downLimit = downLimitFlag;
            _callBackDownLimit = down;
        }

        /// <summary>
        /// 上限コールバック
        /// </summary>
        /// <param name="upLimitFlag"></param>
        /// <param name="up"></param>
        public void SetLimitUp(bool upLimitFlag, CallbackID up)
        {
            _upLimit = upLimitFlag;
            _callBackUpLimit = up;
        }

        /// <summary>
        /// プラグ使用不可
        /// </summary>
        /// <param name="setFlag"></param>
        public void SetSeal(bool setFlag)
        {
            // A sealed row answers OnDecide with a failure sound instead of the decide callback.
            _sealFlag = setFlag;
        }

        /// <summary>
        /// コールバックセット（nullが許可されている場合は呼ばれてもDecideしない）
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <param name="dicide"></param>
        /// <param name="cancel"></param>
        /// <param name="focus"></param>
        /// <param name="functionX"></param>
        /// <param name="functionY"></param>
        /// <param name="functionZR"></param>
        public void SetCallBack(CallbackID left, CallbackID right, CallbackID dicide, CallbackID cancel, CallbackID focus, CallbackID functionX, CallbackID functionY, CallbackID functionZR)
        {
            // Any of these may be null, and the matching On method then does nothing.
            _callBackLeft = left;
            _callBackRight = right;
            _callBackDecide = dicide;
            _callBackCancel = cancel;
            _callBackFocus = focus;
            _callBackFunctionX = functionX;
            _callBackFunctionY = functionY;
            _callBackFunctionZR = functionZR;
        }

        /// <summary>
        /// 名前の設定カウントはMenuElemntsが持つ見た目のみの設定とする
        /// </summary>
        /// <param name="name"></param>
        /// <param name="nowCount"></param>
        /// <param name="maxCount"></param>
        /// <param name="weight"></param>
        public void SetName(string name, int nowCount = -1, int maxCount = -1, float weight = -1f)
        {
            // The name is stored even when there is no ActionMenuElement, so GetName still returns
            // it.
            _name = name;
            ActionMenuElement obj = this.GetComponent<ActionMenuElement>();
            if (null != obj)
            {
                //空白判定
                if (name.IndexOf("BLANK") != -1)
                {
                    _blankFlag = true;
                    obj.SetName("");
                    obj.HideCounts();
                }
                else
                {
                    _blankFlag = false;
                    obj.SetName(name);
                    // A positive weight takes priority over the counts. Example: weight 1.5 shows
                    // "1.50t".
                    if (weight > 0)
                    {
                        string weightTxt = string.Format("{0:0.00}", weight);
                        obj.ShowCounts(weightTxt + "t", "");
                    }
                    else
                    {
                        // Examples: (-1,-1) and (0,0) hide the counts; (3,-1) shows "×3", or
                        // "所持×3" in shop mode; (2,5) passes "2" and "5" as two separate fields.
                        if (nowCount == -1 && maxCount == -1)
                        {
                            //カウントを表示しない
                            obj.HideCounts();
                        }
                        else if (nowCount == 0 && maxCount == 0)
                        {
                            //カウントを表示しない
                            obj.HideCounts();
                        }
                        else if (maxCount == -1)
                        {
                            if (_shopFlag)
                            {
                                obj.ShowCounts("所持×"+nowCount.ToString(), "");
                            }
                            else
                            {
                                obj.ShowCounts("×" + nowCount.ToString(), "");
                            }
                        }
                        else
                        {
                            obj.ShowCounts(nowCount.ToString(), maxCount.ToString());
                        }
                    }
                }
            }

            //フォーカスオブジェクトがあれば非表示にしておく
            if (_forcusObject != null)
            {
                // Each new name resets the focus highlight, even when there is no
                // ActionMenuElement.
                _forcusObject.SetActive(false);
            }
        }

        /// <summary>
        /// リストのファクターにカーソルが合った
        /// </summary>
        public void OnFocus()
        {
            //線を表示
            if (_forcusObject != null)
            {
                _forcusObject.SetActive(true);
            }

            // The highlight is shown before the callback runs, so the callback can rely on it
            // being visible.
            if (_callBackFocus != null)
            {
                _callBackFocus(_factorID);
            }
        }
        /// <summary>
        /// リストのファクターからカーソルが外れた
        /// </summary>
        public void OnDeFocus()
        {
            //線を非表示
            if (_forcusObject != null)
            {
                _forcusObject.SetActive(false);
            }
        }

        /// <summary>
        /// 入力動作
        /// </summary>
        public void OnUp()
        {
            // Up input does something only at the upper limit, and only when SetLimitUp was given
            // a callback. OnDown follows the same rule for the lower limit.
            if (_upLimit == true && _callBackUpLimit != null)
            {
                _callBackUpLimit(_factorID);
            }
        }
        /// <summary>
        /// 入力動作
        /// </summary>
        public void OnDown()
        {
            if (_downLimit == true && _callBackDownLimit != null)
            {
                _callBackDownLimit(_factorID);
            }
        }

        /// <summary>
        /// 機能１
        /// </summary>
        public void OnFunciton1()
        {
            // The X, Y and ZR functions map to OnFunciton1, 2 and 3 in that order.
            if (_callBackFunctionX == null)
            {
                return;
            }
            _callBackFunctionX(_factorID);
        }

        /// <summary>
        /// 機能２
        /// </summary>
        public void OnFunciton2()
        {
            if (_callBackFunctionY == null)
            {
                return;
            }
            _callBackFunctionY(_factorID);
        }

        /// <summary>
        /// 機能３
        /// </summary>
        public void OnFunciton3()
        {
            if (_callBackFunctionZR == null)
            {
                return;
            }
            _callBackFunctionZR(_factorID);
        }

        /// <summary>
        /// 入力動作
        /// </summary>
        public void OnLeft()
        {
            if (_callBackLeft != null)
            {
                _callBackLeft(_factorID);
            }
        }
        /// <summary>
        /// 入力動作
        /// </summary>
        public void OnRight()
        {
            if (_callBackRight != null)
            {
                _callBackRight(_factorID);
            }
        }

        /// <summary>
        /// リストのファクターを決定
        /// </summary>
        public void OnDecide()
        {
            //使用不可なフラグ持ちの通知は何もしない
            if (_sealFlag)
            {
                //使用不可「sys1_34」
                AkSoundEngine.PostEvent("Play_failed", Singleton<CamController>.Instance.Camera.gameObject);
                // Returning here means a sealed row never reaches the decide callback.
                return;
            }

            if (_callBackDecide != null)
            {
                _callBackDecide(_factorID);
            }
        }

        /// <summary>
        /// リストのファクターをキャンセル
        /// </summary>
        public void OnCancel()
        {
            // SetCanCancel(false) blocks cancel even when a cancel callback is set.
            if (_cancelFlag == false)
            {
                return;
            }
            if (_callBackCancel != null)
            {
                _callBackCancel(_factorID);
            }
        }

        /// <summary>
        /// アイコンの表示状態を変更する
        /// </summary>
        /// <param name="setFlag"></param>
        public void SetIconVisible(bool setFlag)
        {
            foreach (var icon in _iconObject)
            {
                // Null entries in the array are skipped.
                if (null != icon)
                {
                    icon.SetActive(setFlag);
                }
            }
        }

        public bool IsSeal()
        {
            return _sealFlag;
        }

        public bool IsBlank()
        {
            return _blankFlag;
        }

        public string GetName()
        {
            return _name;
        }

        /// <summary>
        /// フォローオブジェクトを表示非表示
        /// </summary>
        /// <param name="setFlag"></param>
        public void SetFollow(bool setFlag)
        {
            if (null == _followObject)
            {
                return;
            }
            _followObject.SetActive(setFlag);
        }

        /// <summary>
        /// アイコンの切り替え
        /// </summary>
        /// <param name="type"></param>
        public void SetIcon(ListController.FactorType type)
        {
            // Only emptiness is checked here. Each sprite array still needs at least 20 entries,
            // or building the tables below throws.
            if (_factorIcon.Length == 0)
            {
                return;
            }
            if (_factorActiveIcon.Length == 0)
            {
                return;
            }
            // Indexing [0] and [1] throws if _iconObject has fewer than two entries.
            if (null == _iconObject[0])
            {
                return;
            }
            if (null == _iconObject[1])
            {
                return;
            }

            // Both tables are rebuilt on every call from the current sprite arrays.
            Dictionary<ListController.FactorType, Sprite> factorIcon = new Dictionary<ListController.FactorType, Sprite>()
            {
                 { ListController.FactorType.MENU_ARMOR, _factorIcon[0] }
                ,{ ListController.FactorType.MENU_CANNON, _factorIcon[1] }
                ,{ ListController.FactorType.MENU_CHARACTERSTIC, _factorIcon[2] }
                ,{ ListController.FactorType.MENU_CONSUMPTION, _factorIcon[3] }
                ,{ ListController.FactorType.MENU_CHASSIS, _factorIcon[4] }
                ,{ ListController.FactorType.MENU_DOG, _factorIcon[5] }
                ,{ ListController.FactorType.MENU_ENGINE, _factorIcon[6] }
                ,{ ListController.FactorType.MENU_MACHINEGUN, _factorIcon[7] }
                ,{ ListController.FactorType.MENU_MATERIAL, _factorIcon[8] }
                ,{ ListController.FactorType.MENU_SE, _factorIcon[9] }
                ,{ ListController.FactorType.MENU_VALUABLES, _factorIcon[10] }
                ,{ ListController.FactorType.MENU_WEAPON, _factorIcon[11] }
                ,{ ListController.FactorType.EQUIP_ACCESSORY, _factorIcon[12] }
                ,{ ListController.FactorType.EQUIP_ARM, _factorIcon[13] }
                ,{ ListController.FactorType.EQUIP_BODY, _factorIcon[14] }
                ,{ ListController.FactorType.EQUIP_FOOT, _factorIcon[15] }
                ,{ ListController.FactorType.EQUIP_HEAD, _factorIcon[16] }
                ,{ ListController.FactorType.EQUIP_WEAPON, _factorIcon[17] }
                ,{ ListController.FactorType.EQUIP_EMARK, _factorIcon[18] }
                ,{ ListController.FactorType.MENU_CHARACTERSTIC_THREE, _factorIcon[19]}
            };
            Dictionary<ListController.FactorType, Sprite> factorActiveIcon = new Dictionary<ListController.FactorType, Sprite>()
            {
                 { ListController.FactorType.MENU_ARMOR, _factorActiveIcon[0] }
                ,{ ListController.FactorType.MENU_CANNON, _factorActiveIcon[1] }
                ,{ ListController.FactorType.MENU_CHARACTERSTIC, _factorActiveIcon[2] }
                ,{ ListController.FactorType.MENU_CONSUMPTION, _factorActiveIcon[3] }
                ,{ ListController.FactorType.MENU_CHASSIS, _factorActiveIcon[4] }
                ,{ ListController.FactorType.MENU_DOG, _factorActiveIcon[5] }
                ,{ ListController.FactorType.MENU_ENGINE, _factorActiveIcon[6] }
                ,{ ListController.FactorType.MENU_MACHINEGUN, _factorActiveIcon[7] }
                ,{ ListController.FactorType.MENU_MATERIAL, _factorActiveIcon[8] }
                ,{ ListController.FactorType.MENU_SE, _factorActiveIcon[9] }
                ,{ ListController.FactorType.MENU_VALUABLES, _factorActiveIcon[10] }
                ,{ ListController.FactorType.MENU_WEAPON, _factorActiveIcon[11] }
                ,{ ListController.FactorType.EQUIP_ACCESSORY, _factorActiveIcon[12] }
                ,{ ListController.FactorType.EQUIP_ARM, _factorActiveIcon[13] }
                ,{ ListController.FactorType.EQUIP_BODY, _factorActiveIcon[14] }
                ,{ ListController.FactorType.EQUIP_FOOT, _factorActiveIcon[15] }
                ,{ ListController.FactorType.EQUIP_HEAD, _factorActiveIcon[16] }
                ,{ ListController.FactorType.EQUIP_WEAPON, _factorActiveIcon[17] }
                ,{ ListController.FactorType.EQUIP_EMARK, _factorActiveIcon[18] }
                ,{ ListController.FactorType.MENU_CHARACTERSTIC_THREE, _factorActiveIcon[19] }
            };

            //テーブルにいるか
            if (!factorIcon.ContainsKey(type))
            {
                return;
            }
            if (!factorActiveIcon.ContainsKey(type))
            {
                return;
            }

            //ジャンル「その他」の場合の処理
            if (ListController.FactorType.EQUIP_EMARK == type)
            {
                // EQUIP_EMARK always uses its own sprites and keeps the equip mark hidden,
                // whatever _equipFlag says.
                _iconObject[0].GetComponent<UnityEngine.UI.Image>().sprite = factorIcon[ListController.FactorType.EQUIP_EMARK];
                _iconObject[1].GetComponent<UnityEngine.UI.Image>().sprite = factorActiveIcon[ListController.FactorType.EQUIP_EMARK];

                //通常時は「装備中」はなしとする
                if (null != _equipMarkObject)
                {
                    _equipMarkObject.SetActive(false);
                }
            }
            else
            {
                //「装備中」の通知
                if (true == _equipFlag)
                {
                    // When there is a separate equip mark object, it shows the equipped state and
                    // the icon keeps the row's own type.
                    if (null != _equipMarkObject)
                    {
                        _equipMarkObject.SetActive(true);
                        _iconObject[0].GetComponent<UnityEngine.UI.Image>().sprite = factorIcon[type];
                        _iconObject[1].GetComponent<UnityEngine.UI.Image>().sprite = factorActiveIcon[type];
                    }
                    else
                    {
                        // Without a mark object, the equipped state is shown by switching the icon
                        // itself to the EQUIP_EMARK sprites.
                        _iconObject[0].GetComponent<UnityEngine.UI.Image>().sprite = factorIcon[ListController.FactorType.EQUIP_EMARK];
                        _iconObject[1].GetComponent<UnityEngine.UI.Image>().sprite = factorActiveIcon[ListController.FactorType.EQUIP_EMARK];
                    }
                }
                else
                {
                    _iconObject[0].GetComponent<UnityEngine.UI.Image>().sprite = factorIcon[type];
                    _iconObject[1].GetComponent<UnityEngine.UI.Image>().sprite = factorActiveIcon[type];

                    //装備中を非表示
                    if (null != _equipMarkObject)
                    {
                        _equipMarkObject.SetActive(false);
                    }
                }
            }
        }
    }
}
