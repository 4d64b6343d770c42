/*
 * Static helpers that the game's UI screens call for display text, colors, font selection,
 * equipment lookups, inventory sorting and quest-clear checks, reading from MasterManager,
 * InventoryManager, GameManager and DungeonManager. LoadFontAsset caches a font table per language
 * in static fields, and LoadFontMaterial reads that cached table, so the asset must be loaded
 * before materials are swapped. Text helpers replace inline tags (<numN>, <$BUTTON_X$>-style icon
 * tags, color tags) with numbers, master message texts or sprite codes. The two GetSortList
 * overloads order inventory records or item entities by one SortType, with the same tie-breakers
 * for both. GetSellPrice caches the sale correction constant on first use and is shared by price
 * sorting.
 */
using Dogs.Character;
using Dogs.Core;
using Dogs.Item;
using Dogs.Master;
using Dogs.Quest;
using Garvaren.Core;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Garvaren.UI
{
    /// <summary>
    /// UI関連ユーティリティー
    /// </summary>
    public static class UiUtils
    {
        #region フィールド
        /// <summary>
        /// Language whose font table is currently loaded; LoadFontAsset compares it with
        /// SystemConfig.Language and reloads only when the two differ.
        /// </summary>
        public static Master.Language _language;  //!< ゲーム内の言語
        public static TMP_FontAsset _sourceFontAsset;  //!< フォント情報  
        /// <summary>
        /// Font table loaded from Resources by LoadFontAsset; LoadFontMaterial reads its
        /// _listMaterials, so it must be set before a non-null font asset is passed there.
        /// </summary>
        public static FontTable _fontTable = default;
        /// <summary>
        /// Set to true by each font reload in LoadFontAsset, which at the same time clears
        /// _fontMaterialLoadFinish so that material loading is marked as pending for the new
        /// language.
        /// </summary>
        public static bool _fontAssetLoadFinish = false;
        public static bool _fontMaterialLoadFinish = false;
        public static List<Material> _listFontMaterial = new List<Material>();

        /// <summary>
        /// Negative means the sale correction has not been read yet; both GetSellPrice overloads
        /// fill it from the DOGS_SALE_CORRECTION system constant, and the read repeats for as long
        /// as the stored value stays below zero.
        /// </summary>
        private static float _saleCollection = -1f; //!< 売値補正 マスタを初めて参照した時にキャッシュする

        /// <summary>
        /// Tag key to TextMesh Pro inline sprite code, used by SwapTutorialCommandTag; it has no
        /// LSTICK entries, so those tags pass through that method unchanged.
        /// </summary>
        private static Dictionary<string, string> _buttonToIconCodeDictionary = new Dictionary<string, string>
        {
            { "BUTTON_X", "<sprite index=3>" },
            { "BUTTON_Y", "<sprite index=2>" },
            { "BUTTON_A", "<sprite index=1>" },
            { "BUTTON_B", "<sprite index=0>" },
            { "BUTTON_LEFT", "<sprite index=4>" },
            { "BUTTON_RIGHT", "<sprite index=6>" },
            { "TRIGGER_LEFT", "<sprite index=5>" },
            { "TRIGGER_RIGHT", "<sprite index=7>" },
            { "PAD_UP", "<sprite index=20>" },
            { "PAD_DOWN", "<sprite index=23>" },
            { "PAD_LEFT", "<sprite index=22>" },
            { "PAD_RIGHT", "<sprite index=21>" },
            { "BUTTON_MINUS", "<sprite index=8>" },
            { "BUTTON_PLUS", "<sprite index=9>" },
        };
        #endregion

        #region プロパティ
        // HP残量警告レベル
        public enum HpWarningLevel : int
        {
            NORMAL,         // HP警告レベル:通常
            WARNING_LV1,    // HP警告レベル:1
            WARNING_LV2     // HP警告レベル:2
        }

        /// <summary>
        /// Every member has an entry in both GetTextColorTag and GetColor, whose dictionary
        /// indexers throw KeyNotFoundException for any value outside this list.
        /// </summary>
        public enum ColorType : int
        {
            NORMAL,         // 白
            GRAY,           // 灰色
            RED,           // 赤
            ORANGE,         // オレンジ
            YELLOW,         // 黄色
            BLUE,           // 青色
            GREEN,          // 緑色
            VIOLET,         // 紫色
            PINK,           // ピンク
        }

        /// <summary>
        /// 並び替え方法
        /// （並び替え方法の表示順番と一致させること）
        /// </summary>
        public enum SortType : int
        {
            OBTAINING,          // 取得順
            OBTAINING_REVERSE,  // 取得順(逆順)
            ITEM_TYPE,          // アイテム種類順
            STRONG,             // 強い順
            PRICE,              // 値段順
            /// <summary>
            /// Count of real sort types, not a selectable sort; ChangeNextSortType wraps around on
            /// it and both GetSortList overloads fall to their default case for it and return an
            /// empty list.
            /// </summary>
            MAX_COUNT,          //  最大Enum数
        }

        #endregion


        /// <summary>
        /// フォントアセットロード
        /// </summary>
        /// <param name="useSubFontAsset">サブフォント使用するか</param>
        /// <returns></returns>
        public static TMP_FontAsset LoadFontAsset(bool useSubFontAsset = false)
        {
            // Work is done only when the configured language changes, so repeated calls return the
            // cached asset without touching Resources.
            if (_language != SystemConfig.Language)
            {
                // 言語と対応するフォントマップ名
                var dictLanguageFontName
                    = new Dictionary<Master.Language, string>
                    {
                        {Master.Language.JPN, "Japanese" },
                        { Master.Language.ENG, "Japanese" },
                        {Master.Language.CHN, "TraditionalChinese" },
                        {Master.Language.KOR, "Korean" },
                        {Master.Language.CHN_S, "SimplifiedChinese" },
                    };

                // JPN and ENG share the Japanese table; for a language missing from this map the
                // previous table and asset are kept, yet _language is still updated below, so no
                // reload is tried again until the language changes.
                if (dictLanguageFontName.ContainsKey(SystemConfig.Language))
                {
                    // ロード
                    string fontName = dictLanguageFontName[SystemConfig.Language];
                    // Loads the FontTable asset at Resources path "FontTable/<name>", e.g. CHN
                    // gives "FontTable/TraditionalChinese".
                    _fontTable = Resources.Load<FontTable>("FontTable/" + fontName);
                    _sourceFontAsset = _fontTable._mainFontAsset;
                    UnityEngine.Debug.LogWarning("フォントアセットロードしました：" + fontName);
                }

                // Only a warning is logged here; callers still receive the null asset from the
                // return below.
                if (_sourceFontAsset == null)
                {
                    UnityEngine.Debug.LogWarning("フォントアセットが読み込めなかった");
                }

                // Recording the language even when loading failed stops every later call from
                // retrying the same load.
                _language = SystemConfig.Language;

                _fontAssetLoadFinish = true;
                _fontMaterialLoadFinish = false;
            }

            // Returns the cached main font of the loaded table whether or not a reload happened on
            // this call.
            return _sourceFontAsset;
        }


        /// <summary>
        /// フォントマテリアルロード
        /// </summary>
        /// <param name="baseMaterial">マテリアル変更元</param>
        /// <param name="fontAsset">フォントアセットどれを使用するか</param>
        /// <returns></returns>
        public static Material LoadFontMaterial(Material baseMaterial, TMP_FontAsset fontAsset = null)
        {
            // The font asset is only tested for null and is not otherwise read; null means no swap
            // and the caller's material is handed back as is.
            if (fontAsset == null)
            {
                return baseMaterial;
            }

            // UI-Textのフォントマテリアルを、TmpUiのものに切り替える変更用ディクショナリ
            Dictionary<string, Material> DEFAULT_MAT_TO_TMP_MAT
                = new Dictionary<string, Material>
                {
                    { "SourceHanSans-Medium SDF-Default" , _fontTable._listMaterials[0] },
                    { "SourceHanSansK-Medium SDF-Default" , _fontTable._listMaterials[0] },
                    { "SourceHanSansTC-Medium SDF-Default" , _fontTable._listMaterials[0] },
                    { "SourceHanSansSC-Medium SDF-Default" , _fontTable._listMaterials[0] }
                };




            // Unity appends " (Instance)" to the names of instanced materials, so the suffix is
            // removed before the lookup; e.g. "SourceHanSansK-Medium SDF-Default (Instance)"
            // matches the second key. All four keys map to the first material of the loaded font
            // table.
            Material ret;
            if (
                DEFAULT_MAT_TO_TMP_MAT.ContainsKey(baseMaterial.name.Replace(" (Instance)", ""))
                )
            {
                // A table whose first material slot is empty leaves the caller's material in place
                // instead of returning null.
                if (DEFAULT_MAT_TO_TMP_MAT[baseMaterial.name.Replace(" (Instance)", "")] != null)
                {
                    ret = DEFAULT_MAT_TO_TMP_MAT[baseMaterial.name.Replace(" (Instance)", "")];
                }
                else
                {
                    ret = baseMaterial;
                }
            }
            else
            {
                ret = baseMaterial;
            }
            return ret;
        }



        #region 装備関係

        /// <summary>
        /// 装備中のアイテムか調べる
        /// 装備はキャラにあるインベントリアイテムに直接登録される
        /// </summary>
        public static bool IsOwned(ItemEntity item)
        {
            // Cast fails with InvalidCastException if the item type does not implement
            // IItemOwnership, and a null item fails on the GetOwner call, so callers check for
            // null first as GetEquipSlot does.
            return ((CharacterEntity.IItemOwnership)item).GetOwner() != null;
        }

        /// <summary>
        /// 装備しているスロットをゲットする
        /// </summary>
        /// <returns>
        /// EquipSlot.WEAPON_CENTER WEAPON_LEFT WEAPON_RIGHT PROTECTOR ACCESSORY_1 ACCESSORY_2
        /// one of else.
        /// example: item equip left hand  then return EquipSlot.WEAPON_LEFT.
        /// </returns>
        public static CharacterEntity.EquipSlot GetEquipSlot(CharacterEntity owner, ItemEntity item)
        {
            // ガード:装備者
            if (owner == null)
            {
                return CharacterEntity.EquipSlot.NONE;
            }
            // ガード:アイテム
            if (item == null)
            {
                return CharacterEntity.EquipSlot.NONE;
            }
            // ガード:装備者にある持ち物か
            //   装備はキャラにあるインベントリアイテムに直接登録される
            if (IsOwned(item) == false)
            {
                // Equipment is recorded on the owner's inventory item itself, so an item with no
                // owner cannot sit in any slot and the slot checks below are skipped.
                return CharacterEntity.EquipSlot.NONE;
            }

            // 装備スロット取得
            if (owner.GetEquipment(CharacterEntity.EquipSlot.WEAPON_CENTER, true) == item)
            {
                return CharacterEntity.EquipSlot.WEAPON_CENTER;
            }
            if (owner.GetEquipment(CharacterEntity.EquipSlot.WEAPON_LEFT, true) == item)
            {
                return CharacterEntity.EquipSlot.WEAPON_LEFT;
            }
            if (owner.GetEquipment(CharacterEntity.EquipSlot.WEAPON_RIGHT, true) == item)
            {
                return CharacterEntity.EquipSlot.WEAPON_RIGHT;
            }
            if (owner.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR, true) == item)
            {
                return CharacterEntity.EquipSlot.PROTECTOR;
            }
            if (owner.GetEquipment(CharacterEntity.EquipSlot.ACCESSORY_1, true) == item)
            {
                return CharacterEntity.EquipSlot.ACCESSORY_1;
            }
            if (owner.GetEquipment(CharacterEntity.EquipSlot.ACCESSORY_2, true) == item)
            {
                return CharacterEntity.EquipSlot.ACCESSORY_2;
            }
            if (owner.GetEquipment(CharacterEntity.EquipSlot.COLLAR, true) == item)
            {
                return CharacterEntity.EquipSlot.COLLAR;
            }

            // Slots are compared by reference in a fixed order (center, left, right weapon,
            // protector, two accessories, collar) and the first match wins; NONE here means the
            // item has an owner but is in none of these seven slots.
            return CharacterEntity.EquipSlot.NONE;
        }

        #endregion






        #region 文字・テキスト

        /// <summary>
        /// テキスト中のNumタグを、指定数値に置換する
        /// </summary>
        /// <param name="baseText">置換したいテキストのベース</param>
        /// <param name="listValue">置換したい数値を順に列挙したリスト</param>
        /// <returns>置換結果の文字列</returns>
        public static string GetTextSwapValues(string baseText, List<int> listValue)
        {
            // Value at index i replaces every "<num{i}>" in the text; e.g. "Deal <num0> damage
            // <num1> times" with [30, 2] gives "Deal 30 damage 2 times". An empty list returns the
            // text unchanged, and tags with no matching index stay in place.
            int i = 0;
            string retText = baseText;
            foreach (int val in listValue)
            {
                string targetNumTag = "<num" + i + ">";
                retText = retText.Replace(targetNumTag, val.ToString());
                i++;
            }

            return retText;
        }

        /// <summary>
        /// テキスト中のNumタグを、指定文字列に置換する
        /// </summary>
        /// <param name="baseText">置換したいテキストのベース</param>
        /// <param name="listValue">置換したい文字列を順に列挙したリスト</param>
        /// <returns>置換結果の文字列</returns>
        public static string GetTextSwapStrings(string baseText, List<string> listString)
        {
            // Same indexed replacement with strings; replacements run in list order, so a string
            // put in for <num0> that itself contains "<num1>" is replaced again on the next pass.
            int i = 0;
            string retText = baseText;
            foreach (string str in listString)
            {
                string targetNumTag = "<num" + i + ">";
                retText = retText.Replace(targetNumTag, str);
                i++;
            }

            return retText;
        }

        /// <summary>
        /// テキスト中のNumタグを、指定文字列に置換する
        /// </summary>
        /// <param name="baseText">置換したいテキストのベース</param>
        /// <param name="listValue">置換したい文字列を共に渡す（配列）</param>
        /// <returns>置換結果の文字列</returns>
        public static string GetTextSwapStrings(string baseText, params string[] listString)
        {
            // Params form of the list overload, so callers can write GetTextSwapStrings(text, a,
            // b); calling it with no extra arguments returns the text unchanged.
            int i = 0;
            string retText = baseText;
            foreach (string str in listString)
            {
                string targetNumTag = "<num" + i + ">";
                retText = retText.Replace(targetNumTag, str);
                i++;
            }

            return retText;
        }
        // Master names (LocalizableString) are swapped in as their text in the current language.
        public static string GetTextSwapStrings(string baseText, LocalizableString[] listString) => GetTextSwapStrings(baseText, System.Array.ConvertAll(listString, s => (string)s));




        /// <summary>
        /// ボタンアイコンタグ置き換えを行う
        /// </summary>
        /// <param name="inText">下記ボタンアイコンタグを含む文章</param>
        /// <returns></returns>
        public static string ReplaceButtonText(string inText)
        {
            // Tags in the text have the form "<$BUTTON_A$>"; each name below is turned into a
            // master message key and replaced by that key's text. One master lookup is made for
            // every name on every call, even when the text does not contain that tag.
            string ret = inText;

            string[] IconTags =
            {
                "BUTTON_X",
                "BUTTON_Y",
                "BUTTON_A",
                "BUTTON_B",
                "BUTTON_LEFT",
                "BUTTON_RIGHT",
                "TRIGGER_LEFT",
                "TRIGGER_RIGHT",
                "PAD_UP",
                "PAD_DOWN",
                "PAD_LEFT",
                "PAD_RIGHT",
                "BUTTON_MINUS",
                "BUTTON_PLUS",
                "LSTICK_UP",
                "LSTICK_DOWN",
                "LSTICK_LEFT",
                "LSTICK_RIGHT",
            };

            // Swap state is read once per call, so it applies the same way to every tag in the
            // text.
            bool controllerSwap = GameManager.IsControllerButtonSwap();

            foreach (var tag in IconTags)
            {
                // targetTag is the text searched for and keeps the original name, while targetKey
                // is the master key, which may be changed by the A/B exchange below.
                string targetTag = "<$" + tag + "$>";
                string targetKey = tag;
                string replaceText = string.Empty;

                // ボタンの差し替え
                if (controllerSwap == false
                    && GameManager.IsNintendoSwitchPlatform() == false)
                {
                    // On platforms other than Switch, with the swap option off, the A and B keys
                    // exchange, so "<$BUTTON_A$>" is shown with the text stored for B.
                    if (targetKey == "BUTTON_A")
                    {
                        targetKey = "BUTTON_B";
                    }
                    else if (targetKey == "BUTTON_B")
                    {
                        targetKey = "BUTTON_A";
                    }
                }

                // 本体プラットフォームによって置き換え先を変更
                if (GameManager.IsNintendoSwitchPlatform())
                {
                    // Prefix choice: Switch uses "SWITCH_"; PS4 uses "PS4_GRAHPIC_" for the four
                    // face buttons and "PS4_" for the rest; any other platform uses "MS_". E.g. on
                    // PS4 with the swap off, "<$BUTTON_A$>" becomes key "PS4_GRAHPIC_BUTTON_B".
                    replaceText = "SWITCH_";
                }
                else if (GameManager.IsPlayStation4Platform())
                {
                    if (targetKey == "BUTTON_A"
                        || targetKey == "BUTTON_B"
                        || targetKey == "BUTTON_X"
                        || targetKey == "BUTTON_Y")
                    {
                        replaceText = "PS4_GRAHPIC_";
                    }
                    else
                    {
                        replaceText = "PS4_";
                    }
                }
                else
                {
                    replaceText = "MS_";
                }

                // Key is prefix plus button name, e.g. "MS_TRIGGER_LEFT"; every prefixed key
                // produced here has to exist in MessageTexts, because Text is read straight from
                // the Find result.
                replaceText
                    = MasterManager.MessageTexts.Find(replaceText + targetKey).Text;

                // 置き換え
                ret = ret.Replace(targetTag, replaceText);
            }

            return ret;
        }

        /// <summary>
        /// チュートリアルコマンドアイコンを置き換える
        /// </summary>
        /// <param name="commandText"></param>
        /// <returns></returns>
        public static string SwapTutorialCommandTag(string commandText)
        {
            // Replaces tags with inline sprite codes from _buttonToIconCodeDictionary; no platform
            // check is made here, only the controller swap option. Because no sprite code contains
            // "<$", replacements cannot create new tags, so the order of the dictionary entries
            // does not change the result.
            string ret = commandText;

            foreach (KeyValuePair<string, string> tag
                in _buttonToIconCodeDictionary)
            {
                string targetKey = null;
                var controllerSwap = GameManager.IsControllerButtonSwap();

                // With the swap off, each of A and B searches for the other's tag, so
                // "<$BUTTON_B$>" receives A's sprite code ("<sprite index=1>") and "<$BUTTON_A$>"
                // receives B's; with the swap on and for every other button, each tag gets its own
                // code.
                if (tag.Key == "BUTTON_A"
                    || tag.Key == "BUTTON_B")
                {
                    if (controllerSwap == false)
                    {
                        if (tag.Key == "BUTTON_A")
                        {
                            targetKey = "<$BUTTON_B$>";
                        }
                        else if (tag.Key == "BUTTON_B")
                        {
                            targetKey = "<$BUTTON_A$>";
                        }
                    }
                    else
                    {
                        targetKey = "<$" + tag.Key + "$>";
                    }
                }
                else
                {
                    targetKey = "<$" + tag.Key + "$>";
                }

                // Every occurrence of the tag is replaced; a tag absent from the text leaves the
                // string unchanged.
                ret
                    = ret.Replace(targetKey, tag.Value);
            }

            return ret;
        }

        /// <summary>
        /// チャレンジクエスト報酬の取得済みテキストを返す
        /// </summary>
        /// <param name="TypeID">クエストタイプ</param>
        /// <returns>クエスト報酬取得済みメッセージ</returns>
        public static string GetChallengeQuestMessage(string TypeID, bool getText = false)
        {
            // クエストクリア条件IDとマスタ内のキーテキスト変換表
            Dictionary<string, string> questTypeIdToConditionIdDictionary
                = new Dictionary<string, string>
                {
                    { "KILL_ENEMY","ui_400_01_0000" },
                    { "KILL_ENEMY_CANNON","ui_400_01_0001" },
                    { "KILL_ENEMY_MACHINEGUN","ui_400_01_0002" },
                    { "KILL_ENEMY_SE","ui_400_01_0003" },
                    { "OPEN_TRESUREBOX","ui_400_01_0004" },
                    { "TOTAL_DAMAGE","ui_400_01_0005" },
                    { "MAX_DAMAGE","ui_400_01_0006" },
                    { "CLEAR_ONLY_WEAPON","ui_400_01_0007" },
                    { "FLOOR_ZERO_KILL","ui_400_01_0008" },
                    { "FLOOR_ZERO_DODGE","ui_400_01_0009" },
                    { "KILL_WANTED","ui_400_01_0010" },
                    { "CLEAR_TIME","ui_400_01_0011" },
                    { "DEBUFF_COUNT","ui_400_01_0012" },
                    { "UNEXPLODED_BOMB","QUEST_MENU_UNEXPLODED_BOMB" }
                };

            // Three outcomes: an unknown type ID gives "", getText false gives the master key
            // itself (e.g. "KILL_ENEMY" gives "ui_400_01_0000"), and getText true gives that key's
            // text from MessageTexts. UNEXPLODED_BOMB maps to a key with a different naming
            // pattern from the rest.
            string retMessage = "";
            if (questTypeIdToConditionIdDictionary.ContainsKey(TypeID) == false)
            {
                retMessage = "";
            }
            else if (getText == true)
            {
                string key = questTypeIdToConditionIdDictionary[TypeID];
                retMessage = MasterManager.MessageTexts.Find(key).Text;
            }
            else
            {
                retMessage = questTypeIdToConditionIdDictionary[TypeID];
            }

            return retMessage;
        }


        /// <summary>
        /// クエストクリア条件説明文を返す
        /// </summary>
        /// <param name="TypeID">クエストタイプ</param>
        /// <returns>クエスト説明文メッセージ</returns>
        public static string GetGoalAchievementMessage(string TypeID)
        {
            // チャレンジクエストタイプIDからゴール条件IDの変換ディクショナリ
            Dictionary<string, string> questTypeIdToRewardDictionary
                = new Dictionary<string, string>
                {
                    { "KILL_ENEMY","QUEST_MENU_GOAL_ACHIEVEMENT_ENEMY_KILL" },
                    { "KILL_ENEMY_CANNON","QUEST_MENU_GOAL_ACHIEVEMENT_CANNON_KILL" },
                    { "KILL_ENEMY_MACHINEGUN","QUEST_MENU_GOAL_ACHIEVEMENT_MACHINEGUN_KILL" },
                    { "KILL_ENEMY_SE","QUEST_MENU_GOAL_ACHIEVEMENT_SE_KILL" },
                    { "OPEN_TRESUREBOX","QUEST_MENU_GOAL_ACHIEVEMENT_BOX_OPEN" },
                    { "TOTAL_DAMAGE","QUEST_MENU_GOAL_ACHIEVEMENT_LESS_DAMAGE" },
                    { "MAX_DAMAGE","QUEST_MENU_GOAL_ACHIEVEMENT_MAX_ATTACK" },
                    { "CLEAR_ONLY_WEAPON","QUEST_MENU_GOAL_ACHIEVEMENT_ONE_WEAPON" },
                    { "FLOOR_ZERO_KILL","QUEST_MENU_GOAL_ACHIEVEMENT_NO_KILL" },
                    { "FLOOR_ZERO_DODGE","QUEST_MENU_GOAL_ACHIEVEMENT_NO_DODGE" },
                    { "KILL_WANTED","QUEST_MENU_GOAL_ACHIEVEMENT_WANTED_KILL" },
                    { "CLEAR_TIME","QUEST_MENU_GOAL_ACHIEVEMENT_TIMELIMIT" },
                    { "DEBUFF_COUNT","QUEST_MENU_GOAL_ACHIEVEMENT_DEBUFF" },
                    { "UNEXPLODED_BOMB","QUEST_MENU_GOAL_ACHIEVEMENT_UNEXPLODED_BOMB" },
                };
            // Unknown quest type IDs give an empty string; known ones give master text, e.g.
            // "CLEAR_TIME" reads key "QUEST_MENU_GOAL_ACHIEVEMENT_TIMELIMIT".
            string retMessage = "";

            if (questTypeIdToRewardDictionary.ContainsKey(TypeID) == false)
            {
                retMessage = "";
            }
            else
            {
                retMessage = MasterManager.MessageTexts.Find(questTypeIdToRewardDictionary[TypeID]).Text;
            }

            return retMessage;
        }

        /// <summary>
        /// 難易度名称を返す
        /// </summary>
        /// <param name="difficulty"></param>
        /// <returns></returns>
        public static string GetQuestDifficultyText(QuestDifficulty difficulty)
        {
            // 難易度ディクショナリ
            Dictionary<QuestDifficulty, string> DictDifficultyToText
                = new Dictionary<QuestDifficulty, string>
                {
                    { QuestDifficulty.EASY, UiUtils.GetTextMessageMaster("DIFFICULTY_EASY") },
                    { QuestDifficulty.NORMAL, UiUtils.GetTextMessageMaster("DIFFICULTY_NORMAL") },
                    { QuestDifficulty.HARD, UiUtils.GetTextMessageMaster("DIFFICULTY_HARD") },
                    { QuestDifficulty.PURGATORY, UiUtils.GetTextMessageMaster("DIFFICULTY_PURGATORY") },
                    { QuestDifficulty.RAGNAROK, UiUtils.GetTextMessageMaster("DIFFICULTY_RAGNAROK") },
                };

            // Building the table above fetches all five difficulty texts on every call through
            // GetTextMessageMaster, which returns error strings instead of throwing; a difficulty
            // not in the table gives "".
            string retText = "";

            if (DictDifficultyToText.ContainsKey(difficulty))
            {
                retText = DictDifficultyToText[difficulty];
            }

            return retText;
        }

        /// <summary>
        /// HPの警告レベルを判定する
        /// </summary>
        /// <param name="value">現在のHP値</param>
        /// <param name="maxValue">HPの最大値</param>
        /// <returns>警告レベル</returns>
        public static HpWarningLevel GetHpWarningLevel(float value, float maxValue)
        {
            // HP is turned into a fraction of the maximum and compared with two percentage
            // constants divided by 100, so a constant of 25 becomes 0.25.
            HpWarningLevel retLevel;

            // エラー対策で0の時で正常ループ
            if (maxValue == 0)
            {
                // A zero maximum would divide by zero, so it is treated as NORMAL before any
                // constant is read.
                retLevel = HpWarningLevel.NORMAL;
                return retLevel;
            }

            // HP警告しきい値1
            float hpThreshWarningLv1
                = Const.Get("DOGS_HP_WARNING_LV1") / 100.0f;
            // HP警告しきい値2
            float hpThreshWarningLv2
                = Const.Get("DOGS_HP_WARNING_LV2") / 100.0f;

            // 現在値の割合を取得
            float valuePercentage = value / maxValue;

            // LV判定
            if (valuePercentage <= hpThreshWarningLv2)
            {
                // The LV2 limit is tested first, so LV2 wins when both match; e.g. with constants
                // 50 and 25, HP 20 of 100 gives 0.2 and LV2, HP 40 of 100 gives LV1, HP 60 of 100
                // gives NORMAL. A value exactly on a limit counts as inside it.
                retLevel = HpWarningLevel.WARNING_LV2;
            }
            else if (valuePercentage <= hpThreshWarningLv1)
            {
                retLevel = HpWarningLevel.WARNING_LV1;
            }
            else
            {
                retLevel = HpWarningLevel.NORMAL;
            }

            return retLevel;
        }

        /// <summary>
        /// HPの警告色を判定して渡す
        /// </summary>
        /// <param name="value">現在のHP値</param>
        /// <param name="maxValue">HPの最大値</param>
        /// <returns>色情報</returns>
        public static Color HPWarningCheck(float value, float maxValue)
        {
            // Colors follow GetHpWarningLevel: green for NORMAL, amber for LV1, red for LV2.
            Color retColor;

            // エラー対策で0の時で正常ループ
            if (maxValue == 0)
            {
                // A zero maximum returns black and skips the level check.
                retColor = Color.black;//ゼロリーみたいに白くなっちゃうので
                return retColor;
            }

            // HP警告レベルごとの色定義
            Color hpWarningLv0 = new Color(0.514f, 1f, 0.616f, 1f);
            Color hpWarningLv1 = new Color(1f, 0.757f, 0f, 1f);
            Color hpWarningLv2 = new Color(1f, 0.49f, 0.49f, 1f);


            // HP警告レベルごとの色に変更
            HpWarningLevel level = GetHpWarningLevel(value, maxValue);

            // Any level that is neither LV2 nor LV1 falls through to the green NORMAL color.
            if (level == HpWarningLevel.WARNING_LV2)
            {
                retColor = hpWarningLv2;
            }
            else if (level == HpWarningLevel.WARNING_LV1)
            {
                retColor = hpWarningLv1;
            }
            else
            {
                retColor = hpWarningLv0;
            }

            return retColor;
        }

        /// <summary>
        /// MOD累計点数に対応する色を判定する
        /// 数値が高い順に判定を行い、一致したらその時点で色を返す
        /// </summary>
        /// <param name="modScore">mod累計点数</param>
        /// <returns>RGB情報</returns>
        public static Color GetModScoreColor(int modScore)
        {
            // Same color type as GetModTextColorTag, turned into a Color through GetColor.
            return GetColor(GetModScoreColorType(modScore));
        }

        /// <summary>
        /// MOD累計点数に対応する色を判定し、タグを文頭に埋め込んだ文字列を返す
        /// 数値が高い順に判定を行い、一致したらその時点でタグを返す
        /// </summary>
        /// <param name="modScore">mod累計点数</param>
        /// <returns>文頭タグ文字列</returns>
        public static string GetModTextColorTag(int modScore)
        {
            // Returns only the opening color tag; the caller adds the text and the closing
            // "</color>".
            var colorType = GetModScoreColorType(modScore);
            return UiUtils.GetTextColorTag(colorType);
        }

        /// <summary>
        /// MOD累計点数の色タイプ判定
        /// </summary>
        public static ColorType GetModScoreColorType(int modScore)
        {
            // Strict greater-than against thresholds read from constants, highest first; e.g. with
            // LV5 at 100 and LV4 at 60, a score of 80 gives VIOLET and a score of 100 also gives
            // VIOLET, since the LV5 test needs more than 100. Scores at or below the LV2 threshold
            // end as NORMAL.
            ColorType color = ColorType.NORMAL;

            // 数値が高い順に判定していくこと！
            if (modScore > Const.GetInt("MOD_TEXT_COLOR_LV5"))
            {
                // The order of these tests matters: a score above LV5 is also above every lower
                // threshold, so checking a lower level first would give the wrong color.
                color = ColorType.ORANGE;
            }
            else if (modScore > Const.GetInt("MOD_TEXT_COLOR_LV4"))
            {
                color = ColorType.VIOLET;
            }
            else if (modScore > Const.GetInt("MOD_TEXT_COLOR_LV3"))
            {
                color = ColorType.BLUE;
            }
            else if (modScore > Const.GetInt("MOD_TEXT_COLOR_LV2"))
            {
                color = ColorType.GREEN;
            }
            else if (modScore > Const.GetInt("MOD_TEXT_COLOR_LV1"))
            {
                color = ColorType.NORMAL;
            }

            return color;
        }

        /// <summary>
        /// 文字色タグを返す
        /// 末尾に</color>のかぶせタグを発行してください。
        /// </summary>
        /// <param name="type">文字色タイプ</param>
        /// <returns>文字色タグ</returns>
        public static string GetTextColorTag(ColorType type)
        {
            // Hex values used in rich text tags; the table is rebuilt on every call, and the
            // indexer throws for a value missing from it.
            Dictionary<ColorType, string> dictionary
                = new Dictionary<ColorType, string>
                {
                    { ColorType.NORMAL, "<color=#ffffff>" },
                    { ColorType.GRAY, "<color=#aaaaaa>" },
                    { ColorType.RED, "<color=#ff8d8d>" },
                    { ColorType.ORANGE, "<color=#ffa500>" },
                    { ColorType.YELLOW, "<color=#8fb000>" },
                    { ColorType.BLUE, "<color=#7cf2ff>" },
                    { ColorType.GREEN, "<color=#adff2f>" },
                    { ColorType.VIOLET, "<color=#ff2dff>" },
                    { ColorType.PINK, "<color=#fd90ce>" },
                };

            return dictionary[type];
        }

        /// <summary>
        /// 文字色の色設定対応色をRGB値で返す
        /// </summary>
        /// <param name="type">文字色タイプ</param>
        /// <returns>RGB情報</returns>
        public static Color GetColor(ColorType type)
        {
            // Color values for each type, built on every call like the tag table; alpha is 1
            // through the three-argument Color constructor.
            Dictionary<ColorType, Color> dictionary
                = new Dictionary<ColorType, Color>
                {
                    { ColorType.NORMAL, new Color(1f, 1f, 1f) },
                    { ColorType.GRAY, new Color(0.6666667f, 0.6666667f, 0.6666667f) },
                    { ColorType.RED, new Color(1f, 0.5529412f, 0.5529412f) },
                    { ColorType.ORANGE, new Color(1f, 0.627451f, 0f) },
                    { ColorType.YELLOW, new Color(0.54509807f, 0.6901961f, 0f) },
                    { ColorType.BLUE, new Color(0.4862745f, 0.9490196f, 1f) },
                    { ColorType.GREEN, new Color(0.67058825f, 1f, 0.18431373f) },
                    { ColorType.VIOLET, new Color(1f, 0.1764706f, 1f) },
                    { ColorType.PINK, new Color(0.99215686f, 0.5647059f, 0.80784315f) },
                };

            return dictionary[type];
        }


        /// <summary>
        /// 指定した文字列を呼び出し色タグで囲う
        /// </summary>
        /// <param name="src">呼び出し元文字列</param>
        /// <param name="colorType">色タイプ</param>
        /// <returns>呼び出し色タグで囲った文字列</returns>
        public static string InsertColorTag(string src, ColorType colorType)
        {
            // タグを先頭に挿入し、末尾に閉じタグ挿入
            return UiUtils.GetTextColorTag(colorType) + src + "</color>";
        }


        /// <summary>
        /// 文字データを取得
        /// </summary>
        /// <param name="id">文字マーカーID</param>
        /// <returns>ゲーム上の文字</returns>
        public static string GetTextMessageMaster(string id)
        {
            // Always returns a string: a readable "[ERROR] …" message when the master is not
            // loaded, the ID is null or empty, or the ID is absent, so missing entries show up on
            // screen rather than causing exceptions.
            string retText;

            // The load check comes first so MessageTexts is not touched before the master finishes
            // loading.
            if (MasterManagerBase.IsLoaded() == false)
            {
                retText = "[ERROR] Loading MasterManager";
                return retText;
            }

            if (string.IsNullOrEmpty(id))
            {
                retText = "[ERROR] EmptyId";
                return retText;
            }

            // IDの検索
            if (MasterManager.MessageTexts.Dict.ContainsKey(id))
            {
                // 存在した場合返却
                retText = MasterManager.MessageTexts.Find(id).Text;
            }
            else
            {
                // The missing ID is included in the message, e.g. "[ERROR] Not Found : CAMP_FOO".
                retText = "[ERROR] Not Found : " + id;
            }

            return retText;
        }

        /// <summary>
        /// キャラクターの説明文を取得
        /// </summary>
        /// <param name="character">キャラクターエンティティー</param>
        /// <returns>犬の説明文</returns>
        public static string GetDogDescription(CharacterEntity character)
        {
            // The key is a fixed prefix plus the character ID; a missing key shows the "[ERROR]
            // Not Found" text, and a null character throws when CharacterId is read.
            return
                GetTextMessageMaster("CAMP_DOG_HOUSE_DOG_DESCRIPTION_" +
                                     character.CharacterId);
        }

        #endregion


        #region 表示順
        /// <summary>
        /// Steps to the next sort type and wraps at MAX_COUNT, e.g. PRICE (4) gives (4 + 1) % 5 =
        /// 0, which is OBTAINING.
        /// </summary>
        public static SortType ChangeNextSortType(SortType current)
        {
            return (SortType)System.Enum.ToObject(typeof(SortType), ((int)current + 1) % ((int)SortType.MAX_COUNT));
        }

        public static string GetSortTitle(SortType current)
        {
            // Each sort type maps to a COMMON_SORT_ master key; MAX_COUNT or any other value gives
            // the literal "not found".
            string ret = "";

            switch (current)
            {
                case SortType.OBTAINING:
                    {
                        ret = GetTextMessageMaster("COMMON_SORT_OBTAINING");
                        break;
                    }
                case SortType.OBTAINING_REVERSE:
                    {
                        ret = GetTextMessageMaster("COMMON_SORT_OBTAINING_REVERSE");
                        break;
                    }
                case SortType.ITEM_TYPE:
                    {
                        ret = GetTextMessageMaster("COMMON_SORT_ITEM_TYPE");
                        break;
                    }
                case SortType.STRONG:
                    {
                        ret = GetTextMessageMaster("COMMON_SORT_STRONG");
                        break;
                    }
                case SortType.PRICE:
                    {
                        ret = GetTextMessageMaster("COMMON_SORT_PRICE");
                        break;
                    }
                default:
                    {
                        ret = "not found";
                        break;
                    }
            }

            return ret;
        }

        /// <summary>
        /// InventoryInfo.PackageIdがnullのを指定して渡すこと。
        /// 装着中のMODを参照できないから。めんどくさいから。。
        /// </summary>
        /// <param name="sortType"></param>
        /// <param name="inventoryInfos"></param>
        /// <returns></returns>
        public static IReadOnlyList<InventoryManager.InventoryInfo> GetSortList(SortType sortType, IReadOnlyList<InventoryManager.InventoryInfo> inventoryInfos)
        {
            // Starts empty, so MAX_COUNT and any unlisted value return an empty list rather than
            // the input.
            List<InventoryManager.InventoryInfo> ret = new List<InventoryManager.InventoryInfo>();

            switch (sortType)
            {
                case SortType.OBTAINING:
                    {
                        // The OBTAINING cases keep the input order and return a copy, so changing
                        // the result does not change the caller's list.
                        ret = inventoryInfos.ToList();
                        break;
                    }
                case SortType.OBTAINING_REVERSE:
                    {
                        // Enumerable.Reverse, so the input list is not modified.
                        ret = inventoryInfos.Reverse().ToList();
                        break;
                    }
                case SortType.ITEM_TYPE:
                    {
                        // チェック省略
                        Dictionary<string, int> masterTable = CreateMasterTable();
                        Dictionary<ItemType, int> categoryTable = CreateCategoryTable();
                        // Keys in order: fixed item-type rank from CreateCategoryTable, master
                        // category, position in the master item list, then mod score ascending.
                        // Indexing both tables throws KeyNotFoundException for a type or ID that
                        // is not in them.
                        ret = inventoryInfos.OrderBy(info => categoryTable[info.type])// アイテム種別で並べて
                        .ThenBy(info => MasterManager.Items.Find(info.id).Categoly)           // カテゴリで並べて
                        .ThenBy(info => masterTable[info.id])   // 元の順で並べて
                        .ThenBy(info => GetModScore(info)).ToList();       // mod点数で並べて
                        break;
                    }
                case SortType.STRONG:
                    {
                        // チェック省略
                        Dictionary<string, int> masterTable = CreateMasterTable();
                        Dictionary<ItemType, int> categoryTable = CreateCategoryTable();
                        // After type and category, weapons sort by DamageMax, protectors and
                        // collars by HpAdd, and other types by master position, all descending, so
                        // later master entries come first; mod score descending breaks remaining
                        // ties.
                        ret = inventoryInfos.OrderBy(info => categoryTable[info.type])// アイテム種別で並べて
                        .ThenBy(info => MasterManager.Items.Find(info.id).Categoly)           // カテゴリで並べて
                        .ThenByDescending(info => info.type == ItemType.WEAPON ? GetAttackValue(info) : info.type == ItemType.PROTECTOR || info.type == ItemType.COLLAR ? GetHpValue(info) : masterTable[info.id])   // 戦闘力で並べて
                        .ThenByDescending(info => GetModScore(info)).ToList();      // mod点数で並べて
                        break;
                    }
                case SortType.PRICE:
                    {
                        // チェック省略
                        Dictionary<ItemType, int> categoryTable = CreateCategoryTable();
                        // Sell price descending is the main key, then type rank and category
                        // ascending, then mod score descending. GetPrice looks up each live item
                        // again for every comparison key it is asked for.
                        ret = inventoryInfos.OrderByDescending(info => GetPrice(info))   // 売値で並べて
                        .ThenBy(info => categoryTable[info.type])// アイテム種別で並べて
                        .ThenBy(info => MasterManager.Items.Find(info.id).Categoly)           // カテゴリで並べて
                        .ThenByDescending(info => GetModScore(info)).ToList();               // mod点数で並べて
                        break;
                    }
                default:
                    {
                        // Includes MAX_COUNT; the empty list from the start is returned.
                        break;
                    }
            }

            return ret;
        }
        /// <summary>
        /// Stacked records have no single item instance and score 0; otherwise the item is looked
        /// up in the inventory first and in storage when the inventory returns null.
        /// </summary>
        private static int GetModScore(InventoryManager.InventoryInfo info)
        {
            if (info.stack) return 0;
            // GetInventoryItem runs twice on the inventory path, once for the null test and once
            // for the value; the same pattern is used in GetAttackValue, GetHpValue and GetPrice.
            return InventoryManager.Instance.GetInventoryItem(info, false) != null
                ? InventoryManager.Instance.GetInventoryItem(info, false).GetModTotalScore()
                : InventoryManager.Instance.GetStorageItem(info, false).GetModTotalScore();
        }
        private static int GetAttackValue(InventoryManager.InventoryInfo info)
        {
            if (info.stack) return 0;
            return InventoryManager.Instance.GetInventoryItem(info, false) != null
                ? InventoryManager.Instance.GetInventoryItem(info, false).DamageMax
                : InventoryManager.Instance.GetStorageItem(info, false).DamageMax;
        }
        private static int GetHpValue(InventoryManager.InventoryInfo info)
        {
            if (info.stack) return 0;
            return InventoryManager.Instance.GetInventoryItem(info, false) != null
                ? InventoryManager.Instance.GetInventoryItem(info, false).HpAdd
                : InventoryManager.Instance.GetStorageItem(info, false).HpAdd;
        }
        /// <summary>
        /// Stacked records are priced from the master item parameters, without a mod bonus; others
        /// go through the ItemEntity overload, which applies the mod bonus.
        /// </summary>
        private static int GetPrice(InventoryManager.InventoryInfo info)
        {
            if (info.stack) return GetSellPrice(Dogs.Core.MasterManager.Items.Find(info.id));
            return InventoryManager.Instance.GetInventoryItem(info, false) != null
                ? GetSellPrice(InventoryManager.Instance.GetInventoryItem(info, false))
                : GetSellPrice(InventoryManager.Instance.GetStorageItem(info, false));
        }


        /// <summary>
        /// Same sort keys as the InventoryInfo overload, read straight from each ItemEntity, so no
        /// inventory or storage lookups are needed.
        /// </summary>
        public static IReadOnlyList<ItemEntity> GetSortList(SortType sortType, IReadOnlyList<ItemEntity> inventoryItems)
        {
            // Like the other overload, unknown types and MAX_COUNT give an empty list.
            List<ItemEntity> ret = new List<ItemEntity>();

            switch (sortType)
            {
                case SortType.OBTAINING:
                    {
                        ret = inventoryItems.ToList();
                        break;
                    }
                case SortType.OBTAINING_REVERSE:
                    {
                        ret = inventoryItems.Reverse().ToList();
                        break;
                    }
                case SortType.ITEM_TYPE:
                    {
                        // チェック省略
                        Dictionary<string, int> masterTable = CreateMasterTable();
                        Dictionary<ItemType, int> categoryTable = CreateCategoryTable();
                        // Master position is taken from item.ItemId; an item whose ID is missing
                        // from the master list makes the indexer throw.
                        ret = inventoryItems.OrderBy(item => categoryTable[item.ItemType])// アイテム種別で並べて
                        .ThenBy(item => item.Categoly)           // カテゴリで並べて
                        .ThenBy(item => masterTable[item.ItemId])   // 元の順で並べて
                        .ThenBy(item => item.GetModTotalScore()).ToList();       // mod点数で並べて
                        break;
                    }
                case SortType.STRONG:
                    {
                        // チェック省略
                        Dictionary<string, int> masterTable = CreateMasterTable();
                        Dictionary<ItemType, int> categoryTable = CreateCategoryTable();
                        // Weapons by DamageMax, protectors and collars by HpAdd, other types by
                        // master position, all descending within type and category.
                        ret = inventoryItems.OrderBy(item => categoryTable[item.ItemType])// アイテム種別で並べて
                        .ThenBy(item => item.Categoly)           // カテゴリで並べて
                        .ThenByDescending(item => item.ItemType == ItemType.WEAPON ? item.DamageMax : item.ItemType == ItemType.PROTECTOR || item.ItemType == ItemType.COLLAR ? item.HpAdd : masterTable[item.ItemId])   // 戦闘力で並べて
                        .ThenByDescending(item => item.GetModTotalScore()).ToList();        // mod点数で並べて
                        break;
                    }
                case SortType.PRICE:
                    {
                        // チェック省略
                        Dictionary<ItemType, int> categoryTable = CreateCategoryTable();
                        // GetSellPrice runs for each item and reads the sale correction constant
                        // on first use.
                        ret = inventoryItems.OrderByDescending(item => GetSellPrice(item))   // 売値で並べて
                        .ThenBy(item => categoryTable[item.ItemType])// アイテム種別で並べて
                        .ThenBy(item => item.Categoly)           // カテゴリで並べて
                        .ThenByDescending(item => item.GetModTotalScore()).ToList();               // mod点数で並べて
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            return ret;
        }

        /// <summary>
        /// Rank of each item type in type-based sorts: weapons first and event items last; an item
        /// type without an entry here makes the sort throw.
        /// </summary>
        private static Dictionary<Dogs.Master.ItemType, int> CreateCategoryTable()
        {
            Dictionary<Dogs.Master.ItemType, int> table = new Dictionary<Dogs.Master.ItemType, int>();
            table.Add(Dogs.Master.ItemType.WEAPON, 0);
            table.Add(Dogs.Master.ItemType.PROTECTOR, 1);
            table.Add(Dogs.Master.ItemType.COLLAR, 2);
            table.Add(Dogs.Master.ItemType.DISPOSABLE, 3);
            table.Add(Dogs.Master.ItemType.OTHER, 4);
            table.Add(Dogs.Master.ItemType.EVENT, 5);
            return table;
        }
        /// <summary>
        /// Maps each master item ID to its position in MasterManager.Items.List, giving "original
        /// order" as a sort key; it is rebuilt for each sort.
        /// </summary>
        private static Dictionary<string, int> CreateMasterTable()
        {
            Dictionary<string, int> table = new Dictionary<string, int>();

            int index = 0;
            foreach (var data in Dogs.Core.MasterManager.Items.List)
            {
                // Dictionary.Add throws ArgumentException if the master list holds the same ItemId
                // twice.
                table.Add(data.ItemId, index);
                ++index;
            }
            return table;
        }

        #endregion




        #region クエスト進行関連

        /// <summary>
        /// ゴール達成条件を満たしているかを確認する
        /// </summary>
        public static bool IsClearGoalTerms()
        {
            // Result is true only when two conditions hold together: the required clear item (if
            // any) is in the inventory, and the challenge conditions (if enabled) are all cleared;
            // a quest with neither also needs the player to be on the last floor.
            bool isFindItem = true;
            // クエストクリアアイテム条件を満たしているかを確認する
            // クリア時に獲得しないといけないアイテム
            var targetItem
                = Dogs.Map.DungeonManager.GetClearEventItem();

            // 条件を満たさなければゴール条件を満たしていない
            if (targetItem == "")
            {
                // An empty item ID means the quest needs no item, so this condition passes.
                isFindItem = true;
            }
            else if (InventoryManager.Instance.IsFindInventory(targetItem))
            {
                isFindItem = true;
            }
            else
            {
                isFindItem = false;
            }

            // タイムレコード（チャレンジクエスト条件）があること
            bool IsRecord = false;
            // チャレンジクエスト条件が有効か
            bool IsChallengeEnable = Dogs.Map.DungeonManager.IsChallengeMissionCompleteTerms();
            // With challenge conditions disabled, IsRecord stays true so that only the item
            // condition decides.
            if (IsChallengeEnable)
            {
                if (Dogs.Map.DungeonManager.IsChallengeQuestClearAll() != false)
                {
                    IsRecord = true;
                }
                else
                {
                    IsRecord = false;
                }

            }
            else
            {
                IsRecord = true;
            }


            // クエストアイテムもない＆チャレンジクエストもない場合はフロアロード
            if (targetItem =="" && IsChallengeEnable == false)
            {
                // Only reached when there is no required item and no challenge; e.g. on floor 3 of
                // a 5-floor dungeon this returns false, while on the last floor both flags are
                // true and the method returns true.
                bool is_last_floor = Dogs.Map.DungeonManager.IsLastFloor();
                if (is_last_floor == false)//ダンジョンの最終階でないならreturn
                {
                    return false;
                }
            }

            // クエストクリアアイテムもしくはチャレンジクエスト条件が全て満たされていた場合
            if (isFindItem)
            {
                // Both flags must be true; a missing item or an unfinished challenge leads to the
                // false below.
                if (IsRecord)
                {
                    return true;
                }
            }

            // Reached when either the item or the challenge condition is not met.
            return false;
        }


        /// <summary>
        /// 武器なしセーフティを行い、装着が完了してるかどうかを返す
        /// </summary>
        public static bool EquipEmptyWeapon(CharacterEntity character)
        {
            // True only when all three weapon slots were empty and an equip call was made; it does
            // not report whether that equip succeeded.
            bool result_equip = false;

            if (
                character.GetEquipment(CharacterEntity.EquipSlot.WEAPON_CENTER, true) == null &&
                character.GetEquipment(CharacterEntity.EquipSlot.WEAPON_LEFT, true) == null &&
                character.GetEquipment(CharacterEntity.EquipSlot.WEAPON_RIGHT, true) == null
            )
            {
                var targetSlot = CharacterEntity.EquipSlot.WEAPON_CENTER;
                // With every weapon slot empty, the center slot receives the item GetEquipment
                // returns for it when called with false, which is the only place this method
                // passes false.
                character.Equip(targetSlot, character.GetEquipment(targetSlot, false));
                result_equip = true;
            }
            return result_equip;
        }

        /// <summary>
        /// 売値を算出する
        /// </summary>
        /// <returns></returns>
        public static int GetSellPrice(ItemEntity item)
        {
            // マスタを初回で参照したらキャッシュする
            if (_saleCollection < 0)
            {
                // マスタ値Get
                _saleCollection = MasterManager.SystemConsts.Find("DOGS_SALE_CORRECTION").Value;
            }

            // The mod bonus scales the price by (score + 100) / 100; e.g. price 1000, correction
            // 0.5 and score 20 give 1000 × 0.5 × 1.2 = 600. A score of 0 gives a factor of 1, the
            // same value the formula would give.
            int modScore = item.GetModTotalScore();
            var salePlusPercent = 0f;

            if (modScore == 0)
            {
                salePlusPercent = 1f;
            }
            else
            {
                // Negative scores lower the price, e.g. −50 gives a factor of 0.5, and a score of
                // −100 gives 0.
                salePlusPercent = (modScore + 100f)/100f;
            }

            // Mathf.RoundToInt rounds halves to the nearest even integer, so 2.5 becomes 2 and 3.5
            // becomes 4.
            return Mathf.RoundToInt(item.Price * _saleCollection * salePlusPercent);
        }
      
       
        /// <summary>
        /// ボーナスアイテム用の売値を算出する
        /// </summary>
        /// <returns></returns>
        public static int GetSellPrice(MmItem.Param param)
        {
            // マスタを初回で参照したらキャッシュする
            if (_saleCollection < 0)
            {
                // マスタ値Get
                _saleCollection = MasterManager.SystemConsts.Find("DOGS_SALE_CORRECTION").Value;
            }
            // Master item parameters carry no mods, so only the cached correction is applied; e.g.
            // price 300 with correction 0.5 gives 150.
            return Mathf.RoundToInt(param.Price * _saleCollection);
        }
        #endregion

        /// <summary>
        /// スタックアイテム用のリスト名を返す
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="itemCount"></param>
        /// <returns></returns>
        public static string GetStackItemListName(string itemName, int itemCount)
        {
            // Joins name and count with a multiplication sign, e.g. ("Potion", 3) gives
            // "Potion×3".
            return itemName + "×" + itemCount;
        }

        /// <summary>
        /// キャラクターの名前を調べて返す。
        /// IDが空、またはマスタに存在しない場合はnullを返す。
        /// </summary>
        /// <param name="characterId">キャラクターID</param>
        /// <returns>キャラクター名前</returns>
        public static string GetCharacterName(string characterId)
        {
            // Returns null instead of an error string, unlike GetTextMessageMaster, so callers
            // must handle null.
            if (string.IsNullOrEmpty(characterId))
            {
                return null;
            }

            // ContainsKey before Find avoids a failed lookup for IDs missing from the character
            // master.
            if (MasterManager.Characters.Dict.ContainsKey(characterId))
            {
                return MasterManager.Characters.Find(characterId).PublicName;
            }

            return null;
        }


        /// <summary>
        /// NEWマークを表示するかを返す
        /// </summary>
        /// <returns></returns>
        public static bool NewShopItemExist()
        {
            // A non-zero value of flag SF_EXTEND_FLAG_001 selects the HARDCORE_MODE_SHOP list, and
            // 0 selects DEFAULT_SHOP_ID; the NEW mark shows when any item in the chosen shop has
            // its flag set to exactly 1.
            bool newItemExist = false;

            Dogs.Master.MmShop.Param shopParam = null;

            //  通常ショップ
            if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") == 0)
            {
                shopParam = Dogs.Core.MasterManager.MmShops.Find("DEFAULT_SHOP_ID");
            }
            //  挑戦ショップ
            else
            {
                shopParam = Dogs.Core.MasterManager.MmShops.Find("HARDCORE_MODE_SHOP");
            }


            // マスタを回して対応するフラグがあるか見て、なければNEWマークは表示しない
            foreach (var item in shopParam.ShopItems)
            {
                // The loop stops at the first flag equal to 1; other values, including 2, do not
                // count.
                if (FlagManager.GetIntegerFlag(item.Flag) == 1)
                {
                    newItemExist = true;
                    break;
                }
            }

            return newItemExist;
        }

        /// <summary>
        /// キャラクターのPCにあるDogTypeを返す
        /// </summary>
        /// <param name="pcId"></param>
        /// <returns></returns>
        public static DogType PcIdToDogType(string pcId)
        {
            // Unknown IDs give DogType.NONE; a null ID makes ContainsKey throw
            // ArgumentNullException.
            if (!dogTypeDict.ContainsKey(pcId))
            {
                return DogType.NONE;
            }
            else
            {
                return dogTypeDict[pcId];
            }
        }

        // キャラクター情報
        static Dictionary<string, DogType> dogTypeDict = new Dictionary<string, DogType>()
        {
            { "DC001", DogType.SHIBA },
            { "DC002", DogType.DOBERMAN },
            { "DC003", DogType.BULLDOG },
            { "DC004", DogType.SHIBA },
            { "DC005", DogType.SHIBA },
            { "DC006", DogType.SHIBA },
            { "DC007", DogType.DOBERMAN },
            { "DC008", DogType.DOBERMAN },
            { "DC009", DogType.DOBERMAN },
            { "DC010", DogType.BULLDOG },
            { "DC011", DogType.BULLDOG },
            { "DC012", DogType.BULLDOG },
            { "DC013", DogType.LABRADOR },
            { "DC014", DogType.LABRADOR },
            { "DC015", DogType.LABRADOR },
            { "DC016", DogType.LABRADOR },
            { "DC017", DogType.CHIHUAHUA },
            { "DC018", DogType.CHIHUAHUA },
            { "DC019", DogType.CHIHUAHUA },
            { "DC020", DogType.CHIHUAHUA },

            { "DC_2P", DogType.SHIBA },
        };
    }
}
