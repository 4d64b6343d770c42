/*
 * Lists save slots either for writing or for loading, chosen by the startup data: "LOAD" builds
 * the load list, any other value builds the save list. MenuManager drives the MenuSequenceBase
 * steps in turn, and each step hands control back with MenuSequenceNext; MenuStart builds the
 * list, MenuIn and MenuOut wait for the animator, and MenuUpdate passes each frame to the list
 * module. A row's decide callback stores the row index in _selectSlot and opens a confirmation
 * dialog, whose OK callback turns that index into a SaveManager slot and starts the save or load
 * coroutine. Row texts come from each slot header's colon-separated m_place string, split apart by
 * the Get* helpers. While flag SF_EXTEND_FLAG_001 is nonzero, a save costs one item of
 * s_saveItemId, returned if the save fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Garvaren.Core;
using Dogs.Core;
using System;
using TMPro;
using Dogs.Item;
using Dogs.Master;
using System.Linq;
using static Garvaren.UI.MenuListModuleParameterBase;
using static Garvaren.Core.SaveManager;


namespace Garvaren.UI
{
    public class SaveLoadMenuRoot : MenuSequenceBase
    {
        //---------------------------------------------------------
        // 定数
        //---------------------------------------------------------

        static string s_saveItemId = "DOID_EXTEND_ITEM_020";

        //---------------------------------------------------------
        // 変数
        //---------------------------------------------------------

        [SerializeField]
        [Header("タイトル")]
        MenuText _menuTitle;

        [SerializeField]
        [Header("サブタイトル")]
        MenuText _menuSubTitle;

        [SerializeField]
        [Header("リストモジュール")]
        MenuListModule _menuListModule;

        /// <summary>
        /// Triggered with "MenuIn" and "MenuOut"; WaitAnimation waits on it before the sequence
        /// moves on.
        /// </summary>
        [SerializeField]
        [Header("メニュー出し入れアニメーター")]
        Animator _menuInOutAnimator;

        /// <summary>
        /// One entry per load row, at the same index as the row; filled by MakeLoadList and read by
        /// LoadDecideCallBack. MakeSaveList does not touch it.
        /// </summary>
        List<String> _dialogHeaderList = new List<string>();

        /// <summary>
        /// Holds a list row index, not a SaveManager slot; save row 0 means Slot_1, but load row 0
        /// means AutoSave, so it must be converted with the mapping of the list it came from.
        /// </summary>
        int _selectSlot;

        /// <summary>
        /// Remembers the startup string of the last build so IsDifferentMenuType can tell whether
        /// the mode changed; it keeps its value between openings of this instance.
        /// </summary>
        string _previousMenuType = null;

        //---------------------------------------------------------
        // 関数
        //---------------------------------------------------------
        private void MakeSaveList()
        {
            _menuTitle.SetText (UiUtils.GetTextMessageMaster("SAVE_MENU_SAVE"));
            _menuSubTitle.SetText (UiUtils.GetTextMessageMaster("SAVE_MENU_SAVE_SUB_TITLE"));

            List<string> saveStringList = new List<string>();

            // ConvertIntToSaveSlot maps only indexes 0 and 1, so this loop relies on
            // MANUAL_SAVE_SLOT_MAX being at most 2; a larger value makes the conversion below
            // throw ArgumentOutOfRangeException.
            for (int i = 0; i < SaveManager.MANUAL_SAVE_SLOT_MAX; i++)
            {
                // The label message gets "{0}" appended and then formatted, so row index 0 reads
                // as the message followed by "1".
                saveStringList.Add(string.Format(UiUtils.GetTextMessageMaster("SAVE_MENU_LIST_SAVE_MANUAL") + "{0}", 1 + i));
            }

            var parameters = new List<MenuListModuleParameterBase>();

            for (int i = 0; i < saveStringList.Count; i++)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                // An empty slot gives a null header; the try blocks below catch the
                // NullReferenceException from reading its fields and fill in the empty-slot
                // values.
                SaveManager.SaveDataHeader dataHeader = SaveManager.GetSaveDataHeader((int)ConvertIntToSaveSlot(i));

                string dataPlace;
                try
                {
                    dataPlace = dataHeader.m_place;
                }
                catch (NullReferenceException)
                {
                    // With an empty place string, GetPlaceName, GetPlayerName and GetCharacterID
                    // all return "", and GethardCoreFlag returns "CASUAL", because no colon is
                    // found.
                    dataPlace = "";
                }

                string dataTime;
                try
                {
                    dataTime = dataHeader.m_strtime;
                }
                catch (NullReferenceException)
                {
                    dataTime = "NO DATA";
                }

                parameter.SetName(GetPlaceName(dataPlace));
                // Save rows keep their decide callback even for empty slots, so an empty slot can
                // be saved into; the load list drops it instead.
                parameter.decideCallback = SaveDecideCallBack;
                parameter.cancelCallback = CloseCallBack;
                // Entries are appended in a fixed order shared with MakeLoadList: player name,
                // time, slot label, character id, save kind, hardcore flag.
                parameter.extensionText.Add(GetPlayerName(dataPlace));
                parameter.extensionText.Add(dataTime);

                parameter.extensionText.Add(saveStringList[i]);
                parameter.extensionText.Add(GetCharacterID(dataPlace));
                parameter.extensionText.Add("ManualSave");
                parameter.extensionText.Add(GethardCoreFlag(dataPlace));
                parameters.Add(parameter);
            }

            // IsDifferentMenuType also records the current mode, so it runs once per build; the
            // sound is requested only when the same mode is built again, for example after a save,
            // and not when switching from LOAD to another mode.
            bool isPlaySe = !IsDifferentMenuType();
            _menuListModule.SetMenuID(MenuManager.MenuID.SAVELOAD_ROOT);
            _menuListModule.Initialize(parameters, saveStringList.Count, isPlaySe);
        }

        private void MakeLoadList()
        {
            _menuTitle.SetText(UiUtils.GetTextMessageMaster("SAVE_MENU_LOAD"));
            _menuSubTitle.SetText(UiUtils.GetTextMessageMaster("SAVE_MENU_LOAD_SUB_TITLE"));

            _dialogHeaderList = new List<string>();

            List<string> saveStringList = new List<string>();
            // Row 0 is the single autosave row and manual slots follow, matching
            // ConvertIntToLoadSlot: 0 is AutoSave, 1 is Slot_1, 2 is Slot_2.
            for (int i = 0; i < 1; i++)
            {
                saveStringList.Add(UiUtils.GetTextMessageMaster("SAVE_MENU_LIST_SAVE_AUTO"));
            }

            for (int i = 0; i < SaveManager.MANUAL_SAVE_SLOT_MAX; i++)
            {
                saveStringList.Add(string.Format(UiUtils.GetTextMessageMaster("SAVE_MENU_LIST_SAVE_MANUAL") + "{0}", 1 + i));
            }

            var parameters = new List<MenuListModuleParameterBase>();

            for (int i = 0; i < saveStringList.Count; i++)
            {
                MenuListModuleParameterBase parameter = new MenuListModuleParameterBase();
                SaveManager.SaveDataHeader dataHeader = SaveManager.GetSaveDataHeader((int)ConvertIntToLoadSlot(i));
                bool isNullData = false;

                string dataPlace;
                try
                {
                    dataPlace = dataHeader.m_place;
                }
                catch (NullReferenceException)
                {
                    dataPlace = "";
                    // Failing to read either field marks the row as empty.
                    isNullData = true;
                }

                string dataTime;
                try
                {
                    dataTime = dataHeader.m_strtime;
                }
                catch (NullReferenceException)
                {
                    dataTime = "NO DATA";
                    isNullData = true;
                }

                parameter.SetName(GetPlaceName(dataPlace));

                if (isNullData)
                {
                    // Empty rows get no decide callback, so LoadDecideCallBack is never attached
                    // to a slot without a header.
                    parameter.decideCallback = null;
                }
                else
                {
                    parameter.decideCallback = LoadDecideCallBack;
                }

                parameter.cancelCallback = CloseCallBack;
                parameter.extensionText.Add(GetPlayerName(dataPlace));
                parameter.extensionText.Add(dataTime);
                parameter.extensionText.Add(saveStringList[i]);
                parameter.extensionText.Add(GetCharacterID(dataPlace));
                // Index 0 is the autosave row, matching the label list built above.
                parameter.extensionText.Add(i == 0 ? "AutoSave" : "ManualSave");
                parameter.extensionText.Add(GethardCoreFlag(dataPlace));
                parameters.Add(parameter);

                // Kept for the load confirmation dialog: time, a newline, "player/place", then a
                // blank line before the dialog message.
                _dialogHeaderList.Add(dataTime + "\n"
                    + GetPlayerName(dataPlace)+ "/" + GetPlaceName(dataPlace)+ "\n\n");
            }

            bool isPlaySe = !IsDifferentMenuType();
            _menuListModule.SetMenuID(MenuManager.MenuID.SAVELOAD_ROOT);
            _menuListModule.Initialize(parameters, saveStringList.Count, isPlaySe);
        }

        /// <summary>
        /// Steps with no work of their own just advance the sequence.
        /// </summary>
        public override void MenuInitualize()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait() {/* nop */}

        public override void MenuStart()
        {
            // Any value other than "LOAD", null included, builds the save list; a non-string
            // startup value makes this cast throw InvalidCastException.
            if ((string)_startUpData == "LOAD")
            {
                MakeLoadList();
            }
            else
            {
                MakeSaveList();
            }
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuIn()
        {
            _menuInOutAnimator.SetTrigger("MenuIn");
            // MenuSequenceNext is called only after the coroutine sees the animation finish, so
            // the sequence waits for the slide-in.
            base.StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
            {
                MenuManager.Instance.MenuSequenceNext(this);
            }));
        }

        public override void MenuUpdate()
        {
            // The list module handles input and fires the row callbacks; closing comes through
            // CloseCallBack.
            _menuListModule.ModuleUpdate();
        }

        public override void MenuEnd()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            _menuInOutAnimator.SetTrigger("MenuOut");
            base.StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
            {
                MenuManager.Instance.MenuSequenceNext(this);
            }));
        }

        public override void MenuFinish()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }


        void CancelCallBack(int id)
        {
        }

        void DecideCallBack(int id)
        {
        }

        void NewSaveDecideCallBack(int id)
        {
            _selectSlot = id;
            MenuManager.Instance.DialogOpen(UiUtils.GetTextMessageMaster("SAVE_MENU_NEWSAVE_DIALOG"), DialogCallBackCreateNewSave, DialogCallBackNO, "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        /// <summary>
        /// セーブメニューからの決定コールバック
        /// </summary>
        /// <param name="id"></param>
        void SaveDecideCallBack(int id)
        {
            // Stored before the dialog opens because the dialog's OK callback takes no argument.
            _selectSlot = id;

            // With the flag at 0, the overwrite dialog opens directly, with no item check.
            if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") == 0)
            {
                MenuManager.Instance.DialogOpen(UiUtils.GetTextMessageMaster("SAVE_MENU_SAVE_DIALOG"), DialogCallBackOverwriteSave, DialogCallBackNO, "MUTE", "CURSOR_CANCEL");
                return;
            }

            // With the flag set, saving needs at least one s_saveItemId in the stack inventory;
            // the dialog text is filled with the item's public name and the current count.
            if (InventoryManager.Instance.GetStackInventoryCount(s_saveItemId) >= 1)
            {
                string hardCoreSaveMessage = UiUtils.GetTextSwapStrings(UiUtils.GetTextMessageMaster("SAVE_MENU_SAVE_DIALOG_HARD_CORE"),
                    new string[] { (string)MasterManager.Items.Find(s_saveItemId).PublicName, InventoryManager.Instance.GetStackInventoryCount(s_saveItemId).ToString() });
                MenuManager.Instance.DialogOpen(hardCoreSaveMessage, DialogCallBackOverwriteSave, DialogCallBackNO, "MUTE", "CURSOR_CANCEL");
            }
            else
            {
                // Without the item, only an OK dialog naming the item is shown, and its OK does
                // nothing, so no save happens.
                string hardCoreSaveMessage = UiUtils.GetTextSwapStrings(UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_DIALOG_ITEM"),
                    new string[] { (string)MasterManager.Items.Find(s_saveItemId).PublicName });
                MenuManager.Instance.DialogOpenOK(hardCoreSaveMessage, DialogCallBackNO, "CURSOR_DECIDE");
                return;
            }
        }

        void LoadDecideCallBack(int id)
        {
            _selectSlot = id;
            string headerText = string.Empty;
            // If the header list is shorter than the index, the dialog shows just the message with
            // no header.
            if ((_dialogHeaderList != null) && (_dialogHeaderList.Count > id))
            {
                headerText = _dialogHeaderList[id];
            }
            MenuManager.Instance.DialogOpen(headerText + UiUtils.GetTextMessageMaster("SAVE_MENU_LOAD_DIALOG"), DialogCallBackLoad, DialogCallBackNO, "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        void DeleteDecideCallBack(int id)
        {
            MenuManager.Instance.DialogOpen("セーブデータを削除しますか？", DialogCallBackDelete, DialogCallBackNO, "CURSOR_DECIDE", "CURSOR_CANCEL");
        }

        /// <summary>
        /// 新規セーブデータ作成ダイアログ(選択OK)
        /// </summary>
        void DialogCallBackCreateNewSave()
        {
            MenuClose();
        }

        /// <summary>
        /// 上書きセーブダイアログ(選択OK)
        /// </summary>
        void DialogCallBackOverwriteSave()
        {
            // Here the flag is checked again at confirmation time, and one item is removed before
            // the coroutine starts.
            if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") != 0)
            {
                //残骸処理される前にアイテム消費させる
                InventoryManager.Instance.RemoveStackInventoryItem(s_saveItemId, 1);
            }

            // Uses the save mapping, so row 0 saves to Slot_1.
            StartCoroutine(Save((int)ConvertIntToSaveSlot(_selectSlot)));
        }

        private IEnumerator Save(int slot)
        {
            // Waits for ManualSave to finish so that the error check below sees its result.
            yield return GameManager.ManualSave(slot);

            if (GameManager.IsManualSaveError())
            {
                // The item is returned only if the flag is still nonzero, the same condition under
                // which it was removed.
                if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") != 0)
                {
                    //エラーならアイテムを戻す
                    InventoryManager.Instance.SendToInventoryAutoDivide(new ItemEntity(s_saveItemId));
                }
            }

            // The list is rebuilt so the row shows the new header, and the save sound plays
            // whether or not the save failed.
            MakeSaveList();
            SoundManager.Instance.PlaySe("SAVE", SoundManager.SeType.COMMON);
        }

        /// <summary>
        /// ロードダイアログ(選択OK)
        /// </summary>
        void DialogCallBackLoad()
        {
            // Uses the load mapping, so row 0 loads AutoSave.
            StartCoroutine(LoadSaveData((int)ConvertIntToLoadSlot(_selectSlot)));
        }

        private IEnumerator LoadSaveData(int slot)
        {
            // The header is read only after InitializeWithSaveData completes, and this load path
            // is reached only from rows that had a header.
            yield return GameManager.InitializeWithSaveData(slot);
            var saveHeader = SaveManager.GetSaveDataHeader((int)ConvertIntToLoadSlot(_selectSlot));
            var splitSaveData = saveHeader.m_place.Split(':');
            // Field 4 of m_place picks the voice: for "C:P:S:H:ACTOR_B" the split gives five
            // fields and index 4 is "ACTOR_B". A missing or unknown value falls back to ACTOR_A.
            const int ActorSelect = 4;
            if (splitSaveData.Length > ActorSelect)
            {
                if (splitSaveData[ActorSelect] == "ACTOR_A")
                {
                    SoundManager.Instance.SetVoiceType(SoundManager.VoiceType.ACTOR_A);
                }
                else if (splitSaveData[ActorSelect] == "ACTOR_B")
                {
                    SoundManager.Instance.SetVoiceType(SoundManager.VoiceType.ACTOR_B);
                }
                else
                {
                    SoundManager.Instance.SetVoiceType(SoundManager.VoiceType.ACTOR_A);
                }
            }
            else
            {
                SoundManager.Instance.SetVoiceType(SoundManager.VoiceType.ACTOR_A);
            }

            // These steps finish before the menu closes; then the game either resumes the dungeon
            // or goes to town, according to GameManager.
            GameManager.FixExceptionDLCDog();
            InventoryManager.Instance.UpdateStackItemMaster();
            MenuClose();
            if (GameManager.IsRequiredToRedumeDungeon())
            {
                MenuManager.Instance.RedumeDungeon();
            }
            else
            {
                MenuManager.Instance.GotoTown();
            }
        }

        /// <summary>
        /// データ削除ダイアログ(選択OK)
        /// </summary>
        void DialogCallBackDelete()
        {
        }

        /// <summary>
        /// 何もしない(選択NO)
        /// </summary>
        void DialogCallBackNO()
        {
        }

        void OtherCallBack(int id)
        {
        }

        /// <summary>
        /// Cancel on any row closes the whole menu.
        /// </summary>
        void CloseCallBack(int id)
        {
            MenuClose();
        }

        /// <summary>
        /// Maps save-list rows to slots; any index other than 0 or 1 throws.
        /// </summary>
        Garvaren.Core.SaveManager.Slot ConvertIntToSaveSlot(int value)
        {
            switch (value)
            {
                case 0: return Garvaren.Core.SaveManager.Slot.Slot_1;
                case 1: return Garvaren.Core.SaveManager.Slot.Slot_2;
            }
            throw new System.ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Maps load-list rows to slots; any index outside 0–2 throws.
        /// </summary>
        Garvaren.Core.SaveManager.Slot ConvertIntToLoadSlot(int value)
        {
            switch (value)
            {
                case 0: return Garvaren.Core.SaveManager.Slot.AutoSave;
                case 1: return Garvaren.Core.SaveManager.Slot.Slot_1;
                case 2: return Garvaren.Core.SaveManager.Slot.Slot_2;
            }
            throw new System.ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Returns true on the first string startup or when the string differs from the previous
        /// one: "LOAD" then "LOAD" gives true then false, and a later "SAVE" gives true. Non-string
        /// startup data returns false and leaves _previousMenuType unchanged.
        /// </summary>
        private bool IsDifferentMenuType()
        {
            bool isDiferentMenu = false;

            if (_startUpData is string)
            {
                if (string.IsNullOrEmpty(_previousMenuType))
                {
                    isDiferentMenu = true;
                }
                else if (((string)_startUpData) != _previousMenuType)
                {
                    isDiferentMenu = true;
                }

                _previousMenuType = (string)_startUpData;
            }

            return isDiferentMenu;
        }

        /// <summary>
        /// The place code is the text between the first and second colons, or up to the third colon
        /// or the end when there is no second colon. A quest code gives the quest name plus the
        /// text between the second and third colons, so "C:Q:B2:H" gives Q's quest name followed by
        /// "B2"; "CAMP" gives the camp message; any other code gives an error text; a string with
        /// no colon comes back unchanged.
        /// </summary>
        private string GetPlaceName(string src)
        {
            if (src == "NO DATA")
            {
                return src;
            }

            var dataIndex1 = src.IndexOf(":");
            var dataIndex2 = src.IndexOf(":", dataIndex1 + 1);
            // The guard keeps the search from restarting at index 0, where it would find the first
            // colon again, when there is no second colon.
            var dataIndex3 = dataIndex2 != -1 ? src.IndexOf(":", dataIndex2 + 1) : -1;

            if (dataIndex1 == -1)
            {
                return src;
            }

            // The suffix ends at the third colon, or at the end of the string when there is none.
            var lengthEndIndex = dataIndex3 != -1 ? dataIndex3 : src.Length;
            string placeCode;
            if (dataIndex2 != -1)
            {
                placeCode = src.Substring(dataIndex1 + 1, dataIndex2 - dataIndex1 - 1);
            }
            else
            {
                placeCode = src.Substring(dataIndex1 + 1, lengthEndIndex - dataIndex1 - 1);
            }

            if (MasterManager.MmQuests.Dict.ContainsKey(placeCode))
            {
                var placeName = (string)MasterManager.MmQuests.Find(placeCode).QuestName;
                if (dataIndex2 != -1)
                {
                    placeName += src.Substring(dataIndex2 + 1, lengthEndIndex - dataIndex2 - 1);
                }
                return placeName;
            }
            else if (placeCode == "CAMP")
            {
                return UiUtils.GetTextMessageMaster("SAVE_MENU_LIST_PLACE_CAMP");
            }
            else
            {
                return "[ERROR] Not Found : " + placeCode;
            }
        }

        /// <summary>
        /// The text before the first colon is taken as a character id and looked up in the
        /// Characters master; an unknown id gives an error text, not an exception.
        /// </summary>
        private string GetPlayerName(string src)
        {
            if (src == "NO DATA")
            {
                return src;
            }

            var dataIndex = src.IndexOf(":");
            if (dataIndex == -1)
            {
                return src;
            }

            var characterId = src.Substring(0, dataIndex);
            if (MasterManager.Characters.Dict.ContainsKey(characterId))
            {
                return MasterManager.Characters.Find(characterId).PublicName;
            }
            else
            {
                return "[ERROR] Not Found : " + characterId;
            }
        }

        /// <summary>
        /// Same split as GetPlayerName, but it returns the raw id without a master lookup.
        /// </summary>
        private string GetCharacterID(string src)
        {
            if (src == "NO DATA")
            {
                return src;
            }

            var dataIndex = src.IndexOf(":");
            if (dataIndex == -1)
            {
                return src;
            }

            var characterId = src.Substring(0, dataIndex);
            return characterId;
        }

        /// <summary>
        /// Returns the fourth field, between the third colon and the fourth colon or the end;
        /// "C:P:S:HARD:ACTOR_A" gives "HARD". Fewer than three colons, or "NO DATA", gives
        /// "CASUAL".
        /// </summary>
        private string GethardCoreFlag(string src)
        {
            if (src == "NO DATA")
            {
                return "CASUAL";
            }

            var dataIndex1 = src.IndexOf(":");
            var dataIndex2 = src.IndexOf(":", dataIndex1 + 1);
            var dataIndex3 = src.IndexOf(":", dataIndex2 + 1);
            var dataIndex4 = src.IndexOf(":", dataIndex3 + 1);

            if (dataIndex1 == -1 || dataIndex2 == -1 || dataIndex3 == -1)
            {
                return "CASUAL";
            }

            var lengthEndInedex = dataIndex4 != -1 ? dataIndex4 : src.Length;
            string hardCoreFlag;

            hardCoreFlag = src.Substring(dataIndex3 + 1, lengthEndInedex - dataIndex3 - 1);

            return hardCoreFlag;
        }
    }
}
