/*
 * Shows a controller or keyboard button glyph inside a MenuText by writing a TextMeshPro sprite
 * tag or a key label into it. Start loads a sprite asset for the text from Resources if none is
 * assigned, then writes the glyph through SetIcon, and when _iconSwap is set it toggles the
 * circle, square or keyboard background objects through SetIconBG. OnEnable writes the glyph again
 * each time the object is activated, so the decide/cancel swap setting is re-read whenever the UI
 * is shown. In controller mode SetIcon exchanges A and B when GameManager reports the swap, unless
 * _notButtonSwap is set, and _isKeyboardMode chooses between the controller and keyboard tables.
 * Start and OnEnable do nothing when _buttonText is unassigned.
 */
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using Dogs.Core;

namespace Garvaren.UI
{
    public class ButtonIconController : MonoBehaviour
    {
        // ランダムなボタンアイコン用sprite
        public enum ButtonIconType
        {
            /// <summary>
            /// Each value has one entry in _buttonToIconCodeDictionary, so SetIcon's lookup cannot
            /// miss; a new value needs an entry there too, or the indexer throws
            /// KeyNotFoundException.
            /// </summary>
            TYPE_L,
            TYPE_R,
            TYPE_ZL,
            TYPE_ZR,
            TYPE_X,
            TYPE_Y,
            TYPE_A,
            TYPE_B,
            TYPE_PLUS,
            TYPE_MINUS,
            TYPE_CROSS_UP,
            TYPE_CROSS_DOWN,
            TYPE_CROSS_LEFT,
            TYPE_CROSS_RIGHT
        }

        // キーボード用sprite
        public enum KeyboardIconType
        {
            /// <summary>
            /// Every value, NONE included, has an entry in _keyBoardDictionary, where NONE yields
            /// an empty label.
            /// </summary>
            NONE,
            DECISION,		    //「決定」ボタン
            CANCEL,			    //「キャンセル」ボタン
            LEFT_ATTACK,		//「左腕での攻撃」ボタン
            MIDDLE_ATTACK,	    //「中央腕での攻撃」ボタン
            RIGHT_ATTACK,	    //「右腕での攻撃」ボタン
            COLLAR_ACTION,		//「襟」ボタン
            RELOAD,			    //「途中装填」ボタン
            LOCKON,			    //「ロックオン」ボタン
            DODGE,			    //「回避」ボタン
            USE_ITEM_1,		    //「回復アイテム首」ボタン
            USE_ITEM_2,		    //「移動アイテム首」ボタン
            MAP,				//「マップ」ボタン
            MAIN_MENU,		    //「メインメニュー」ボタン
            SYSTEM_MENU,	    //「システムメニュー」ボタン
            MULTIPLE_SELECTION,	//「複数選択」ボタン
            UNEQUIPMENT,		//「装備外す」ボタン
            AUTO_SOLD,          //「オートセール」ボタン
            SORT,		        //「ソート」ボタン
            CHARACTER_SWITCHING //「キャラ切り替え」ボタン
        }

        /// <summary>
        /// Selects which sprite asset SetGraphicFont loads; NONE has no entry in
        /// _graphicFontDictionary, so it must never reach that lookup or the indexer throws.
        /// </summary>
        public enum ButtonGuideType
        {
            NONE,
            STEAM,
            NINTENDO,
            SONY
        }

        // テキスト
        [SerializeField, Header("ボタンテキスト")]
        private MenuText _buttonText = null;

        // ボタン種別
        [SerializeField, Header("ボタンアイコンタイプ")]
        private ButtonIconType _buttonIconType = ButtonIconType.TYPE_L;
        // キーボードボタン種別
        [SerializeField, Header("ボタンアイコンタイプ:キーボード用")]
        private KeyboardIconType _keyboardIconType = KeyboardIconType.NONE;

        //アイコン画像用null
        [SerializeField, Header("ボタンアイコンの画面(丸)")]
        private GameObject _circleIcon = null;
        [SerializeField, Header("ボタンアイコンの画像(四角)")]
        private GameObject _squareIcon = null;
        [SerializeField, Header("ボタンアイコンの画像(キーボード)")]
        private GameObject _keyboardIcon = null;

