/*
 * Shows a list of entries as pages of on-screen rows, handles cursor movement, paging and sorting,
 * and passes the player's choice back through callbacks. A caller sets the mode, sort types and
 * title, then calls Initialize with the entries and a rows-per-page count. Initialize sorts the
 * entries, works out the page and row of the starting cursor, and has UpdateList build one row per
 * entry on that page. Each row sends its input back here, and these handlers page, cycle the sort
 * or run the decide and cancel callbacks after a slide-out coroutine. The flag `_choiceFactor` is
 * set while that coroutine runs and blocks paging, decide and cancel.
 */
using System.Collections;
using System.Collections.Generic;
using Pritavex.Core;
using TMPro;
using UnityEngine;

namespace Pritavex.UI
{
    // Token: 0x02000FC5 RID: 4037
    public class ListController : MonoBehaviour
    {
        // Token: 0x06005697 RID: 22167 RVA: 0x0000920F File Offset: 0x0000740F
        public ListController()
        {
            // Maps an entry type to the background label that UpdateList uses when an entry gives
            // no label of its own. Dictionary.Add throws on a repeated key, so each type can
            // appear only once here, even where two types share a label.
            var BgName = new Dictionary<FactorType, string>();
            BgName.Add(FactorType.NAME_ONLY, "");
            BgName.Add(FactorType.MENU_ARMOR, "ARMOR");
            BgName.Add(FactorType.MENU_CANNON, "CANNON");
            BgName.Add(FactorType.MENU_CHARACTERSTIC, "CHIP");
            BgName.Add(FactorType.MENU_CONSUMPTION, "CONSUMPTION");
            BgName.Add(FactorType.MENU_CHASSIS, "CHASSIS");
            BgName.Add(FactorType.MENU_DOG, "DOG");
            BgName.Add(FactorType.MENU_ENGINE, "ENGINE");
            BgName.Add(FactorType.MENU_MACHINEGUN, "MACHINEGUN");
            BgName.Add(FactorType.MENU_MATERIAL, "MATERIAL");
            BgName.Add(FactorType.MENU_SE, "SE");
            BgName.Add(FactorType.MENU_VALUABLES, "VALUABLES");
            BgName.Add(FactorType.MENU_WEAPON, "WEAPON");
            BgName.Add(FactorType.EQUIP_ACCESSORY, "ACCESSORY");
            BgName.Add(FactorType.EQUIP_ARM, "ARM");
            BgName.Add(FactorType.EQUIP_BODY, "BODY");
            BgName.Add(FactorType.EQUIP_FOOT, "FOOT");
            BgName.Add(FactorType.EQUIP_HEAD, "HEAD");
            // MENU_WEAPON and EQUIP_WEAPON both map to "WEAPON", so rows of either type get the
            // same label.
            BgName.Add(FactorType.EQUIP_WEAPON, "WEAPON");
            // Like MENU_CHARACTERSTIC, this type maps to "CHIP". NAME_ONLY maps to the empty
            // string, so it still passes the ContainsKey test in UpdateList and gets an empty
            // label.
            BgName.Add(FactorType.MENU_CHARACTERSTIC_THREE, "CHIP");
            this.BgName = BgName;
            // Default vertical gap between built rows. The field is serialized, so Unity replaces
            // this value with the one saved on the component when the object loads.
            this._ajastFactorY = 7f;
            this._listFactorData = new List<ListControllerParameterBase>();
            this._listFactorObject = new List<GameObject>();
            this._sortList = new List<ListController.SortType>();
            this._sortName = new List<string>();
            // Slide-out is on until SetMode picks MAIN_MENU, which turns it off.
            this._animationEnable = true;
            this._title = "";
        }

        // Token: 0x06005698 RID: 22168 RVA: 0x00092227 File Offset: 0x00007427
        private void Start()
        {
            // Hides the template row so that only its clones are seen. Clones copy this inactive
            // state, which is why UpdateList activates each clone itself.
            this._sourcePrefab.SetActive(false);
            // Passing (0, 0) means a single page, so both page arrows are hidden until Initialize
            // sets real page counts.
            this.ActivatePageIcon(0);
            this.ActivatePageForwardIcon(0, 0);
        }

        // Token: 0x06005699 RID: 22169 RVA: 0x0024B324 File Offset: 0x00249524
        public void SetMode(Mode setMode, bool returnModeFlag = false)
        {
            // Set the mode before Initialize. UpdateList, Focus and SetActive all branch on it,
            // and they choose the row callbacks and the cursor restore rules by it.
            this._controllMode = setMode;
            switch (this._controllMode)
            {
                case Mode.ACTION_MENU:
                    this.SetInOutAnimation(true);
                    break;
                // Main menu lists skip the slide-out. ACTION_MENU turns it on, and OTHER keeps
                // whatever was set before.
                case Mode.MAIN_MENU:
                    this.SetInOutAnimation(false);
                    break;
                case Mode.OTHER:
                    break;
            }

            // This overwrites the flag on every call, and `returnModeFlag` defaults to false.
            // Calling SetMode after SetLastSelectReturnMode therefore clears a flag set earlier.
            this.SetLastSelectReturnMode(returnModeFlag);
        }

        // Token: 0x0600569A RID: 22170 RVA: 0x00092242 File Offset: 0x00007442
        public void SetSortType(SortType type)
        {
            // Only stores the type. The entries are reordered the next time SortFactorList runs,
            // from Initialize or SortFactor.
            this._sortType = type;
        }

        // Token: 0x0600569B RID: 22171 RVA: 0x0009224B File Offset: 0x0000744B
        public void SealSort()
        {
            // Once set, the Y button no longer cycles the sort when no Y callback is given.
            this._sortDisable = true;
        }

        // Token: 0x0600569C RID: 22172 RVA: 0x00092254 File Offset: 0x00007454
        public void SetTitle(string title)
        {
            // Only stored for callers to read back through GetTitle.
            this._title = title;
        }

        // Token: 0x0600569D RID: 22173 RVA: 0x0009225D File Offset: 0x0000745D
        public string GetTitle()
        {
            return this._title;
        }

        // Token: 0x0600569E RID: 22174 RVA: 0x00092265 File Offset: 0x00007465
        public void SetLastSelectReturnMode(bool setFlag)
        {
            // When true in MAIN_MENU, a remembered position past the end of the list clamps to the
            // last entry instead of going back to the top.
            this._lastSelectNoReturnMode = setFlag;
        }

        // Token: 0x0600569F RID: 22175 RVA: 0x0009226E File Offset: 0x0000746E
        public void SetPageFowerdIcon(bool setFlag)
        {
            // Read by ActivatePageForwardIcon. When false, both page arrows stay hidden.
            this._pageFowardIconEnable = setFlag;
        }

