/*
 * Shows a list of save slots for either saving or loading, and runs the chosen action through a
 * confirmation popup. RefreshContent reads slot headers from SaveManager, builds m_listTbl so that
 * each visible row maps to a slot number, fills the rows and links their cursor navigation. Update
 * then scrolls the list so the row under the menu cursor stays within the six visible rows.
 * OnDicide opens the popup and remembers the row in m_list_id, and OnPopupDicide uses that row
 * with m_listTbl to save through the SaveExec coroutine or to load. m_default_y is captured in
 * Start, and every refresh resets the scroll to it.
 */
using Cinemachine;
using Pritavex.Core;
using Pritavex.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.UI
{
    public class MenuSaveLoad : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_titleText; //!< タイトル部分に表示するテキスト書き換え用
        [SerializeField] private TextMeshProUGUI m_popupText; //!< 確認ポップアップに表示するテキスト書き換え用
        /// <summary>
        /// Row objects in display order. Row i shows slot m_listTbl[i], so there must be at least
        /// as many rows as entries in m_listTbl. Each row's name must also hold its row number
        /// after the first underscore, because Update parses it.
        /// </summary>
        [SerializeField] private GameObject[] m_selectObjList; //!< リストのオブジェクト
        [SerializeField] private CanvasGroup m_UpCur; //!< リスト部分の上に表示するスクロールカーソルUI
        [SerializeField] private CanvasGroup m_DownCur; //!< リスト部分の下に表示するスクロールカーソルUI
        [SerializeField] private CanvasGroup m_popupWindow; //!< 確認ポップアップウインドウ
        /// <summary>
        /// Popup buttons by index: 0 and 1 are the yes/no pair switched by SetActivePopupYesNo, 2
        /// receives the cursor after a successful save, and 3 receives it when there is no data to
        /// load.
        /// </summary>
        [SerializeField] private GameObject[] m_selectObjListPopup; //!< ポップアップ部分のオブジェクト
        [SerializeField] private GameObject m_NowSaving; //!< 現在保存中の表示用オブジェクト
        bool m_isSave; //!< セーブ画面ならtrue,ロード画面ならfalse
        bool m_isNoSaveData; //!< データがない場合、メッセージ表示用
        Transform m_listTransform; //!< リストのTransform
        bool m_busy; //!< セーブロード実行後のクールダウン制御用

        /// <summary>
        /// Height of one row in list units; the list moves by this much for each row scrolled.
        /// </summary>
        static readonly float ONE_LIST_HEIGHT = 119f;
        static readonly int LIST_DRAW_MAX = 6;
        /// <summary>
        /// Marker stored in m_listTbl for the new-save row; real slot numbers run from 0 to 9.
        /// </summary>
        static readonly int NEW_SAVE_SLOT_NUM = -1;

        float m_default_y; //!< リスト部分の位置調整用
        float m_now_y;
        float m_destination_y;

        int m_listCount; //!< リストの項目数
        List<int> m_listTbl; //!< リスト項目と表示データを紐づけるテーブル
        int m_list_id; //!< 選択された要素

        GameObject m_CurrentMenuCursor; //!< 現在のカーソル位置
        /// <summary>
        /// Index of the topmost visible row; rows m_DrawLine through m_DrawLine + 5 are on screen.
        /// </summary>
        int m_DrawLine; //!< 描画開始位置（ポップアップセレクタ含む)

        // 開始時にリスト部分の初期位置を取得する
        void Start()
        {
            m_listTransform = gameObject.transform.Find("ListMask/List");

            // All three positions start at the list's authored height, so the list begins
            // unscrolled with no easing in progress.
            m_now_y = m_destination_y = m_default_y = m_listTransform.localPosition.y;
        }

        // Update is called once per frame
        void Update()
        {
            // データがないときの表示を行う
            if (m_isNoSaveData)
            {
                m_isNoSaveData = false; // 一回だけ行いたいのでfalse

                // The popup is reused as a notice: its text becomes the no-data message, the
                // yes/no buttons are hidden and the cursor goes to button 3.
                var param = Singleton<MasterManager>.Instance.MessageTexts.Find("MSGID_SAVELOAD_NODATA");

                m_popupText.text = param.TextSelectLanguage;

                m_popupWindow.alpha = 1.0f;

                SetActivePopupYesNo(false);

                Singleton<MenuCursor>.Instance.Move(m_selectObjListPopup[3].GetComponent<MenuCursorTarget>());
            }

            // 現在カーソルオーバー中のオブジェクトを取得する
            GameObject s = null;
            // Only a hovered object that is one of this menu's rows leads to scrolling, and only
            // when it differs from the row handled before.
            if (Singleton<MenuCursor>.Instance.Current != null)
            {
                s = Singleton<MenuCursor>.Instance.Current.gameObject;
            }

            // もしもオーバーされているオブジェクトがこのスクリプトに登録されているものならば...
            bool b = false;
            foreach (GameObject g in m_selectObjList)
            {
                if (g == s)
                {
                    b = true;
                    break;
                }
            }

            if (b && s != null && m_CurrentMenuCursor != s)
            {
                m_CurrentMenuCursor = s;

                // オブジェクトの名前を一回切りで配列に分けて、選択中の番号を取得する
                int sID = int.Parse(m_CurrentMenuCursor.name.Split('_')[1]);

                // もしも表示範囲外のものを選択したらリスト全体を高さ調整する
                if (m_DrawLine > sID)
                {
                    // Cursor above the visible range: its row becomes the top row, and the down
                    // arrow must then be shown.
                    m_DrawLine = sID;
                    // The scroll arrows only change when the list is longer than six rows; the up
                    // arrow hides once the top row is 0.
                    if (m_listCount > LIST_DRAW_MAX)
                    {
                        if (m_DrawLine == 0)
                        {
                            m_UpCur.alpha = 0f;
                        }
                        m_DownCur.alpha = 1f;
                    }
                }
                else if (m_DrawLine + (LIST_DRAW_MAX - 1) < sID)
                {
                    // Cursor below the visible range: its row becomes the bottom row. For example,
                    // with m_DrawLine 0 and the cursor on row 7, m_DrawLine becomes 7 - 5 = 2.
                    m_DrawLine = sID - (LIST_DRAW_MAX - 1);
                    if (m_listCount > LIST_DRAW_MAX)
                    {
                        m_UpCur.alpha = 1f;
                        // The down arrow hides only when the last row exactly reaches the bottom,
                        // that is when m_DrawLine equals m_listCount - 6.
                        if (m_DrawLine == m_listCount - LIST_DRAW_MAX)
                        {
                            m_DownCur.alpha = 0f;
                        }
                    }
                }
                // Target height; for m_DrawLine 2 the list sits 2 * 119 = 238 above its default
                // position.
                m_destination_y = m_DrawLine * ONE_LIST_HEIGHT + m_default_y;
            }

            // 位置を更新して終わり
            m_now_y = m_now_y + (m_destination_y - m_now_y) * 0.5f;
            // The line above closes half of the remaining gap each frame, so a 238 jump moves by
            // 119, then 59.5, and so on. The new height is then written back into the list
            // transform.
            var p = m_listTransform.localPosition;
            p.y = m_now_y;
            m_listTransform.localPosition = p;
        }

        /// <summary>
        /// Orders two slot entries by save time, oldest first; RefreshContent reverses the sorted
        /// autosaves to put the newest on top.
        /// </summary>
        int CompareKeyValuePair(KeyValuePair<int,DateTime> x, KeyValuePair<int, DateTime> y)
        {
            return DateTime.Compare(x.Value, y.Value);
        }

        /// <summary>
        /// Shows or hides the popup's yes/no pair (buttons 0 and 1) together.
        /// </summary>
        void SetActivePopupYesNo(bool active)
        {
            m_selectObjListPopup[0].SetActive(active);
            m_selectObjListPopup[1].SetActive(active);
        }

        // リストの項目を一度リフレッシュする
        public void RefreshContent(bool isSave)
        {
            m_isSave = isSave;

            // Resets the scroll to the top, with no easing, and makes row 0 the first visible row.
            m_now_y = m_destination_y = m_default_y;
            m_DrawLine = 0;


            int saveTotal = 0;
            int saveStarter = 0;
            bool saveNew = false;

            Dictionary<int, DateTime> autoTimes = new Dictionary<int, DateTime>();
            Dictionary<int, DateTime> manualTimes = new Dictionary<int, DateTime>();

            // Save mode starts reading at slot 4, so autosave slots 0 to 3 are never listed or
            // overwritten from this screen.
            if (isSave)
            {
                saveStarter = 4;
                var param = Singleton<MasterManager>.Instance.MessageTexts.Find("MSGID_SAVELOAD_SAVE");

                m_titleText.text = param.TextSelectLanguage;

                param = Singleton<MasterManager>.Instance.MessageTexts.Find("MSGID_SAVELOAD_SAVE_Confirm");

                m_popupText.text = param.TextSelectLanguage;
            }
            else
            {
                var param = Singleton<MasterManager>.Instance.MessageTexts.Find("MSGID_SAVELOAD_LOAD");

                m_titleText.text = param.TextSelectLanguage;

                param = Singleton<MasterManager>.Instance.MessageTexts.Find("MSGID_SAVELOAD_LOAD_Confirm");

                m_popupText.text = param.TextSelectLanguage;
            }

            // Slots 0 to 3 are autosaves and slots 4 to 9 are manual saves. Each slot with a
            // header is counted, and its time is kept for ordering.
            for (int i = saveStarter; i < 10; i++)
            {
                var h = SaveManager.GetSaveDataHeader(i);

                // データがある場合はリストにリストの内容を書き込んでいく
                if (h != null)
                {
                    if (i <= 3)
                    {
                        autoTimes.Add(i, h.m_time);
                    }
                    else
                    {
                        manualTimes.Add(i, h.m_time);
                    }
                    saveTotal++;
                }
            }

            // Clears any pending no-data notice and hides the popup before the new contents are
            // set.
            m_isNoSaveData = false;
            m_popupWindow.alpha = 0f;

            // ロード画面の場合、データがない場合に備える
            if (!isSave)
            {
                // With nothing to load, Update shows the no-data notice on its next frame.
                if (saveTotal == 0)
                {
                    m_isNoSaveData = true;
                }
            }

            // セーブ画面の場合、新規登録できるスロットがないか確認する
            else
            {
                // While fewer manual saves exist than SaveManager.MANUAL_SAVE_SLOT_MAX, one extra
                // row is added for a new save. For example, three manual saves give four rows, and
                // the first of them is the new-save row.
                if (saveTotal < SaveManager.MANUAL_SAVE_SLOT_MAX)
                {
                    saveTotal++;
                    saveNew = true;
                }
            }

            // Active rows are chained downwards for cursor navigation. The last active row's Down
            // is cleared so the cursor stops there, and rows past saveTotal are hidden.
            for (int i = 0; i < m_selectObjList.Length; i++)
            {
                if (i < saveTotal)
                {
                    if (i == saveTotal - 1)
                    {
                        m_selectObjList[saveTotal - 1].GetComponent<MenuCursorTarget>().Down = null;
                    }
                    else
                    {
                        m_selectObjList[i].GetComponent<MenuCursorTarget>().Down = m_selectObjList[i + 1].GetComponent<MenuCursorTarget>();
                    }
                    m_selectObjList[i].SetActive(true);
                }
                else
                {
                    m_selectObjList[i].SetActive(false);
                }
            }

            // The list starts scrolled to the top, so the up arrow is hidden and the down arrow
            // shows only when more than six rows exist.
            m_UpCur.alpha = 0f;
            if (saveTotal > LIST_DRAW_MAX)
            {
                m_DownCur.alpha = 1f;
            }
            else
            {
                m_DownCur.alpha = 0f;
            }
            m_listCount = saveTotal;


            // Autosaves are sorted newest first; manual saves are not sorted by time and keep the
            // order the dictionary yields.
            List<KeyValuePair<int, DateTime>> autoSaves = new List<KeyValuePair<int, DateTime>>(autoTimes);
            List<KeyValuePair<int, DateTime>> manualSaves = new List<KeyValuePair<int, DateTime>>(manualTimes);
            autoSaves.Sort(CompareKeyValuePair);
            autoSaves.Reverse();

            // Row order is: the new-save row if there is one, then autosaves, then manual saves.
            // In load mode, row 0 is therefore the newest autosave when one exists.
            m_listTbl = new List<int>();
            
            if (saveNew)
            {
                m_listTbl.Add(NEW_SAVE_SLOT_NUM);
            }

            foreach(var p in autoSaves)
            {
                m_listTbl.Add(p.Key);
            }

            foreach (var p in manualSaves)
            {
                m_listTbl.Add(p.Key);
            }

            // 決められたデータをリスト項目に書き込む
            for (int i = 0; i < m_listTbl.Count; i++)
            {
                var dateNode = m_selectObjList[i].transform.Find("BG/Text_Date");
                var dateText = dateNode.gameObject.GetComponent<TextMeshProUGUI>();
                var mapNameNode = m_selectObjList[i].transform.Find("BG/Text_MapName");
                var mapNameText = mapNameNode.gameObject.GetComponent<TextMeshProUGUI>();
                var clearedNode = m_selectObjList[i].transform.Find("BG/IconCleared");
                var clearedIcon = clearedNode.gameObject.GetComponent<CanvasGroup>();
                var autoSavePlateNode = m_selectObjList[i].transform.Find("BG/AutoSavePlate");
                var autoSavePlate = autoSavePlateNode.gameObject.GetComponent<CanvasGroup>();
                var autoSaveTextNode = m_selectObjList[i].transform.Find("BG/AutoSavePlate/Text_AutoSave");
                var autoSaveText = autoSaveTextNode.gameObject.GetComponent<TextMeshProUGUI>();
                var survivalPlateNode = m_selectObjList[i].transform.Find("BG/SurvivalPlate");
                var survivalPlate = survivalPlateNode.gameObject.GetComponent<CanvasGroup>();

                // The new-save row has no date or flags, only a label.
                if(m_listTbl[i] == NEW_SAVE_SLOT_NUM)
                {
                    dateText.text = "";
                    var param = Singleton<MasterManager>.Instance.MessageTexts.Find("MSGID_SAVELOAD_NEWSAVE");

                    mapNameText.text = param.TextSelectLanguage;
                    autoSavePlate.alpha = 0f;
                    clearedIcon.alpha = 0f;
                    survivalPlate.alpha = 0f;
                    continue;
                }

                // The header is read again for the row's slot; a missing header leaves the row's
                // texts as they were.
                SaveManager.SaveDataHeader s = SaveManager.GetSaveDataHeader(m_listTbl[i]);

                if (s != null)
                {
                    dateText.text = s.m_time.ToString();
                    mapNameText.text = s.m_place;

                    // The plate shows the autosave text in a fixed accent colour for slots 0 to 3,
                    // and a white manual-slot label otherwise.
                    if (m_listTbl[i] <= 3)
                    {
                        autoSavePlate.alpha = 1f;
                        var param = Singleton<MasterManager>.Instance.MessageTexts.Find("MSGID_SAVELOAD_AUTOSAVE");

                        autoSaveText.text = param.TextSelectLanguage;
                        autoSaveText.color = new Color32(234, 80, 27, 255);
                    }
                    else
                    {
                        autoSavePlate.alpha = 1f;
                        var param = Singleton<MasterManager>.Instance.MessageTexts.Find("MSGID_SAVELOAD_MANUALSAVE");

                        // The <NUM> placeholder becomes the slot number minus 3, so manual slots 4
                        // to 9 are shown as 1 to 6.
                        string slotLabel = param.TextSelectLanguage.Replace("<NUM>", (m_listTbl[i] - 3).ToString());

                        autoSaveText.text = slotLabel;
                        autoSaveText.color = new Color32(255, 255, 255, 255);
                    }

                    if (s.m_cleared)
                    {
                        clearedIcon.alpha = 1f;
                    }
                    else
                    {
                        clearedIcon.alpha = 0f;
                    }

                    if (s.m_survival)
                    {
                        survivalPlate.alpha = 1f;
                    }
                    else
                    {
                        survivalPlate.alpha = 0f;
                    }
                }
            }
        }

        /// <summary>
        /// Runs a save on one slot and reports the result in the popup. OnPopupDicide locks menu
        /// input before starting it, and input is unlocked here once GameManager.ManualSave
        /// finishes, whatever the outcome.
        /// </summary>
        IEnumerator SaveExec(int slot, string place)
        {
            yield return Singleton<GameManager>.Instance.ManualSave(slot, place);

            AkSoundEngine.PostEvent("Play_Save", Singleton<CamController>.Instance.Camera.gameObject);

            Singleton<MenuCursor>.Instance.UnlockInput();

            // On success the popup stays open with the completion message and only button 2. On
            // failure the list is refreshed and the popup is closed through OnPopupClose.
            if (SaveManager.IsSaveLoadSuccess())       // セーブに成功したかどうか
            {
                var param = Singleton<MasterManager>.Instance.MessageTexts.Find("MSGID_SAVELOAD_SAVE_End");

                m_popupText.text = param.TextSelectLanguage;

                SetActivePopupYesNo(false);

                Singleton<MenuCursor>.Instance.Move(m_selectObjListPopup[2].GetComponent<MenuCursorTarget>());
            }
            else
            {
                OnPopupClose();
            }
        }

        /// <summary>
        /// Closes the popup after a save or a notice. Refreshing first makes a newly written slot
        /// appear in the list; the cursor then returns to where it was before the popup.
        /// </summary>
        public void OnPopupClose()
        {
            RefreshContent(m_isSave);
            m_popupWindow.alpha = 0f;

            Singleton<MenuCursor>.Instance.MoveBack();
        }

        public void OnPopupDicide()
        {
            // セーブの場合
            if (m_isSave)
            {
                // m_list_id was stored by OnDicide when the popup opened.
                int saveSlot = m_listTbl[m_list_id];

                // The new-save row writes to the first manual slot from 4 to 9 that has no header.
                if(saveSlot == NEW_SAVE_SLOT_NUM)
                {
                    for (int i = 4; i < 10; i++)
                    {
                        SaveManager.SaveDataHeader sh = SaveManager.GetSaveDataHeader(i);
                        if(sh == null)
                        {
                            saveSlot = i;
                            break;
                        }
                    }
                }

                // Place label stored in the save: the current map's public name, or "No Name" when
                // there is no scene name or no matching map entry.
                string place = "No Name";
                if (Singleton<MapJumpManager>.Instance.CurrentSceneName != null)
                {
                    MmMap.Param mapParam = Singleton<MasterManager>.Instance.Map.Find(Singleton<MapJumpManager>.Instance.CurrentSceneName);
                    if (mapParam != null) place = mapParam.PublicName;
                }

                // Input stays locked until SaveExec finishes.
                Singleton<MenuCursor>.Instance.LockInput();
                StartCoroutine(SaveExec(saveSlot, place));
            }
            // ロードの場合
            else
            {
                AkSoundEngine.PostEvent("Play_Load", Singleton<CamController>.Instance.Camera.gameObject);

                // The cursor is cleared before the game is re-initialised from the chosen slot.
                Singleton<MenuCursor>.Instance.ResetCurrent(null);

                Singleton<GameManager>.Instance.InitializeWithSaveData(m_listTbl[m_list_id]);
            }
        }

        /// <summary>
        /// Backs out of the confirmation without acting, and leaves the list unchanged.
        /// </summary>
        public void OnPopupCancel()
        {
            SetActivePopupYesNo(false);
            m_popupWindow.alpha = 0f;

            Singleton<MenuCursor>.Instance.MoveBack();
        }

        public void OnCancel()
        {

        }

        /// <summary>
        /// Handles a row being chosen. Nothing happens during a battle. In load mode, a slot whose
        /// header fails CheckDLC opens a separate dialog under the TitleMain object instead of the
        /// popup. Otherwise the yes/no pair is shown, the cursor moves into button 0 and list_id is
        /// kept for OnPopupDicide.
        /// </summary>
        public void OnDicide(int list_id)
        {
            // list_id indexes m_listTbl, so it must be a row index below the number of listed
            // rows.
            int saveNum = m_listTbl[list_id];

            if (Battle.BattleManager.IsInWar)
            {
                return;
            }

            // ロードの場合
            if (!m_isSave)
            {
                var header = SaveManager.GetSaveDataHeader(saveNum);
                if (header != null && header.CheckDLC() == false)
                {
                    var param = Singleton<MasterManager>.Instance.MessageTexts.Find("MSGID_SAVEDATA_DISABLE_BY_DLC");
                    var parent = GameObject.Find("TitleMain");
                    PopupDialog.Open(param.TextSelectLanguage, true, parent);
                    return;
                }
            }

            SetActivePopupYesNo(true);
            Singleton<MenuCursor>.Instance.MoveInto(m_selectObjListPopup[0].GetComponent<MenuCursorTarget>());

            m_popupWindow.alpha = 1.0f;

            m_list_id = list_id;
        }
    }
}