        /// <summary>
        /// When true, Start calls SetIconBG, which calls SetActive on all three background objects,
        /// so each of them must then be assigned.
        /// </summary>
        [SerializeField, Header("ボタンアイコンの背景（四角または丸）を自動化をする")]
        private bool _iconSwap = false;

        /// <summary>
        /// When true, SetIcon ignores the global decide/cancel swap and shows the configured button
        /// as it is.
        /// </summary>
        [SerializeField, Header("ボタンのスワップを無効化する")]
        private bool _notButtonSwap = false;

        //参照先
        private Dictionary<ButtonGuideType, string> _graphicFontDictionary = new Dictionary<ButtonGuideType, string>()
        {
            {ButtonGuideType.STEAM,"GraphicFont_Steam"},
            {ButtonGuideType.NINTENDO,"GraphicFont_Switch"},
            {ButtonGuideType.SONY,"GraphicFont_PS4"}
        };

        // テキストのリンク
        private Dictionary<ButtonIconType, string> _buttonToIconCodeDictionary = new Dictionary<ButtonIconType, string>()
        {
            {ButtonIconType.TYPE_L,"<sprite index=14>" },
            {ButtonIconType.TYPE_R,"<sprite index=16>" },
            {ButtonIconType.TYPE_ZL,"<sprite index=15>" },
            {ButtonIconType.TYPE_ZR,"<sprite index=17>" },
            {ButtonIconType.TYPE_X,"<sprite index=12>" },
            {ButtonIconType.TYPE_Y,"<sprite index=13>" },
            {ButtonIconType.TYPE_A,"<sprite index=10>" },
            {ButtonIconType.TYPE_B,"<sprite index=11>" },
            {ButtonIconType.TYPE_PLUS,"<sprite index=19>" },
            {ButtonIconType.TYPE_MINUS,"<sprite index=18>" },
            {ButtonIconType.TYPE_CROSS_UP,"<sprite index=24>" },
            {ButtonIconType.TYPE_CROSS_RIGHT,"<sprite index=25>" },
            {ButtonIconType.TYPE_CROSS_LEFT,"<sprite index=26>" },
            {ButtonIconType.TYPE_CROSS_DOWN,"<sprite index=27>" }
        };

        // キーボード用
        private Dictionary<ButtonIconType, string> _buttonToKeyBoardDictionary = new Dictionary<ButtonIconType, string>()
        {
            {ButtonIconType.TYPE_L,"T" },
            {ButtonIconType.TYPE_R,"Y" },
            {ButtonIconType.TYPE_ZL,"G" },
            {ButtonIconType.TYPE_ZR,"H" },
            {ButtonIconType.TYPE_X,"Z" },
            {ButtonIconType.TYPE_Y,"X" },
            {ButtonIconType.TYPE_A,"C" },
            {ButtonIconType.TYPE_B,"V" },
            {ButtonIconType.TYPE_PLUS,"F1" },
            {ButtonIconType.TYPE_MINUS,"F2" },
            {ButtonIconType.TYPE_CROSS_UP,"W" },
            {ButtonIconType.TYPE_CROSS_RIGHT,"D" },
            {ButtonIconType.TYPE_CROSS_LEFT,"A" },
            {ButtonIconType.TYPE_CROSS_DOWN,"S" }
        };