        // Token: 0x060056A0 RID: 22176 RVA: 0x0024B364 File Offset: 0x00249564
        public void Initialize(List<ListControllerParameterBase> listData, int cursorPosition, int listFactorMax,
            DecideCallback callBack,
            CancelCallback cancelCallback, FocusCallback focusCallback = null, FunctionCallback functionCallBackX = null,
            FunctionCallback functionCallBackY = null, FunctionCallback functionCallBackZR = null)
        {
            // Resets all paging and cursor state, so calling Initialize again on a live list
            // starts from a clean page count.
            this._choiceFactor = false;
            this._nowPage = 0;
            this._maxPage = 0;
            this._listFactorMaxCount = 0;
            this._cursolFirstPosition = 0;
            this._cursorPosition = 0;
            // These callbacks are replaced on every call. Optional ones left as null make the
            // matching row actions either do nothing or fall back to built-in behaviour.
            this._decideCallback = callBack;
            this._cancelCallback = cancelCallback;
            this._focusCallback = focusCallback;
            this._functionCallBackX = functionCallBackX;
            this._functionCallBackY = functionCallBackY;
            this._functionCallBackZR = functionCallBackZR;
            // Initialize clears the extension callbacks, so SetExtensionCallBack has to be called
            // after it, not before.
            this._leftCallback = null;
            this._rightCallback = null;
            // The list object is reused. It holds the same entry objects the caller passed in, not
            // copies.
            this._listFactorData.Clear();
            int index = 0;
            foreach (ListControllerParameterBase item in listData)
            {
                // Each entry's position in the input becomes its `baseIndex`, which overwrites any
                // earlier value on the caller's objects. That index serves as the row ID sent to
                // callbacks, and the NORMAL sort uses it to put the input order back.
                item.baseIndex = index;
                index++;
                this._listFactorData.Add(item);
            }

            // With no sort types added, `_sortType` keeps whatever SetSortType last set.
            if (this._sortList.Count > 0)
            {
                // Reapplies the sort type at the saved _sortCount, so a list built again keeps the
                // sort the player last cycled to. A _sortCount that no longer indexes _sortList
                // falls back to the first sort type.
                if (this._sortCount >= this._sortList.Count)
                {
                    this._sortCount = 0;
                }

                this.SetSortType(this._sortList[this._sortCount]);
            }

            // The entries are sorted before any position is worked out, so the cursor indices
            // below count positions in the sorted order.
            this.SortFactorList();
            // SetFactorCount runs while `_nowPage` is still 0, so the arrows it sets reflect the
            // first page. Only the OTHER branch below refreshes them for the restored page.
            this.SetFactorCount(listFactorMax);
            // A nonzero `cursorPosition` asks for a restored cursor. In MAIN_MENU only the fact
            // that it is nonzero matters, because the restore reads `_lastSelectPosition`, which
            // Focus and Decide record.
            if (cursorPosition != 0)
            {
                // Example with the return flag, 10 entries and 4 rows per page: a remembered
                // position of 12 clamps to 9, which gives page 9 / 4 = 2 and row 9 - 8 = 1.
                if (this._controllMode == Mode.MAIN_MENU && this._lastSelectNoReturnMode)
                {
                    if (this._lastSelectPosition >= this._listFactorData.Count)
                    {
                        // Past the end clamps to the last entry. A list with no entries would make
                        // this -1.
                        this._cursolFirstPosition = this._listFactorData.Count - 1;
                    }
                    else if (this._listFactorData[this._lastSelectPosition].GetSeal() ||
                             this._listFactorData[this._lastSelectPosition].GetName() == "BLANK")
                    {
                        // A sealed or "BLANK" entry can't hold the cursor, so the cursor goes back
                        // to the first entry.
                        this._cursolFirstPosition = 0;
                    }
                    else
                    {
                        this._cursolFirstPosition = this._lastSelectPosition;
                    }

                    this._nowPage = this.GetNowPage(this._cursolFirstPosition, this._listFactorMaxCount);
                    this._cursorPosition =
                        this.GetCursorPosition(this._cursolFirstPosition, this._nowPage, this._listFactorMaxCount);
                }
                else if (this._controllMode == Mode.MAIN_MENU)
                {
                    // Without the return flag, a remembered position past the end resets to the
                    // first entry instead of the last.
                    if (this._lastSelectPosition >= this._listFactorData.Count)
                    {
                        this._cursolFirstPosition = 0;
                    }
                    else if (this._listFactorData[this._lastSelectPosition].GetSeal() ||
                             this._listFactorData[this._lastSelectPosition].GetName() == "BLANK")
                    {
                        this._cursolFirstPosition = 0;
                    }
                    else
                    {
                        this._cursolFirstPosition = this._lastSelectPosition;
                    }

                    this._nowPage = this.GetNowPage(this._cursolFirstPosition, this._listFactorMaxCount);
                    this._cursorPosition =
                        this.GetCursorPosition(this._cursolFirstPosition, this._nowPage, this._listFactorMaxCount);
                }
                else
                {
                    // Other modes use the caller's index itself, with the same rules for
                    // out-of-range, sealed or "BLANK" entries.
                    if (cursorPosition >= this._listFactorData.Count)
                    {
                        this._cursolFirstPosition = 0;
                    }
                    else if (this._listFactorData[cursorPosition].GetSeal() ||
                             this._listFactorData[cursorPosition].GetName() == "BLANK")
                    {
                        this._cursolFirstPosition = 0;
                    }
                    else
                    {
                        this._cursolFirstPosition = cursorPosition;
                    }

                    this._nowPage = this.GetNowPage(this._cursolFirstPosition, this._listFactorMaxCount);
                    this._cursorPosition =
                        this.GetCursorPosition(this._cursolFirstPosition, this._nowPage, this._listFactorMaxCount);
                    // Only this branch updates the arrows for the restored page. The MAIN_MENU
                    // branches keep what SetFactorCount set for page 0.
                    this.ActivatePageForwardIcon(this._nowPage, this._maxPage);
                }
            }
            else
            {
                // A zero `cursorPosition` always starts on the first entry of the first page.
                this._cursolFirstPosition = 0;
                this._nowPage = this.GetNowPage(this._cursolFirstPosition, this._listFactorMaxCount);
                this._cursorPosition =
                    this.GetCursorPosition(this._cursolFirstPosition, this._nowPage, this._listFactorMaxCount);
            }

            // Builds the rows for `_nowPage`. With the flag false, a MAIN_MENU list does not move
            // the shared cursor here, while other modes always do.
            this.UpdateList(false);
            this.ActivateNowPageIcon(this._nowPage);
            this.ActivatePageIcon(this._maxPage);
        }

        // Token: 0x060056A1 RID: 22177 RVA: 0x000241F6 File Offset: 0x000223F6
        private int GetNowPage(int cursolPos, int maxCount)
        {
            // Integer division gives the zero-based page. Example: position 13 with 6 rows per
            // page is page 2. The rows-per-page count must not be zero.
            return cursolPos / maxCount;
        }

        // Token: 0x060056A2 RID: 22178 RVA: 0x0024B7C4 File Offset: 0x002499C4
        private int GetCursorPosition(int cursolPos, int nowPage, int maxCount)
        {
            // Turns a list position into a row on its page. Example: position 13 on page 2 with 6
            // rows per page gives row 1.
            return cursolPos -= nowPage * maxCount;
        }

        // Token: 0x060056A3 RID: 22179 RVA: 0x0009227A File Offset: 0x0000747A
        public void SetExtensionCallBack(CallBack left, CallBack right = null)
        {
            // In MAIN_MENU, rows route left and right presses here through Left and Right. Without
            // a left callback, Left falls back to the cancel callback.
            this._leftCallback = left;
            this._rightCallback = right;
        }

        // Token: 0x060056A4 RID: 22180 RVA: 0x0024B7E4 File Offset: 0x002499E4
        public void UpdateList(bool upDateFlag = false)
        {
            // Destroys the rows built last time. Unity destroys objects at the end of the frame,
            // and the list is cleared below so the old rows are no longer reached from here.
            foreach (GameObject obj in this._listFactorObject)
            {
                UnityEngine.Object.Destroy(obj);
            }

            // The limit objects sit just above the first row and below the last one. Moving onto
            // them calls UpLimit or DownLimit, which page or wrap the list.
            this._upLimitObject.GetComponent<ListFactor>().SetLimitUp(true, this.UpLimit);
            this._downLimitObject.GetComponent<ListFactor>().SetLimitDown(true, this.DownLimit);
            this._listFactorObject.Clear();
            // Builds at most one page of rows. The last page stops early when the entries run out.
            for (int i = 0; i < this._listFactorMaxCount; i++)
            {
                // Example: page 1 with 6 rows per page reads entries 6 to 11.
                int dataIndex = this._nowPage * this._listFactorMaxCount + i;
                if (dataIndex >= this._listFactorData.Count)
                {
                    break;
                }

                // Clones share the template's parent, so they are laid out in the same container.
                GameObject factorBase =
                    UnityEngine.Object.Instantiate<GameObject>(this._sourcePrefab, this._sourcePrefab.transform.parent);
                RectTransform component = this._sourcePrefab.GetComponent<RectTransform>();
                // Stacks rows downwards from the template. Row i sits (height + gap) * i below it,
                // so with height 40 and gap 7, row 2 is 94 units down.
                factorBase.GetComponent<RectTransform>().localPosition = new Vector3(component.localPosition.x,
                    component.localPosition.y - (component.sizeDelta.y + this._ajastFactorY) * i,
                    component.localPosition.z);
                ListFactor component2 = factorBase.GetComponent<ListFactor>();
                int baseIndex = this._listFactorData[dataIndex].baseIndex;
                // The row ID is the entry's `baseIndex`, not its sorted position. Decide, Focus
                // and SetFollowIcon look entries up by this ID.
                component2.SetID(baseIndex);
                // In MAIN_MENU, left and right go to the extension callbacks. Elsewhere they turn
                // the page.
                if (this._controllMode == Mode.MAIN_MENU)
                {
                    component2.SetCallBack(Left, Right, Decide, Cancel, Focus,
                        FunctionCallBackX, FunctionCallBackY, FunctionCallBackZR);
                }
                else
                {
                    component2.SetCallBack(PreviousPage, NextPage, Decide, Cancel, Focus,
                        FunctionCallBackX, FunctionCallBackY, FunctionCallBackZR);
                }

                component2.SetShop(this._listFactorData[dataIndex].GetShop());
                // The name is wrapped in the entry's color tag and a closing TextMeshPro color
                // tag.
                component2.SetName(this._listFactorData[dataIndex].GetTextColorTag() + this._listFactorData[dataIndex].GetName() + "</color>",
                    this._listFactorData[dataIndex].GetNowCount(), this._listFactorData[dataIndex].GetMaxCount(),
                    this._listFactorData[dataIndex].GetWeight());
                component2.SetSeal(this._listFactorData[dataIndex].GetSeal());
                component2.SetCanCancel(this._listFactorData[dataIndex].IsCanCancel());
                component2.SetEquip(this._listFactorData[dataIndex].GetEquip());
                component2.SetFollow(this._listFactorData[dataIndex].IsFollow());
                component2.SetQuestClear(this._listFactorData[dataIndex].IsQuestClear());
                component2.SetPrice(this._listFactorData[dataIndex].GetPrice(), this._listFactorData[dataIndex].GetSell());
                // An explicit label on the entry takes priority. A number of -1 means "use the
                // row's one-based position on this page".
                if (this._listFactorData[dataIndex].GetBgName() != "")
                {
                    if (this._listFactorData[dataIndex].GetBgNumber() == -1)
                    {
                        // Example: the third row on any page gets number 3.
                        component2.SetBgName(this._listFactorData[dataIndex].GetBgName(), i + 1);
                    }
                    else
                    {
                        component2.SetBgName(this._listFactorData[dataIndex].GetBgName(),
                            this._listFactorData[dataIndex].GetBgNumber());
                    }
                }
                else if (this.BgName.ContainsKey(this._listFactorData[dataIndex].GetFactorType()))
                {
                    // Falls back to the per-type label numbered by the row position. Types missing
                    // from the dictionary, such as NONE or BLANK, get no label call.
                    component2.SetBgName(this.BgName[this._listFactorData[dataIndex].GetFactorType()], i + 1);
                }

                // NAME_ONLY and BLANK rows show no icon. Every other type gets one chosen by its
                // type.
                if (!this.IsNecessaryFactorIcon(this._listFactorData[dataIndex]))
                {
                    component2.SetIconVisible(false);
                }
                else
                {
                    component2.SetIconVisible(true);
                    component2.SetIcon(this._listFactorData[dataIndex].GetFactorType());
                }

                // There is one warning object, set once per row. After the loop it shows the empty
                // state of the last row built.
                if (this._cautionPrefab != null)
                {
                    this._cautionPrefab.SetActive(this._listFactorData[dataIndex].GetEmpty());
                }

                // Clones start inactive because the template was hidden in Start.
                factorBase.SetActive(true);
                this._listFactorObject.Add(factorBase);
            }

            // A lone row links both up and down to the limit objects, so either direction pages or
            // wraps.
            if (this._listFactorObject.Count == 1)
            {
                this._listFactorObject[0].GetComponent<MenuCursorTarget>().Down =
                    this._downLimitObject.GetComponent<MenuCursorTarget>();
                this._listFactorObject[0].GetComponent<MenuCursorTarget>().Up =
                    this._upLimitObject.GetComponent<MenuCursorTarget>();
            }
            else
            {
                // Links each row's Down to the next row. The last row links to the lower limit
                // object.
                for (int j = 0; j < this._listFactorObject.Count; j++)
                {
                    if (j + 1 == this._listFactorObject.Count)
                    {
                        // In categorize mode the last row gets no link to the lower limit through
                        // this branch.
                        if (!this._categorizeMode)
                        {
                            int index = this._listFactorObject.Count - 1;
                            this._listFactorObject[index].GetComponent<MenuCursorTarget>().Down =
                                this._downLimitObject.GetComponent<MenuCursorTarget>();
                        }
                    }
                    else if (this._listFactorObject[j + 1].GetComponent<ListFactor>().IsBlank())
                    {
                        // In categorize mode, a blank next row leaves row j without a new Down
                        // link, and the last built row's Down goes to the lower limit instead.
                        if (this._categorizeMode)
                        {
                            int index2 = this._listFactorObject.Count - 1;
                            this._listFactorObject[index2].GetComponent<MenuCursorTarget>().Down =
                                this._downLimitObject.GetComponent<MenuCursorTarget>();
                        }
                    }
                    else if (j + 1 < this._listFactorObject.Count)
                    {
                        this._listFactorObject[j].GetComponent<MenuCursorTarget>().Down =
                            this._listFactorObject[j + 1].GetComponent<MenuCursorTarget>();
                    }
                }

                // Links Up in reverse. Each row points at the one above it, and the first row
                // points at the upper limit unless categorize mode is on.
                for (int l = this._listFactorObject.Count - 1; l >= 0; l--)
                {
                    if (l == 0)
                    {
                        if (!this._categorizeMode)
                        {
                            this._listFactorObject[l].GetComponent<MenuCursorTarget>().Up =
                                this._upLimitObject.GetComponent<MenuCursorTarget>();
                        }
                    }
                    else if (l > 0)
                    {
                        this._listFactorObject[l].GetComponent<MenuCursorTarget>().Up =
                            this._listFactorObject[l - 1].GetComponent<MenuCursorTarget>();
                    }
                }
            }

            // Only MAIN_MENU rebuilds ask, through `upDateFlag`, for the shared cursor to move.
            // Initialize's first build leaves it where it is.
            if (this._controllMode == Mode.MAIN_MENU)
            {
                if (upDateFlag)
                {
                    Singleton<MenuCursor>.Instance.Move(this._listFactorObject[this._cursorPosition]
                        .GetComponent<MenuCursorTarget>());
                }
            }
            else
            {
                // Other modes always put the cursor on `_cursorPosition`. That index has to fall
                // within the rows just built.
                Singleton<MenuCursor>.Instance.Move(this._listFactorObject[this._cursorPosition]
                    .GetComponent<MenuCursorTarget>());
            }

            // Shows the page count for the page just built.
            this.UpdatePageCount();
        }