        /// <summary>
        /// MULTIPLE_SELECTION and UNEQUIPMENT both map to E, so a label alone does not tell those
        /// actions apart.
        /// </summary>
        private Dictionary<KeyboardIconType, string> _keyBoardDictionary = new Dictionary<KeyboardIconType, string>()
        {
            {KeyboardIconType.NONE,""},
            {KeyboardIconType.DECISION,"F"},
            {KeyboardIconType.CANCEL,"C"},
            {KeyboardIconType.LEFT_ATTACK,"J"},                //左側攻撃
            {KeyboardIconType.MIDDLE_ATTACK,"K"},             //中央攻撃
            {KeyboardIconType.RIGHT_ATTACK,"L"},              //右側攻撃
            {KeyboardIconType.COLLAR_ACTION,"U"},             //襟
            {KeyboardIconType.RELOAD,"R"},                    //途中装填
            {KeyboardIconType.LOCKON,"Shift"},                //ロックオン
            {KeyboardIconType.DODGE,"Space"},                 //回避
            {KeyboardIconType.USE_ITEM_1,"1"},                //アイテムスロット1(回復)
            {KeyboardIconType.USE_ITEM_2,"2"},                //アイテムスロット2(移動)
            {KeyboardIconType.MAP,"M"},                       //ミニマップ
            {KeyboardIconType.MAIN_MENU,"Q"},                 //メインメニュー
            {KeyboardIconType.SYSTEM_MENU,"P"},               //システムメニュー
            {KeyboardIconType.MULTIPLE_SELECTION,"E"},        //複数選択
            {KeyboardIconType.UNEQUIPMENT,"E"},               //装備外す
            {KeyboardIconType.AUTO_SOLD,"G"},                 //オートセールON
            {KeyboardIconType.SORT,"X"},                      //装備アイテムのソート
            {KeyboardIconType.CHARACTER_SWITCHING,"Z"}        //キャラクターの切り替え
        };

        // キーボードを使用しているか
        private bool _isKeyboardMode = false;

        // 初期化
        private void Start()
        {
            // テキストが nullなら終了
            if (_buttonText == null)
            {
                // Without a target text nothing can be drawn, so font loading and background setup
                // are skipped as well.
                return;
            }

            // Start always begins in controller mode, and the font is loaded before SetIcon so
            // that the sprite tag SetIcon writes has an asset to resolve against.
            _isKeyboardMode = false;

            // フォントをセットする
            SetGraphicFont();

            // フォントアイコンとsprite(アイコン)画像をセットする
            SetIcon(_buttonIconType, _keyboardIconType);

            // アイコン画像を切り替える
            if (_iconSwap == true)
            {
                // The background is chosen from the configured type, not the swapped one; A and B
                // fall in the same circle case, so the swap never changes the background.
                SetIconBG(_buttonIconType);
            }
        }

        // 随時更新
        private void LateUpdate()
        {
            // テキストが nullなら終了
            if (_buttonText == null)
            {
                return;
            }
        }


        // オブジェクトが Enableになるたびに呼び出される
        private void OnEnable()
        {
            // テキストが nullなら終了
            if (_buttonText == null)
            {
                return;
            }

            // Unity calls OnEnable before Start on the first activation, so this first call runs
            // before SetGraphicFont has loaded a sprite asset and Start then writes the glyph
            // again; later activations refresh the glyph from the current swap setting.
            SetIcon(_buttonIconType, _keyboardIconType);
        }

        // -------------------------------------------
        // テキスト内のアイコンセット
        // -------------------------------------------
        private void SetIcon(ButtonIconType iconType, KeyboardIconType keyboardIconType)
        {
            // The swap only changes this local value, so the serialized _buttonIconType keeps its
            // configured type.
            ButtonIconType type = iconType;
            string text;
            if (_isKeyboardMode == false)
            {
                if(_notButtonSwap == false)     // ボタンスワップ禁止でなければ
                {
                    // Example: with TYPE_A configured and the swap on, type becomes TYPE_B and the
                    // text becomes the TYPE_B entry "<sprite index=11>"; TYPE_X stays TYPE_X
                    // either way.
                    if (GameManager.IsControllerButtonSwap())
                    {
                        // 決定ボタンとキャンセルボタンが入れ替わっていたら.

                        // スワップ
                        type = GetButtonSwap(iconType);
                    }
                }

                // The result is a TextMeshPro sprite tag, which renders the sprite at that index
                // in the text's sprite asset.
                text = _buttonToIconCodeDictionary[type];
            }
            else
            {
                // キーボードモードならば無条件で切り替え
                text = _keyBoardDictionary[keyboardIconType];
            }

            _buttonText.SetText(text, true);
        }