        // Token: 0x060056A5 RID: 22181 RVA: 0x0024BF44 File Offset: 0x0024A144
        private void UpdatePageCount()
        {
            // With one page the "n/m" display is hidden. Each text object is optional and skipped
            // when unassigned.
            if (this._maxPage == 0)
            {
                if (this._pageNumber != null)
                {
                    this._pageNumber.gameObject.SetActive(false);
                }

                if (this._pageMax != null)
                {
                    this._pageMax.gameObject.SetActive(false);
                }

                if (this._pageSlash != null)
                {
                    this._pageSlash.gameObject.SetActive(false);
                    return;
                }
            }
            else
            {
                if (this._pageSlash != null)
                {
                    this._pageSlash.gameObject.SetActive(true);
                }

                if (this._pageNumber != null)
                {
                    this._pageNumber.gameObject.SetActive(true);
                    // Pages are zero-based inside this class but shown one-based. Page 0 of a
                    // three-page list (`_maxPage` 2) shows "1/3".
                    int shownPage = this._nowPage + 1;
                    this._pageNumber.text = shownPage.ToString();
                }

                if (this._pageMax != null)
                {
                    this._pageMax.gameObject.SetActive(true);
                    int shownMax = this._maxPage + 1;
                    this._pageMax.text = shownMax.ToString();
                }
            }
        }

        // Token: 0x060056A6 RID: 22182 RVA: 0x0024BFFC File Offset: 0x0024A1FC
        public void SetActive(bool setFlag)
        {
            // Turning the list off clears the shared cursor's current target and turns its
            // automatic button sound back on.
            if (!setFlag)
            {
                Singleton<MenuCursor>.Instance.ResetCurrent(null);
                Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
                return;
            }

            // Returns to the remembered entry in MAIN_MENU. The sound is muted so the cursor jump
            // makes no noise.
            if (this._controllMode == Mode.MAIN_MENU && this._lastSelectNoReturnMode)
            {
                Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(false);
                // With the return flag, a position past the end clamps to the last entry, as in
                // Initialize.
                if (this._lastSelectPosition >= this._listFactorData.Count)
                {
                    this._cursorPosition = this._listFactorData.Count - 1;
                }
                else if (this._listFactorData[this._lastSelectPosition].GetSeal() ||
                         this._listFactorData[this._lastSelectPosition].GetName() == "BLANK")
                {
                    this._cursorPosition = 0;
                }
                else
                {
                    this._cursorPosition = this._lastSelectPosition;
                }

                // Example: position 9 with 4 rows per page gives page 2 and row 1. This branch
                // does not rebuild, so the row is looked up among the rows already built.
                this._nowPage = this.GetNowPage(this._cursorPosition, this._listFactorMaxCount);
                this._cursorPosition =
                    this.GetCursorPosition(this._cursorPosition, this._nowPage, this._listFactorMaxCount);
                // A row at or past the number of built rows clamps to the last built row.
                if (this._cursorPosition >= this._listFactorObject.Count)
                {
                    this._cursorPosition = this._listFactorObject.Count - 1;
                }

                // Both moves and sets the cursor's current target on the restored row.
                Singleton<MenuCursor>.Instance.Move(this._listFactorObject[this._cursorPosition]
                    .GetComponent<MenuCursorTarget>());
                Singleton<MenuCursor>.Instance.ResetCurrent(this._listFactorObject[this._cursorPosition]
                    .GetComponent<MenuCursorTarget>());
                return;
            }

            // Without the return flag, a position past the end goes to the first entry, and the
            // page is rebuilt for the new page.
            if (this._controllMode == Mode.MAIN_MENU)
            {
                Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(false);
                if (this._lastSelectPosition >= this._listFactorData.Count)
                {
                    this._cursorPosition = 0;
                }
                else if (this._listFactorData[this._lastSelectPosition].GetSeal() ||
                         this._listFactorData[this._lastSelectPosition].GetName() == "BLANK")
                {
                    this._cursorPosition = 0;
                }
                else
                {
                    this._cursorPosition = this._lastSelectPosition;
                }

                this._nowPage = this.GetNowPage(this._cursorPosition, this._listFactorMaxCount);
                this._cursorPosition =
                    this.GetCursorPosition(this._cursorPosition, this._nowPage, this._listFactorMaxCount);
                if (this._cursorPosition > this._listFactorObject.Count)
                {
                    this._cursorPosition = 0;
                }

                // Rebuilds with the flag false, so the cursor is moved by the explicit calls below
                // and not inside UpdateList.
                this.UpdateList();
                Singleton<MenuCursor>.Instance.Move(this._listFactorObject[this._cursorPosition]
                    .GetComponent<MenuCursorTarget>());
                Singleton<MenuCursor>.Instance.ResetCurrent(this._listFactorObject[this._cursorPosition]
                    .GetComponent<MenuCursorTarget>());
                return;
            }

            // Other modes keep the current page and row and only re-target the cursor there.
            Singleton<MenuCursor>.Instance.ResetCurrent(this._listFactorObject[this._cursorPosition]
                .GetComponent<MenuCursorTarget>());
        }

        // Token: 0x060056A7 RID: 22183 RVA: 0x0009228A File Offset: 0x0000748A
        private void SetInOutAnimation(bool setFlag)
        {
            // Read by StartOutAnimation to decide whether the rows slide out before the callback
            // runs.
            this._animationEnable = setFlag;
        }

        // Token: 0x060056A8 RID: 22184 RVA: 0x0024C250 File Offset: 0x0024A450
        private void SetFactorCount(int factorCount)
        {
            // Example: 14 entries at 6 per page gives `_maxPage` (14 - 1) / 6 = 2, so pages 0 to
            // 2. With no entries, C# division rounds toward zero, which gives 0 for counts above
            // 1.
            this._listFactorMaxCount = factorCount;
            this._maxPage = (this._listFactorData.Count - 1) / this._listFactorMaxCount;
            this.ActivateNowPageIcon(this._nowPage);
            this.ActivatePageIcon(this._maxPage);
            this.ActivatePageForwardIcon(this._nowPage, this._maxPage);
        }

        // Token: 0x060056A9 RID: 22185 RVA: 0x00003DBA File Offset: 0x00001FBA
        private void SetPageCount(int pageCount)
        {
        }

        // Token: 0x060056AA RID: 22186 RVA: 0x00003DBA File Offset: 0x00001FBA
        private void SelectDown()
        {
        }

        // Token: 0x060056AB RID: 22187 RVA: 0x00003DBA File Offset: 0x00001FBA
        private void SelectUp()
        {
        }

        // Token: 0x060056AC RID: 22188 RVA: 0x00092294 File Offset: 0x00007494
        private void Right(int id)
        {
            // Records the row but doesn't change `_choiceFactorId`. With no right callback, the
            // press does nothing else.
            this._selectFactorId = id;
            if (this._rightCallback != null)
            {
                this._rightCallback();
            }
        }

        // Token: 0x060056AD RID: 22189 RVA: 0x000922B1 File Offset: 0x000074B1
        private void Left(int id)
        {
            this._selectFactorId = id;
            // Without a left callback, left works as cancel with ID 0. It calls the cancel
            // callback directly, with no sound or slide-out.
            if (this._leftCallback != null)
            {
                this._leftCallback();
                return;
            }

            this._cancelCallback(0);
        }

        // Token: 0x060056AE RID: 22190 RVA: 0x000922D8 File Offset: 0x000074D8
        private void NextPage(int id = 0)
        {
            // Paging is ignored while a decide or cancel slide-out is running.
            if (this._choiceFactor)
            {
                return;
            }

            // A single-page list has nothing to page to.
            if (this._maxPage == 0)
            {
                return;
            }

            // Stays on the last page rather than wrapping. Wrapping is handled by DownLimit.
            int pageBackup = this._nowPage;
            if (this._maxPage > this._nowPage)
            {
                this._nowPage++;
            }

            // UpdatePage doesn't read `pageBackup`. It only refreshes the icons and rebuilds.
            this.UpdatePage(pageBackup);
        }

        // Token: 0x060056AF RID: 22191 RVA: 0x0009230E File Offset: 0x0000750E
        private void PreviousPage(int id = 0)
        {
            if (this._choiceFactor)
            {
                return;
            }

            if (this._maxPage == 0)
            {
                return;
            }

            int pageBackup = this._nowPage;
            // Stays on page 0 rather than wrapping. UpLimit handles the wrap.
            if (this._nowPage > 0)
            {
                this._nowPage--;
            }

            this.UpdatePage(pageBackup);
        }

        // Token: 0x060056B0 RID: 22192 RVA: 0x00092344 File Offset: 0x00007544
        private void UpdatePage(int pageBackup)
        {
            if (this._choiceFactor)
            {
                return;
            }

            this.ActivateNowPageIcon(this._nowPage);
            this.ActivatePageForwardIcon(this._nowPage, this._maxPage);
            // Each page turn puts the cursor on the new page's first row, and the rebuild with the
            // flag true moves the cursor there.
            this._cursorPosition = 0;
            this.UpdateList(true);
        }

        // Token: 0x060056B1 RID: 22193 RVA: 0x0024C2A4 File Offset: 0x0024A4A4
        private void Decide(int id)
        {
            // With no decide callback, the press only plays the sound. There is no slide-out and
            // nothing is recorded.
            if (this._decideCallback == null)
            {
                AkSoundEngine.PostEvent("Play_Decide", Singleton<CamController>.Instance.Camera.gameObject);
                return;
            }

            if (this._choiceFactor)
            {
                return;
            }

            int position = 0;
            // Finds the entry by its ID and records its sorted position for the next cursor
            // restore. Choosing a BLANK entry stops here with no sound.
            foreach (ListControllerParameterBase listControllerParameterBase in this._listFactorData)
            {
                if (listControllerParameterBase.baseIndex == id)
                {
                    if (listControllerParameterBase.GetFactorType() == FactorType.BLANK)
                    {
                        return;
                    }

                    this._lastSelectPosition = position;
                }

                position++;
            }

            // The sound plays before the slide-out, so it is heard right away and not after the
            // animation.
            AkSoundEngine.PostEvent("Play_Decide", Singleton<CamController>.Instance.Camera.gameObject);
            this._choiceFactorId = id;
            this._selectFactorId = id;
            // The warning object slides out with the rows.
            if (this._cautionPrefab != null)
            {
                this._cautionPrefab.GetComponent<MenuSlideInOut>().StartOut(null);
            }

            // The decide callback runs inside the coroutine, after the slide-out when that is on.
            this.StartCoroutine(this.StartOutAnimation(true, id));
        }

        // Token: 0x060056B2 RID: 22194 RVA: 0x0024C394 File Offset: 0x0024A594
        private void Cancel(int id)
        {
            // With no cancel callback, cancel does nothing at all, not even the sound.
            if (this._cancelCallback == null)
            {
                return;
            }

            if (this._choiceFactor)
            {
                return;
            }

            this._choiceFactorId = id;
            this._selectFactorId = id;
            AkSoundEngine.PostEvent("Play_Cansel", Singleton<CamController>.Instance.Camera.gameObject);
            // Turns the automatic button sound back on, which SetActive(true) turned off in
            // MAIN_MENU.
            Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
            if (this._cautionPrefab != null)
            {
                this._cautionPrefab.GetComponent<MenuSlideInOut>().StartOut(null);
            }

            // Same path as Decide, but the coroutine ends in the cancel callback.
            this.StartCoroutine(this.StartOutAnimation(false, id));
        }

        // Token: 0x060056B3 RID: 22195 RVA: 0x0009237D File Offset: 0x0000757D
        public int GetChoiceFactorId()
        {
            // Returns the ID from the last decide, cancel or X action, which is the entry's
            // input-order `baseIndex`.
            return this._choiceFactorId;
        }

        // Token: 0x060056B4 RID: 22196 RVA: 0x00092388 File Offset: 0x00007588
        private IEnumerator StartOutAnimation(bool decide, int id)
        {
            // Locks input for the whole slide-out. It is unlocked only after the callback returns.
            Singleton<MenuCursor>.Instance.LockUserInput();
            // Hides the page arrows. They reappear only when ActivatePageForwardIcon next runs.
            if (this._LeftVectorObject != null)
            {
                this._LeftVectorObject.SetActive(false);
            }

            if (this._RightVectorObject != null)
            {
                this._RightVectorObject.SetActive(false);
            }

            // Set before the first yield, so other input handlers see it right away.
            this._choiceFactor = true;
            // With animation off, the callback runs before the first yield. Unity runs a coroutine
            // at once up to its first yield, so the callback happens inside StartCoroutine.
            if (this._animationEnable)
            {
                foreach (GameObject gameObject in this._listFactorObject)
                {
                    // Starts every row's slide-out at once, then waits for all of them to finish.
                    gameObject.GetComponent<MenuSlideInOut>().StartOut(null);
                }

                bool finishAnimFlag = false;
                // The loop yields while it iterates. It walks a copy because a List changed during
                // a foreach throws, and a callback or rebuild can change `_listFactorObject`.
                List<GameObject> listBuffer = new List<GameObject>();
                listBuffer.AddRange(this._listFactorObject);
                while (!finishAnimFlag)
                {
                    finishAnimFlag = true;
                    foreach (GameObject gameObject2 in listBuffer)
                    {
                        // Rows already destroyed compare equal to null in Unity and count as
                        // finished.
                        if (!(gameObject2 == null) && !gameObject2.GetComponent<MenuSlideInOut>().IsFinishOut())
                        {
                            finishAnimFlag = false;
                        }

                        // Yields once per row checked, so one pass over n rows spans n frames.
                        yield return null;
                    }
                }
            }

            // The callback may rebuild or close this list. The flag and the input lock are
            // released only after it returns.
            if (decide)
            {
                this._decideCallback(id);
            }
            else
            {
                this._cancelCallback(id);
            }

            this._choiceFactor = false;
            Singleton<MenuCursor>.Instance.UnlockUserInput();
            yield return null;
        }

        // Token: 0x060056B5 RID: 22197 RVA: 0x0024C484 File Offset: 0x0024A684
        private void Focus(int id)
        {
            // Only MAIN_MENU records where the cursor rests, so SetActive and Initialize can
            // return to that sorted position later.
            if (this._controllMode == Mode.MAIN_MENU)
            {
                int position = 0;
                foreach (ListControllerParameterBase listControllerParameterBase in this._listFactorData)
                {
                    if (listControllerParameterBase.baseIndex == id)
                    {
                        this._lastSelectPosition = position;
                    }

                    position++;
                }
            }

            // The focus callback is optional and receives the row ID.
            if (this._focusCallback != null)
            {
                this._focusCallback(id);
            }
        }

        // Token: 0x060056B6 RID: 22198 RVA: 0x0009239E File Offset: 0x0000759E
        private void FunctionCallBackX(int id)
        {
            // X records the ID, like decide, but skips the slide-out and the input lock.
            if (this._functionCallBackX != null)
            {
                AkSoundEngine.PostEvent("Play_Decide", Singleton<CamController>.Instance.Camera.gameObject);
                this._choiceFactorId = id;
                this._selectFactorId = id;
                this._functionCallBackX(id);
            }
        }