        // -------------------------------------------------
        // アイコンの背景を設定する
        // -------------------------------------------------
        private void SetIconBG(ButtonIconType iconType)
        {
            // アイコン画像を切り替える
            if (_isKeyboardMode == false)
            {
                // Shoulder buttons get the square background, while face buttons and the D-pad get
                // the circle; the keyboard background is hidden in both cases.
                switch (iconType)
                {
                    case ButtonIconType.TYPE_L:					// LT
                    case ButtonIconType.TYPE_R:                 // RT
                    case ButtonIconType.TYPE_ZL:                // LB
                    case ButtonIconType.TYPE_ZR:                // RB
                        _circleIcon.SetActive(false);
                        _squareIcon.SetActive(true);
                        _keyboardIcon.SetActive(false);
                        break;
                    case ButtonIconType.TYPE_X:					// □
                    case ButtonIconType.TYPE_Y:					// △
                    case ButtonIconType.TYPE_A:					// ×
                    case ButtonIconType.TYPE_B:					// ○
                    case ButtonIconType.TYPE_CROSS_UP:			// ↑
                    case ButtonIconType.TYPE_CROSS_RIGHT:		// →
                    case ButtonIconType.TYPE_CROSS_LEFT:		// ←
                    case ButtonIconType.TYPE_CROSS_DOWN:		// ↓
                        _circleIcon.SetActive(true);
                        _squareIcon.SetActive(false);
                        _keyboardIcon.SetActive(false);
                        break;
                    case ButtonIconType.TYPE_PLUS:              // PLUS
                    case ButtonIconType.TYPE_MINUS:             // MINUS
                        // GetButtonGuideType returns STEAM on every call, so isNintendo is false
                        // here and PLUS/MINUS show the square background.
                        bool isNintendo = (GetButtonGuideType() == ButtonGuideType.NINTENDO);
                        _circleIcon.SetActive(isNintendo);
                        _squareIcon.SetActive(!isNintendo);
                        _keyboardIcon.SetActive(false);
                        break;
                }
            }else{
                // In keyboard mode only the keyboard background is shown, whatever iconType is.
                _circleIcon.SetActive(false);
                _squareIcon.SetActive(false);
                _keyboardIcon.SetActive(true);
            }
        }

        // -------------------------------------------
        // アイコンのフォントをセットする
        // -------------------------------------------
        private void SetGraphicFont()
        {
            // アイコン入りのフォントがセットされていなければ
            if (_buttonText.spriteAsset == null)
            {
                // GetButtonGuideType yields STEAM, so this loads the Resources asset named
                // GraphicFont_Steam.
                var guideType = GetButtonGuideType();

                // フォントをセットする
                var sprite = Resources.Load<TMP_SpriteAsset>(_graphicFontDictionary[guideType]);

                // フォント読み込みを失敗したらエラー
                if (sprite == null)
                {
                    // On a failed load the text keeps no sprite asset, and Start still goes on to
                    // write the sprite tag.
                    Debug.LogWarning("ButtonGuide GraphicFont Null. " + guideType);
                    return;
                }

                // The asset is assigned only when the field was empty, so an asset set in the
                // Inspector is kept in place of the loaded one.
                _buttonText.spriteAsset = sprite;
            }
        }

        // ボタンガイドの種類を取得する
        private ButtonGuideType GetButtonGuideType()
        {
            // The same value is returned on every call, so neither the font choice nor the
            // PLUS/MINUS background varies by platform.
            return ButtonGuideType.STEAM;
        }

        /// <summary> ボタンのスワップ </summary>
        private ButtonIconType GetButtonSwap(ButtonIconType iconType)
        {
            // Only A and B are exchanged, as the decide/cancel pair; every other type comes back
            // unchanged, and applying the swap twice returns the input.
            ButtonIconType outType = iconType;
            //  決定ボタン
            if (outType == ButtonIconType.TYPE_A)
            {
                outType = ButtonIconType.TYPE_B;
            }
            //  キャンセルボタン
            else if (outType == ButtonIconType.TYPE_B)
            {
                outType = ButtonIconType.TYPE_A;
            }

            return outType;
        }
    }
}