        // Token: 0x060056B7 RID: 22199 RVA: 0x0024C4F0 File Offset: 0x0024A6F0
        private void FunctionCallBackY(int id)
        {
            // A Y callback takes priority over the built-in sort.
            if (this._functionCallBackY != null)
            {
                AkSoundEngine.PostEvent("Play_Decide", Singleton<CamController>.Instance.Camera.gameObject);
                this._functionCallBackY(id);
                return;
            }

            // With no Y callback, Y cycles to the next sort type unless SealSort was called.
            if (!this._sortDisable)
            {
                this.SortFactor();
            }
        }

        // Token: 0x060056B8 RID: 22200 RVA: 0x000923D8 File Offset: 0x000075D8
        private void FunctionCallBackZR(int id)
        {
            // ZR does nothing when no callback is given.
            if (this._functionCallBackZR != null)
            {
                AkSoundEngine.PostEvent("Play_Decide", Singleton<CamController>.Instance.Camera.gameObject);
                this._functionCallBackZR(id);
            }
        }

        // Token: 0x060056B9 RID: 22201 RVA: 0x0024C540 File Offset: 0x0024A740
        private void UpLimit(int id)
        {
            // Reached when the cursor moves up from the first row.
            if (this._choiceFactor)
            {
                return;
            }

            // From the first page, wraps to the last page and puts the cursor on its last row.
            // With one page, this moves the cursor from the top row to the bottom row of the same
            // page.
            if (this._nowPage == 0)
            {
                this._nowPage = this._maxPage;
                this._cursorPosition = 0;
                this.UpdateList(true);
                this.ActivateNowPageIcon(this._nowPage);
                // Must run after UpdateList. The rebuild moved the cursor to row 0, and this moves
                // it to the last built row.
                int index = this._listFactorObject.Count - 1;
                Singleton<MenuCursor>.Instance.Move(this._listFactorObject[index].GetComponent<MenuCursorTarget>());
                return;
            }

            // Otherwise it steps back one page and lands on that page's last row, so moving up
            // continues smoothly across the page break.
            this.PreviousPage();
            int index2 = this._listFactorObject.Count - 1;
            Singleton<MenuCursor>.Instance.Move(this._listFactorObject[index2].GetComponent<MenuCursorTarget>());
        }

        // Token: 0x060056BA RID: 22202 RVA: 0x000923FC File Offset: 0x000075FC
        private void DownLimit(int id)
        {
            // Reached when the cursor moves down from the last row.
            if (this._choiceFactor)
            {
                return;
            }

            // From the last page, wraps to the first page and puts the cursor on its top row. With
            // one page, this returns the cursor to the top.
            if (this._maxPage == this._nowPage)
            {
                this._nowPage = 0;
                this._cursorPosition = 0;
                this.UpdateList(true);
                this.ActivateNowPageIcon(this._nowPage);
                return;
            }

            // NextPage resets the cursor to the next page's first row.
            this.NextPage();
        }

        // Token: 0x060056BB RID: 22203 RVA: 0x00092296 File Offset: 0x00007496
        private void ActivateNowPageIcon(int nowPageCount)
        {
            bool hasIcons = this._pageCountIconArray.Length != 0;
        }

        // Token: 0x060056BC RID: 22204 RVA: 0x0024C5C0 File Offset: 0x0024A7C0
        private void ActivatePageForwardIcon(int nowCount, int maxCount)
        {
            // With arrows turned off, both arrows are hidden whatever the page. Each arrow object
            // is optional.
            if (this._pageFowardIconEnable)
            {
                // A single page shows no arrows.
                if (nowCount == 0 && maxCount == 0)
                {
                    if (this._LeftVectorObject != null)
                    {
                        this._LeftVectorObject.SetActive(false);
                    }

                    if (this._RightVectorObject != null)
                    {
                        this._RightVectorObject.SetActive(false);
                        return;
                    }
                }
                else
                {
                    // Shows each arrow only when there is a page in that direction. Example: on
                    // page 1 of pages 0 to 2, both arrows show, and on page 2 only the left one
                    // does.
                    if (this._LeftVectorObject != null)
                    {
                        if (nowCount == 0)
                        {
                            this._LeftVectorObject.SetActive(false);
                        }
                        else
                        {
                            this._LeftVectorObject.SetActive(true);
                        }
                    }

                    if (this._RightVectorObject != null)
                    {
                        if (nowCount == maxCount)
                        {
                            this._RightVectorObject.SetActive(false);
                            return;
                        }

                        this._RightVectorObject.SetActive(true);
                        return;
                    }
                }
            }
            else
            {
                if (this._LeftVectorObject != null)
                {
                    this._LeftVectorObject.SetActive(false);
                }

                if (this._RightVectorObject != null)
                {
                    this._RightVectorObject.SetActive(false);
                }
            }
        }

        // Token: 0x060056BD RID: 22205 RVA: 0x0024C69C File Offset: 0x0024A89C
        private void ActivatePageIcon(int pageCount)
        {
            // Returns early when the array is empty. Otherwise every page-count icon is hidden.
            if (this._pageCountIconArray.Length == 0)
            {
                return;
            }

            foreach (GameObject gameObject in this._pageCountIconArray)
            {
                gameObject.SetActive(false);
            }
        }

        // Token: 0x060056BE RID: 22206 RVA: 0x00092432 File Offset: 0x00007632
        private bool IsNecessaryFactorIcon(ListControllerParameterBase param)
        {
            // Rows of these two types get no icon in UpdateList.
            return param.GetFactorType() != FactorType.NAME_ONLY && param.GetFactorType() != FactorType.BLANK;
        }

        // Token: 0x060056BF RID: 22207 RVA: 0x0009244B File Offset: 0x0000764B
        public void SetCategorizeMode(bool isActive)
        {
            // Changes how UpdateList links rows to the limit objects. It takes effect at the next
            // rebuild.
            this._categorizeMode = isActive;
        }

        // Token: 0x060056C0 RID: 22208 RVA: 0x00092454 File Offset: 0x00007654
        public void AddSortType(SortType type, string name = "")
        {
            // Types and names are added in pairs, so the two lists stay the same length and share
            // each index.
            this._sortList.Add(type);
            this._sortName.Add(name);
        }

        // Token: 0x060056C1 RID: 22209 RVA: 0x0009246E File Offset: 0x0000766E
        public void ClearSortType()
        {
            // `_sortCount` is left as it is. Initialize resets it to 0 when it no longer indexes
            // the shorter list.
            this._sortList.Clear();
            this._sortName.Clear();
        }

        // Token: 0x060056C2 RID: 22210 RVA: 0x00092446 File Offset: 0x00007646
        public SortType GetNowSortType(int ajast = 0)
        {
            // An index past the end falls back to the first type. Example: with 3 types,
            // `_sortCount` 2 and `ajast` 1, index 3 is out of range and type 0 is returned, which
            // is the next type in the cycle.
            if (this._sortList.Count - 1 < this._sortCount + ajast)
            {
                return this._sortList[0];
            }

            return this._sortList[this._sortCount + ajast];
        }

        // Token: 0x060056C3 RID: 22211 RVA: 0x00092486 File Offset: 0x00007686
        public string GetNowSortName(int ajast = 0)
        {
            // Checked against `_sortList`, which is valid because AddSortType keeps the name list
            // the same length.
            if (this._sortList.Count - 1 < this._sortCount + ajast)
            {
                return this._sortName[0];
            }

            return this._sortName[this._sortCount + ajast];
        }

        // Token: 0x060056C4 RID: 22212 RVA: 0x0024C6D8 File Offset: 0x0024A8D8
        public void SortFactor()
        {
            // With no sort types, this only puts back the input order. The rows are not rebuilt,
            // so the screen changes at the next UpdateList.
            if (this._sortList.Count == 0)
            {
                this._listFactorData.Sort(
                    (ListControllerParameterBase a, ListControllerParameterBase b) => a.baseIndex - b.baseIndex);
                return;
            }

            // Advances through the list and wraps. Example: with 3 types, 0 → 1 → 2 → 0.
            this._sortCount++;
            if (this._sortCount >= this._sortList.Count)
            {
                this._sortCount = 0;
            }

            // Logs each new sort type as a warning.
            Debug.LogWarning("Sorting:" + this._sortList[this._sortCount]);
            // The page and cursor row are kept, so the cursor stays on the same row while
            // different entries move into it.
            this.SetSortType(this._sortList[this._sortCount]);
            this.SortFactorList();
            if (this._sortNameText != null)
            {
                this._sortNameText.text = this._sortName[this._sortCount];
            }

            // Rebuilds with the flag true, so a MAIN_MENU list also moves the cursor onto the
            // current row.
            this.UpdateList(true);
        }

        // Token: 0x060056C5 RID: 22213 RVA: 0x0024C7C0 File Offset: 0x0024A9C0
        private void SortFactorList()
        {
            // Number keys compare by subtraction, so smaller values come first and the REVERSE
            // types put larger values first. List.Sort is not stable, so entries with equal keys
            // may end up in any order.
            switch (this._sortType)
            {
                case SortType.NORMAL:
                    // Puts the entries back in their input order, since `baseIndex` is their
                    // position in the list given to Initialize.
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) => a.baseIndex - b.baseIndex);
                    return;
                case SortType.VALUE_A:
                    // Example: `sortValue_A` values 5, 2 and 9 sort to 2, 5, 9.
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            a.sortValue_A - b.sortValue_A);
                    return;
                case SortType.VALUE_B:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            a.sortValue_B - b.sortValue_B);
                    return;
                case SortType.VALUE_C:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            a.sortValue_C - b.sortValue_C);
                    return;
                case SortType.VALUE_D:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            a.sortValue_D - b.sortValue_D);
                    return;
                case SortType.VALUE_E:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            a.sortValue_E - b.sortValue_E);
                    return;
                case SortType.VALUE_A_REVERSE:
                    // The operands are swapped, so 5, 2 and 9 sort to 9, 5, 2.
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            b.sortValue_A - a.sortValue_A);
                    return;
                case SortType.VALUE_B_REVERSE:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            b.sortValue_B - a.sortValue_B);
                    return;
                case SortType.VALUE_C_REVERSE:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            b.sortValue_C - a.sortValue_C);
                    return;
                case SortType.VALUE_D_REVERSE:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            b.sortValue_D - a.sortValue_D);
                    return;
                case SortType.VALUE_E_REVERSE:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            b.sortValue_E - a.sortValue_E);
                    return;
                case SortType.TEXT_A:
                    // Text keys use string.CompareTo, which compares by the current culture's
                    // rules and not by raw character codes.
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            a.sortText_A.CompareTo(b.sortText_A));
                    return;
                case SortType.TEXT_B:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            a.sortText_B.CompareTo(b.sortText_B));
                    return;
                case SortType.TEXT_C:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            a.sortText_C.CompareTo(b.sortText_C));
                    return;
                case SortType.TEXT_D:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            a.sortText_D.CompareTo(b.sortText_D));
                    return;
                case SortType.TEXT_E:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            a.sortText_E.CompareTo(b.sortText_E));
                    return;
                case SortType.TEXT_A_REVERSE:
                    // The operands are swapped to give descending text order.
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            b.sortText_A.CompareTo(a.sortText_A));
                    return;
                case SortType.TEXT_B_REVERSE:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            b.sortText_B.CompareTo(a.sortText_B));
                    return;
                case SortType.TEXT_C_REVERSE:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            b.sortText_C.CompareTo(a.sortText_C));
                    return;
                case SortType.TEXT_D_REVERSE:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            b.sortText_D.CompareTo(a.sortText_D));
                    return;
                case SortType.TEXT_E_REVERSE:
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) =>
                            b.sortText_E.CompareTo(a.sortText_E));
                    return;
                default:
                    // Any other value falls back to the input order.
                    this._listFactorData.Sort(
                        (ListControllerParameterBase a, ListControllerParameterBase b) => a.baseIndex - b.baseIndex);
                    break;
            }
        }

        // Token: 0x060056C6 RID: 22214 RVA: 0x0024CCB4 File Offset: 0x0024AEB4
        public void SetFollowIcon(int id, bool followFlag)
        {
            // Updates only rows on the current page, matching them by ID without a rebuild. The
            // next rebuild takes the follow state from each entry's own `IsFollow`.
            using (List<GameObject>.Enumerator enumerator = this._listFactorObject.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ListFactor component = enumerator.Current.GetComponent<ListFactor>();
                    // Several rows with the same ID would all be updated. IDs from Initialize are
                    // unique within one list.
                    if (component.GetID() == id)
                    {
                        component.SetFollow(followFlag);
                    }
                }
            }
        }

        // Token: 0x04003F48 RID: 16200
        private Dictionary<FactorType, string> BgName;

        // Token: 0x04003F49 RID: 16201
        [SerializeField] [Header("複製元オブジェクト")]
        private GameObject _sourcePrefab;

        // Token: 0x04003F4A RID: 16202
        [SerializeField] [Header("上限界のオブジェクト")]
        private GameObject _upLimitObject;

        // Token: 0x04003F4B RID: 16203
        [SerializeField] [Header("下限界のオブジェクト")]
        private GameObject _downLimitObject;

        // Token: 0x04003F4C RID: 16204
        [SerializeField] [Header("複製時の隙間")]
        private float _ajastFactorY;

        // Token: 0x04003F4D RID: 16205
        [SerializeField] [Header("ページ数用アイコン")]
        private GameObject[] _pageCountIconArray;

        // Token: 0x04003F4E RID: 16206
        [SerializeField] [Header("ページ数-現在")]
        private TextMeshProUGUI _pageNumber;

        // Token: 0x04003F4F RID: 16207
        [SerializeField] [Header("ページ数-最大")]
        private TextMeshProUGUI _pageMax;

        // Token: 0x04003F50 RID: 16208
        [SerializeField] [Header("ページ数-スラッシュ")]
        private TextMeshProUGUI _pageSlash;

        // Token: 0x04003F51 RID: 16209
        [SerializeField] [Header("空っぽ警告表示")]
        private GameObject _cautionPrefab;

        // Token: 0x04003F52 RID: 16210
        [SerializeField] [Header("ソートタイプ表示")]
        private TextMeshProUGUI _sortNameText;

        // Token: 0x04003F53 RID: 16211
        [SerializeField] [Header("左矢印のオブジェクト")]
        private GameObject _LeftVectorObject;

        // Token: 0x04003F54 RID: 16212
        [SerializeField] [Header("右矢印のオブジェクト")]
        private GameObject _RightVectorObject;

        // Token: 0x04003F55 RID: 16213
        private List<ListControllerParameterBase> _listFactorData;

        // Token: 0x04003F56 RID: 16214
        private List<GameObject> _listFactorObject;

        // Token: 0x04003F57 RID: 16215
        private int _nowPage;

        // Token: 0x04003F58 RID: 16216
        private int _maxPage;

        // Token: 0x04003F59 RID: 16217
        private int _listFactorMaxCount;

        // Token: 0x04003F5A RID: 16218
        private int _cursolFirstPosition;

        // Token: 0x04003F5B RID: 16219
        private int _cursorPosition;

        // Token: 0x04003F5C RID: 16220
        private int _sortCount;

        // Token: 0x04003F5D RID: 16221
        private bool _pageFowardIconEnable;

        // Token: 0x04003F5E RID: 16222
        private CancelCallback _cancelCallback;

        // Token: 0x04003F5F RID: 16223
        private DecideCallback _decideCallback;

        // Token: 0x04003F60 RID: 16224
        private FocusCallback _focusCallback;

        // Token: 0x04003F61 RID: 16225
        private FunctionCallback _functionCallBackX;

        // Token: 0x04003F62 RID: 16226
        private FunctionCallback _functionCallBackY;

        // Token: 0x04003F63 RID: 16227
        private FunctionCallback _functionCallBackZR;

        // Token: 0x04003F64 RID: 16228
        private CallBack _leftCallback;

        // Token: 0x04003F65 RID: 16229
        private CallBack _rightCallback;

        // Token: 0x04003F66 RID: 16230
        private bool _choiceFactor;

        // Token: 0x04003F67 RID: 16231
        private int _choiceFactorId;

        // Token: 0x04003F68 RID: 16232
        private int _selectFactorId;

        // Token: 0x04003F69 RID: 16233
        private bool _categorizeMode;

        // Token: 0x04003F6A RID: 16234
        private bool _lastSelectNoReturnMode;

        // Token: 0x04003F6B RID: 16235
        private int _lastSelectPosition;

        // Token: 0x04003F6C RID: 16236
        private Mode _controllMode;

        // Token: 0x04003F6D RID: 16237
        private SortType _sortType;

        // Token: 0x04003F6E RID: 16238
        private List<SortType> _sortList;

        // Token: 0x04003F6F RID: 16239
        private List<string> _sortName;

        // Token: 0x04003F70 RID: 16240
        private bool _sortDisable;

        // Token: 0x04003F71 RID: 16241
        private bool _animationEnable;

        // Token: 0x04003F72 RID: 16242
        private string _title;

        // Token: 0x02000FC6 RID: 4038
        public enum Mode
        {
            // Token: 0x04003F74 RID: 16244
            ACTION_MENU,
            // Token: 0x04003F75 RID: 16245
            MAIN_MENU,
            // Token: 0x04003F76 RID: 16246
            OTHER
        }

        // Token: 0x02000FC7 RID: 4039
        public enum SortType
        {
            // Token: 0x04003F78 RID: 16248
            NORMAL,
            // Token: 0x04003F79 RID: 16249
            VALUE_A,
            // Token: 0x04003F7A RID: 16250
            VALUE_B,
            // Token: 0x04003F7B RID: 16251
            VALUE_C,
            // Token: 0x04003F7C RID: 16252
            VALUE_D,
            // Token: 0x04003F7D RID: 16253
            VALUE_E,
            // Token: 0x04003F7E RID: 16254
            VALUE_A_REVERSE,
            // Token: 0x04003F7F RID: 16255
            VALUE_B_REVERSE,
            // Token: 0x04003F80 RID: 16256
            VALUE_C_REVERSE,
            // Token: 0x04003F81 RID: 16257
            VALUE_D_REVERSE,
            // Token: 0x04003F82 RID: 16258
            VALUE_E_REVERSE,
            // Token: 0x04003F83 RID: 16259
            TEXT_A,
            // Token: 0x04003F84 RID: 16260
            TEXT_B,
            // Token: 0x04003F85 RID: 16261
            TEXT_C,
            // Token: 0x04003F86 RID: 16262
            TEXT_D,
            // Token: 0x04003F87 RID: 16263
            TEXT_E,
            // Token: 0x04003F88 RID: 16264
            TEXT_A_REVERSE,
            // Token: 0x04003F89 RID: 16265
            TEXT_B_REVERSE,
            // Token: 0x04003F8A RID: 16266
            TEXT_C_REVERSE,
            // Token: 0x04003F8B RID: 16267
            TEXT_D_REVERSE,
            // Token: 0x04003F8C RID: 16268
            TEXT_E_REVERSE
        }

        // Token: 0x02000FC8 RID: 4040
        public enum FactorType
        {
            // Token: 0x04003F8E RID: 16270
            NONE,
            // Token: 0x04003F8F RID: 16271
            ATTACK,
            // Token: 0x04003F90 RID: 16272
            ITEM,
            // Token: 0x04003F91 RID: 16273
            SKILL,
            // Token: 0x04003F92 RID: 16274
            ENEMY,
            // Token: 0x04003F93 RID: 16275
            GUARD,
            // Token: 0x04003F94 RID: 16276
            RIDE,
            // Token: 0x04003F95 RID: 16277
            GET_OFF,
            // Token: 0x04003F96 RID: 16278
            RIDE_MENU,
            // Token: 0x04003F97 RID: 16279
            HUMAN,
            // Token: 0x04003F98 RID: 16280
            HUMAN_WEAPON,
            // Token: 0x04003F99 RID: 16281
            VEHICLE_WEAPON,
            // Token: 0x04003F9A RID: 16282
            VEHICLE_CHIP,
            // Token: 0x04003F9B RID: 16283
            VEHICLE_PARTS,
            // Token: 0x04003F9C RID: 16284
            COMMAND,
            // Token: 0x04003F9D RID: 16285
            NAME_ONLY,
            // Token: 0x04003F9E RID: 16286
            MENU_ARMOR,
            // Token: 0x04003F9F RID: 16287
            MENU_CANNON,
            // Token: 0x04003FA0 RID: 16288
            MENU_CHARACTERSTIC,
            // Token: 0x04003FA1 RID: 16289
            MENU_CONSUMPTION,
            // Token: 0x04003FA2 RID: 16290
            MENU_CHASSIS,
            // Token: 0x04003FA3 RID: 16291
            MENU_DOG,
            // Token: 0x04003FA4 RID: 16292
            MENU_ENGINE,
            // Token: 0x04003FA5 RID: 16293
            MENU_MACHINEGUN,
            // Token: 0x04003FA6 RID: 16294
            MENU_MATERIAL,
            // Token: 0x04003FA7 RID: 16295
            MENU_SE,
            // Token: 0x04003FA8 RID: 16296
            MENU_VALUABLES,
            // Token: 0x04003FA9 RID: 16297
            MENU_WEAPON,
            // Token: 0x04003FAA RID: 16298
            EQUIP_ACCESSORY,
            // Token: 0x04003FAB RID: 16299
            EQUIP_ARM,
            // Token: 0x04003FAC RID: 16300
            EQUIP_BODY,
            // Token: 0x04003FAD RID: 16301
            EQUIP_FOOT,
            // Token: 0x04003FAE RID: 16302
            EQUIP_HEAD,
            // Token: 0x04003FAF RID: 16303
            EQUIP_WEAPON,
            // Token: 0x04003FB0 RID: 16304
            EQUIP_EMARK,
            /// <summary>
            /// Because this alias shares EQUIP_EMARK's value, the next member still continues from
            /// EQUIP_EMARK + 1, so adding the alias leaves every later value unchanged.
            /// </summary>
            EQUIP = EQUIP_EMARK, // the shop lists' name for the equipped-mark row
            // Token: 0x04003FB1 RID: 16305
            MENU_CHARACTERSTIC_THREE,
            // Token: 0x04003FB2 RID: 16306
            BLANK
        }

        // Token: 0x02000FDB RID: 4059
        public delegate void CallBack();

        // Token: 0x02000FDC RID: 4060
        public delegate void DecideCallback(int id);

        // Token: 0x02000FDD RID: 4061
        public delegate void CancelCallback(int id);

        // Token: 0x02000FDE RID: 4062
        public delegate void FocusCallback(int id);

        // Token: 0x02000FDF RID: 4063
        public delegate void FunctionCallback(int id);
    }
}
