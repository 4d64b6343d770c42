/*
 * Builds and drives a tabbed monster encyclopedia screen with five lists (bio, machine, cyber,
 * SONS, wanted), each filled from the enemy master data and shown through its own ListController
 * inside a ListControllerGroup. Initialize sets up lighting, cursor, titles and button guides,
 * then MakeMonsterList filters, unlocks or seals and de-duplicates entries for every tab before
 * the group opens on the first tab. Focus callbacks restart a short delayed coroutine that fills
 * the shared detail panel, and decide callbacks hand the chosen enemy id to the caller-supplied
 * callback. SetSkillID and SetDropItemTarget must be called before Initialize, because both change
 * how Initialize, the filters and the decide callbacks behave. CancelMonster and CallBackMonsterID
 * undo the light and hide requests that Initialize made.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.UI.Hud;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#nullable disable
namespace Pritavex.UI.MainMenu
{
  /// <summary>
  /// Each tab keeps a list of row objects whose positions match the row ids the ListController
  /// passes to the decide and focus callbacks, so lookups like _listBio[id] index straight into
  /// them.
  /// </summary>
  public class LibraryMonster : MonoBehaviour
  {
    /// <summary>
    /// Set once ShowRequest has been sent to the UI 3D-model light controller, so HideRequest is
    /// sent only once, and only when a show is pending.
    /// </summary>
    private bool _uiLightEnable;

    /// <summary>
    /// Tracks a pending MemberParameter.RequestHide; the matching ReleaseHide passes the same
    /// literal string and clears this flag.
    /// </summary>
    private bool _uiMemberParameterHide;
    private MenuCursorTarget _previousCursorTarget;
    [SerializeField]
    [Header("詳細")]
    private LibraryEnemyData _libraryEnemyData;
    [SerializeField]
    [Header("リストコントローラグループ")]
    private ListControllerGroup _listGroup;
    [SerializeField]
    [Header("リストコントローラ-Bio")]
    private ListController _listControllerBio;
    /// <summary>
    /// Rows for the bio tab, rebuilt by MakeMonsterList; the other four tab lists below follow the
    /// same pattern.
    /// </summary>
    private List<LibraryMonster.ListControllerParameterMonster> _listBio = new List<LibraryMonster.ListControllerParameterMonster>();
    [SerializeField]
    [Header("リストコントローラ-Machine")]
    private ListController _listControllerMachine;
    private List<LibraryMonster.ListControllerParameterMonster> _listMachine = new List<LibraryMonster.ListControllerParameterMonster>();
    [SerializeField]
    [Header("リストコントローラ-Cyber")]
    private ListController _listControllerCyber;
    private List<LibraryMonster.ListControllerParameterMonster> _listCyber = new List<LibraryMonster.ListControllerParameterMonster>();
    [SerializeField]
    [Header("リストコントローラ-Sons")]
    private ListController _listControllerSons;
    private List<LibraryMonster.ListControllerParameterMonster> _listSons = new List<LibraryMonster.ListControllerParameterMonster>();
    [SerializeField]
    [Header("リストコントローラ-Wanted")]
    private ListController _listControllerWanted;
    private List<LibraryMonster.ListControllerParameterMonster> _listWanted = new List<LibraryMonster.ListControllerParameterMonster>();
    [SerializeField]
    [Header("タブ-BIO")]
    private GameObject _tabObjectBio;
    [SerializeField]
    [Header("タブ-Machine")]
    private GameObject _tabObjectMachine;
    [SerializeField]
    [Header("タブ-Cyber")]
    private GameObject _tabObjectCyber;
    [SerializeField]
    [Header("タブ-Sons")]
    private GameObject _tabObjectSons;
    [SerializeField]
    [Header("タブ-Wanted")]
    private GameObject _tabObjectWanted;
    /// <summary>
    /// Receives the enemy id of an unlocked entry when it is decided; it is optional and may be
    /// null.
    /// </summary>
    private LibraryMonster.DecideCallback _callBack;
    /// <summary>
    /// Used on cancel only when no DataMenu was given, and is called with an empty string.
    /// </summary>
    private LibraryMonster.DecideCallback _callBackCancel;
    private DataMenu _dataMenu;
    [SerializeField]
    private StaticBluredScreen _bluredScreen;
    /// <summary>
    /// Holds the running delayed detail-update coroutine so a new focus can stop the previous one
    /// before it writes to the panel.
    /// </summary>
    private Coroutine _updateCoroutine;
    [SerializeField]
    private MenuTitle _menuTitle;
    /// <summary>
    /// Compared against "DECOY" and "SCENT_OF_PREY" to switch the title, button guide and release
    /// behaviour; the empty default means plain library browsing.
    /// </summary>
    private string _skillID = "";
    /// <summary>
    /// Tab titles taken from message keys, assigned to each ListController by SetListTitle and
    /// later shown in the menu title when tabs change.
    /// </summary>
    private Dictionary<LibraryMonster.TabType, string> _createMessageDictionary = new Dictionary<LibraryMonster.TabType, string>()
    {
      {
        LibraryMonster.TabType.BIO,
        TextUtils.GetMessage("ui_140_30_0060")
      },
      {
        LibraryMonster.TabType.MACHINE,
        TextUtils.GetMessage("ui_140_30_0061")
      },
      {
        LibraryMonster.TabType.CYBER,
        TextUtils.GetMessage("ui_140_30_0062")
      },
      {
        LibraryMonster.TabType.SONS,
        TextUtils.GetMessage("ui_140_30_0063")
      },
      {
        LibraryMonster.TabType.WANTED,
        TextUtils.GetMessage("ui_140_30_0064")
      }
    };
    private Dictionary<LibraryMonster.ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<LibraryMonster.ButtonGuideMessage, string>()
    {
      {
        LibraryMonster.ButtonGuideMessage.DECISION,
        TextUtils.GetMessage("ui_000_00_0086")
      },
      {
        LibraryMonster.ButtonGuideMessage.RETURN,
        TextUtils.GetMessage("ui_000_00_0087")
      },
      {
        LibraryMonster.ButtonGuideMessage.SORT,
        TextUtils.GetMessage("ui_000_00_0085")
      }
    };
    [SerializeField]
    private ButtonGuide _buttonGuide;
    /// <summary>
    /// Last layout applied by SetButtonGuide; it lets repeat calls with the same type return early.
    /// </summary>
    private LibraryMonster.ButtonGuideType _currentButtonGuideType;
    /// <summary>
    /// Item id used to filter the lists down to enemies that can drop it; an empty string turns the
    /// filter off and enables the normal cursor history and decide behaviour.
    /// </summary>
    private string _dropItemTarget = "";

    /// <summary>
    /// Fills the six guide slots for a layout; any slot not used by the layout is turned off with
    /// empty text and icon. Because of the early return, a caller that needs a redraw must first
    /// reset _currentButtonGuideType, as Initialize does with NONE.
    /// </summary>
    private void SetButtonGuide(LibraryMonster.ButtonGuideType type)
    {
      if (this._currentButtonGuideType == type)
        return;
      this._currentButtonGuideType = type;
      switch (type)
      {
        case LibraryMonster.ButtonGuideType.MONSTER_DATA:
          // Slot 0 is the sort guide here, which is why UpdateSortName and UpdateSortButtonGuide
          // rewrite slot 0's text when the sort order changes.
          this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[LibraryMonster.ButtonGuideMessage.SORT], UiUtils.IconType.TYPE_X, false);
          this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[LibraryMonster.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
          this._buttonGuide.InitializeElement(2, false, "", "", false);
          this._buttonGuide.InitializeElement(3, false, "", "", false);
          this._buttonGuide.InitializeElement(4, false, "", "", false);
          this._buttonGuide.InitializeElement(5, false, "", "", false);
          break;
        // Same as MONSTER_DATA plus a decide button in slot 2, because in the decoy skill flow
        // choosing an entry triggers an action.
        case LibraryMonster.ButtonGuideType.DECOY:
          this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[LibraryMonster.ButtonGuideMessage.SORT], UiUtils.IconType.TYPE_X, false);
          this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[LibraryMonster.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
          this._buttonGuide.InitializeElement(2, true, this._buttonGuideDictionary[LibraryMonster.ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false);
          this._buttonGuide.InitializeElement(3, false, "", "", false);
          this._buttonGuide.InitializeElement(4, false, "", "", false);
          this._buttonGuide.InitializeElement(5, false, "", "", false);
          break;
        case LibraryMonster.ButtonGuideType.CANCEL_ONLY:
          this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[LibraryMonster.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
          this._buttonGuide.InitializeElement(1, false, "", "", false);
          this._buttonGuide.InitializeElement(2, false, "", "", false);
          this._buttonGuide.InitializeElement(3, false, "", "", false);
          this._buttonGuide.InitializeElement(4, false, "", "", false);
          this._buttonGuide.InitializeElement(5, false, "", "", false);
          break;
        case LibraryMonster.ButtonGuideType.CANCEL_DECISION:
          this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[LibraryMonster.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
          this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[LibraryMonster.ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A);
          this._buttonGuide.InitializeElement(2, false, "", "", false);
          this._buttonGuide.InitializeElement(3, false, "", "", false);
          this._buttonGuide.InitializeElement(4, false, "", "", false);
          this._buttonGuide.InitializeElement(5, false, "", "", false);
          break;
        case LibraryMonster.ButtonGuideType.NONE:
          this._buttonGuide.InitializeElement(0, false, "", "", false);
          this._buttonGuide.InitializeElement(1, false, "", "", false);
          this._buttonGuide.InitializeElement(2, false, "", "", false);
          this._buttonGuide.InitializeElement(3, false, "", "", false);
          this._buttonGuide.InitializeElement(4, false, "", "", false);
          this._buttonGuide.InitializeElement(5, false, "", "", false);
          break;
      }
    }

    /// <summary>
    /// Rewrites only the text of guide slot 0 with the current tab's sort label, so it assumes a
    /// layout that keeps the sort guide in slot 0.
    /// </summary>
    public void UpdateSortButtonGuide()
    {
      this._buttonGuide.SetTextGuide(0, this._listGroup.GetCurrentListController().GetNowSortName(1));
    }

    public void SetSkillID(string skillID) => this._skillID = skillID;

    /// <summary>
    /// Sets up the whole screen; listEnemySpawnerId limits the lists to the given enemy ids and
    /// unlocks them all, while null lists every enemy from the master data with unlocks based on
    /// defeat counts. menuTitle and buttonGuide replace the serialized references only when they
    /// are non-null live objects.
    /// </summary>
    public void Initialize(
      DataMenu dataMenu,
      MenuCursorTarget currentCursor,
      LibraryMonster.DecideCallback callBack = null,
      LibraryMonster.DecideCallback callBackCancel = null,
      List<string> listEnemySpawnerId = null,
      MenuTitle menuTitle = null,
      ButtonGuide buttonGuide = null)
    {
      this._previousCursorTarget = currentCursor;
      this._dataMenu = dataMenu;
      this._callBack = callBack;
      this._callBackCancel = callBackCancel;
      if ((bool) menuTitle)
        this._menuTitle = menuTitle;
      if ((bool) buttonGuide)
        this._buttonGuide = buttonGuide;
      // Outside drop-item mode the cursor enters this screen and the move is pushed onto the
      // history, which CancelMonster later pops when returning to DataMenu.
      if (this._dropItemTarget == "")
      {
        Singleton<MenuCursor>.Instance.MoveInto(this.gameObject.GetComponent<MenuCursorTarget>());
        Singleton<MenuCursor>.Instance.MoveHistoryPush();
      }
      // Spawner-list mode comes from a skill flow, so it lights the 3D model, hides member
      // parameters and captures a blurred backdrop; the flags stop a second Initialize from
      // stacking requests.
      if (listEnemySpawnerId != null)
      {
        if (!this._uiLightEnable)
        {
          Singleton<LightControllerForUI3DModels>.Instance.ShowRequest();
          this._uiLightEnable = true;
        }
        if (!this._uiMemberParameterHide)
        {
          MemberParameter.RequestHide("H:\\JenkinsWorkspace\\mmdogs_project_windows\\DOGS\\Assets\\PrineRa\\_mmxr_source\\Scripts\\MainMenu\\LibraryMonster.cs");
          this._uiMemberParameterHide = true;
        }
        this._bluredScreen.Capture();
        this._libraryEnemyData.SetModelLoadThrough();
      }
      // Drop-item mode needs the model light too but keeps member parameters visible and takes no
      // blur capture.
      if (this._dropItemTarget != "")
      {
        if (!this._uiLightEnable)
        {
          Singleton<LightControllerForUI3DModels>.Instance.ShowRequest();
          this._uiLightEnable = true;
        }
        this._libraryEnemyData.SetModelLoadThrough();
      }
      IReadOnlyList<MmEnemy.Param> list = Singleton<MasterManager>.Instance.Enemies.List;
      EnemyEntity entity = null;
      // A null entity clears the detail panel until the first focus callback supplies a real
      // enemy.
      this._libraryEnemyData.SetUpParameter(entity);
      this._libraryEnemyData.gameObject.SetActive(true);
      this.SetListTitle();
      // Every tab is rebuilt with the same spawner filter; the order here matches the order of
      // AddListGroup below.
      this.MakeMonsterList(this._listControllerBio, this._listBio, LibraryMonster.TabType.BIO, listEnemySpawnerId);
      this.MakeMonsterList(this._listControllerMachine, this._listMachine, LibraryMonster.TabType.MACHINE, listEnemySpawnerId);
      this.MakeMonsterList(this._listControllerCyber, this._listCyber, LibraryMonster.TabType.CYBER, listEnemySpawnerId);
      this.MakeMonsterList(this._listControllerSons, this._listSons, LibraryMonster.TabType.SONS, listEnemySpawnerId);
      this.MakeMonsterList(this._listControllerWanted, this._listWanted, LibraryMonster.TabType.WANTED, listEnemySpawnerId);
      // The title stack gets a root title only when it is empty, then the first tab's title and
      // sort label; Left, Right and UpdateSortName later change these by counting back from the
      // end.
      if (this._menuTitle != null)
      {
        if (this._menuTitle.GetCount() == 0)
          this._menuTitle.Add(TextUtils.GetMessage("ui_230_00_0000"));
        this._menuTitle.Add(this._listControllerBio.GetTitle());
        this._menuTitle.Add(this._listControllerBio.GetNowSortName(0));
      }
      if (this._buttonGuide != null)
      {
        // Resetting to NONE forces SetButtonGuide to redraw even if the previous session left
        // MONSTER_DATA applied.
        this._currentButtonGuideType = LibraryMonster.ButtonGuideType.NONE;
        this.SetButtonGuide(LibraryMonster.ButtonGuideType.MONSTER_DATA);
      }
      // In the decoy flow the root title is replaced by the skill's public name and the guide
      // gains a decide button; the prey-scent flow only changes the title.
      if (this._skillID == "DECOY")
      {
        this._menuTitle.Change(Singleton<MasterManager>.Instance.Skills.Find(this._skillID).PublicName, 0);
        this.SetButtonGuide(LibraryMonster.ButtonGuideType.DECOY);
      }
      else if (this._skillID == "SCENT_OF_PREY")
        this._menuTitle.Change(Singleton<MasterManager>.Instance.Skills.Find(this._skillID).PublicName, 0);
      // Tabs are registered in TabType order, so Open(0) shows the bio list first.
      this._listGroup.Initialize();
      this._listGroup.AddListGroup(this._listControllerBio, this._tabObjectBio);
      this._listGroup.AddListGroup(this._listControllerMachine, this._tabObjectMachine);
      this._listGroup.AddListGroup(this._listControllerCyber, this._tabObjectCyber);
      this._listGroup.AddListGroup(this._listControllerSons, this._tabObjectSons);
      this._listGroup.AddListGroup(this._listControllerWanted, this._tabObjectWanted);
      this._listGroup.Open(0);
    }

    /// <summary>
    /// Must be set before Initialize to take effect; pass an empty string to leave drop-item mode.
    /// </summary>
    public void SetDropItemTarget(string itemID) => this._dropItemTarget = itemID;

    /// <summary>
    /// Returns true when the filter is off (empty target) or when any lot in the enemy's item
    /// supplier carries the target id once its rarity tag is stripped. The supplier slot is chosen
    /// by difficulty: index 1 for INVALID, index 2 for every other value.
    /// </summary>
    private bool IsDropItem(MmEnemy.Param param, string targetItemID)
    {
      bool flag = false;
      if (targetItemID == "")
        return true;
      string ItemSupplierId;
      switch (Singleton<GameManager>.Instance.Difficulty)
      {
        case GameManager.SaveData.Difficulty.INVALID:
          ItemSupplierId = param.ItemSupplierId[1];
          break;
        default:
          ItemSupplierId = param.ItemSupplierId[2];
          break;
      }
      List<string> source = new List<string>();
      source.Clear();
      // Lots with a null or empty item id are skipped, so they can never match a target.
      foreach (MmItemSupplier.ItemLot itemLot in Singleton<MasterManager>.Instance.ItemSuppliers.Find(ItemSupplierId).ItemLots)
      {
        if (!string.IsNullOrEmpty(itemLot.ItemId))
        {
          string str = UiUtils.DeleteItemIdRarityTag(itemLot.ItemId);
          source.Add(str);
        }
      }
      // The loop does not stop at the first match; a match anywhere still gives true.
      foreach (string itemId in source)
      {
        if (itemId == targetItemID)
          flag = true;
      }
      return flag;
    }

    /// <summary>
    /// Rebuilds one tab: picks its source enemies, keeps those matching the tab's rule, marks each
    /// one unlocked or sealed, removes repeats by OnenessId and hands the result, with six sort
    /// modes and this tab's callbacks, to the ListController.
    /// </summary>
    private void MakeMonsterList(
      ListController listControllerMonster,
      List<LibraryMonster.ListControllerParameterMonster> listMonster,
      LibraryMonster.TabType type,
      List<string> listEnemySpawnerId)
    {
      listControllerMonster.gameObject.SetActive(true);
      List<MmEnemy.Param> collection = new List<MmEnemy.Param>();
      // With no spawner list the source is the full master list; otherwise only ids found in the
      // enemy dictionary are taken and unknown ids are dropped.
      if (listEnemySpawnerId == null)
      {
        IReadOnlyList<MmEnemy.Param> list = Singleton<MasterManager>.Instance.Enemies.List;
        collection.AddRange(list);
      }
      else
      {
        foreach (string index in listEnemySpawnerId)
        {
          if (Singleton<MasterManager>.Instance.Enemies.Dict.ContainsKey(index))
          {
            MmEnemy.Param param = Singleton<MasterManager>.Instance.Enemies.Dict[index];
            collection.Add(param);
          }
        }
      }
      List<LibraryMonster.ListControllerParameterMonster> controllerParameterMonsterList = new List<LibraryMonster.ListControllerParameterMonster>();
      listMonster.Clear();
      // Species strings matched against param.Species for the plain tabs; the SONS and WANTED
      // entries are never used for matching, because those tabs are handled by the earlier
      // branches.
      Dictionary<LibraryMonster.TabType, string> dictionary = new Dictionary<LibraryMonster.TabType, string>();
      dictionary.Add(LibraryMonster.TabType.BIO, "バイオ");
      dictionary.Add(LibraryMonster.TabType.MACHINE, "機械");
      dictionary.Add(LibraryMonster.TabType.CYBER, "サイバ");
      dictionary.Add(LibraryMonster.TabType.SONS, "SONS");
      dictionary.Add(LibraryMonster.TabType.WANTED, "WANTED");
      string str1 = dictionary[type];
      foreach (MmEnemy.Param param in collection)
      {
        // Tab rules: WANTED takes any enemy listed in Wanteds; SONS takes SoNz enemies that are
        // not wanted; the other tabs take non-SoNz, non-wanted enemies of their species. With the
        // full list, SONS and the species tabs also require EnemyId to equal OnenessId, which
        // keeps only the base entry of each group.
        bool flag = false;
        if (type == LibraryMonster.TabType.WANTED && Singleton<MasterManager>.Instance.Wanteds.Dict.ContainsKey(param.EnemyId))
          flag = true;
        else if (type == LibraryMonster.TabType.SONS && param.SoNz && !Singleton<MasterManager>.Instance.Wanteds.Dict.ContainsKey(param.EnemyId))
        {
          if (listEnemySpawnerId != null)
            flag = true;
          else if (param.EnemyId == param.OnenessId)
            flag = true;
        }
        else if (param.Species == str1 && !Singleton<MasterManager>.Instance.Wanteds.Dict.ContainsKey(param.EnemyId) && !param.SoNz)
        {
          if (listEnemySpawnerId != null)
            flag = true;
          else if (param.EnemyId == param.OnenessId)
            flag = true;
        }
        // Passing entries must also not be destruction objects and must drop the current target
        // item; their sort values are experience then gold, matching the VALUE_A and VALUE_B sorts
        // added below.
        if (flag && !this.IsDestructionObject(param.EnemyId) && this.IsDropItem(param, this._dropItemTarget))
        {
          string name = param.Name;
          LibraryMonster.ListControllerParameterMonster controllerParameterMonster = new LibraryMonster.ListControllerParameterMonster();
          controllerParameterMonster.Initialize(ListController.FactorType.NAME_ONLY, name);
          controllerParameterMonster.openFlag = true;
          controllerParameterMonster.masterData = param;
          controllerParameterMonster.SetSortValue(param.Exp, param.Gold);
          // The sort text is the real name, set before a locked entry's display name is masked
          // below.
          controllerParameterMonster.SetSortText(name, "", "", "", "");
          controllerParameterMonsterList.Add(controllerParameterMonster);
        }
      }
      List<string> stringList = new List<string>();
      foreach (LibraryMonster.ListControllerParameterMonster controllerParameterMonster1 in controllerParameterMonsterList)
      {
        string text = controllerParameterMonster1.GetName();
        // An entry is unlocked if it came from a spawner list or if the game records at least one
        // defeat of either its own id or its OnenessId; otherwise its name is masked and it is
        // sealed.
        if (listEnemySpawnerId != null)
        {
          controllerParameterMonster1.openFlag = true;
          controllerParameterMonster1.SetSeal(false);
        }
        else if (Singleton<GameManager>.Instance.GetDestroyCount(controllerParameterMonster1.masterData.EnemyId) > 0)
        {
          controllerParameterMonster1.openFlag = true;
          controllerParameterMonster1.SetSeal(false);
        }
        else if (Singleton<GameManager>.Instance.GetDestroyCount(controllerParameterMonster1.masterData.OnenessId) > 0)
        {
          controllerParameterMonster1.openFlag = true;
          controllerParameterMonster1.SetSeal(false);
        }
        else
        {
          text = "？？？";
          controllerParameterMonster1.openFlag = false;
          controllerParameterMonster1.SetSeal(true);
        }
        controllerParameterMonster1.SetName(text);
        // Only the first entry for each OnenessId is kept, and omitted monsters are left out. For
        // example, if two variants share one OnenessId, only the one earlier in the master order
        // appears.
        if (!UiUtils.IsOmitMonster(controllerParameterMonster1.masterData.EnemyId) && stringList.IndexOf(controllerParameterMonster1.masterData.OnenessId) == -1)
        {
          listMonster.Add(controllerParameterMonster1);
          stringList.Add(controllerParameterMonster1.masterData.OnenessId);
        }
      }
      // An empty tab still gets one sealed placeholder row with no master data, so the focus
      // callbacks can check masterData for null and the list is never empty.
      if (listMonster.Count == 0)
      {
        LibraryMonster.ListControllerParameterMonster controllerParameterMonster = new LibraryMonster.ListControllerParameterMonster();
        controllerParameterMonster.Initialize(ListController.FactorType.NAME_ONLY, "このタイプがいません");
        controllerParameterMonster.openFlag = false;
        controllerParameterMonster.SetSeal(true);
        listMonster.Add(controllerParameterMonster);
      }
      // Sort choices are rebuilt every time: syllabary, experience and gold, each ascending then
      // descending.
      listControllerMonster.ClearSortType();
      listControllerMonster.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
      listControllerMonster.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
      listControllerMonster.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.EXP, UiUtils.OrderType.ASCENDING));
      listControllerMonster.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.EXP, UiUtils.OrderType.DESCENDING));
      listControllerMonster.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.GOLD, UiUtils.OrderType.ASCENDING));
      listControllerMonster.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GOLD, UiUtils.OrderType.DESCENDING));
      List<ListControllerParameterBase> items = new List<ListControllerParameterBase>();
      items.AddRange(listMonster);
      listControllerMonster.SetMode(ListController.Mode.MAIN_MENU, false);
      // Each tab gets its own decide and focus handlers because each reads its own row list;
      // cancel is shared.
      switch (type)
      {
        case LibraryMonster.TabType.BIO:
          listControllerMonster.Initialize(items, 0, 8, new ListController.DecideCallback(this.DecideMonsterBio), new ListController.CancelCallback(this.CancelMonster), new ListController.FocusCallback(this.FocusMonsterBio));
          break;
        case LibraryMonster.TabType.MACHINE:
          listControllerMonster.Initialize(items, 0, 8, new ListController.DecideCallback(this.DecideMonsterMachine), new ListController.CancelCallback(this.CancelMonster), new ListController.FocusCallback(this.FocusMonsterMachine));
          break;
        case LibraryMonster.TabType.CYBER:
          listControllerMonster.Initialize(items, 0, 8, new ListController.DecideCallback(this.DecideMonsterCyber), new ListController.CancelCallback(this.CancelMonster), new ListController.FocusCallback(this.FocusMonsterCyber));
          break;
        case LibraryMonster.TabType.SONS:
          listControllerMonster.Initialize(items, 0, 8, new ListController.DecideCallback(this.DecideMonsterSons), new ListController.CancelCallback(this.CancelMonster), new ListController.FocusCallback(this.FocusMonsterSons));
          break;
        case LibraryMonster.TabType.WANTED:
          listControllerMonster.Initialize(items, 0, 8, new ListController.DecideCallback(this.DecideMonsterWanted), new ListController.CancelCallback(this.CancelMonster), new ListController.FocusCallback(this.FocusMonsterWanted));
          break;
        default:
          listControllerMonster.Initialize(items, 0, 8, new ListController.DecideCallback(this.DecideMonster), new ListController.CancelCallback(this.CancelMonster), new ListController.FocusCallback(this.FocusMonster));
          break;
      }
      // Left and right extension input switches tabs.
      listControllerMonster.SetExtensionCallBack(new ListController.CallBack(this.Left), new ListController.CallBack(this.Right));
    }

    /// <summary>
    /// Strips "EC" and parses the rest as an integer: "EC10020" gives 10020, which is at least
    /// 10000, so it is a destruction object, while "EC00123" gives 123 and is not. An id that does
    /// not parse after stripping throws.
    /// </summary>
    private bool IsDestructionObject(string enemyID)
    {
      bool flag = false;
      if (int.Parse(enemyID.Replace("EC", "")) >= 10000)
        flag = true;
      return flag;
    }

    private void DecideMonster(int id)
    {
    }

    /// <summary>
    /// Leaves the screen: hides the detail panel, sends any pending light and hide releases, then
    /// either returns to DataMenu or calls the cancel callback with an empty string.
    /// </summary>
    private void CancelMonster(int id)
    {
      this._libraryEnemyData.gameObject.SetActive(false);
      if (this._uiLightEnable)
      {
        Singleton<LightControllerForUI3DModels>.Instance.HideRequest();
        this._uiLightEnable = false;
      }
      if (this._uiMemberParameterHide)
      {
        MemberParameter.ReleaseHide("H:\\JenkinsWorkspace\\mmdogs_project_windows\\DOGS\\Assets\\PrineRa\\_mmxr_source\\Scripts\\MainMenu\\LibraryMonster.cs");
        this._uiMemberParameterHide = false;
      }
      // The DataMenu path pops the cursor history pushed in Initialize and removes three titles
      // from the end of the stack, covering the tab title, sort label and root title that
      // Initialize may add.
      if (this._dataMenu != null)
      {
        Singleton<MenuCursor>.Instance.MoveHistoryPop();
        this._dataMenu.OnCancelListItem_LibrarySubTab();
        this._menuTitle.RemoveLastTitle();
        this._menuTitle.RemoveLastTitle();
        this._menuTitle.RemoveLastTitle();
      }
      else
      {
        if (this._callBackCancel == null)
          return;
        this._callBackCancel("");
      }
    }

    /// <summary>
    /// Fallback focus handler that always reads from the bio list, whatever tab is open.
    /// </summary>
    private void FocusMonster(int id)
    {
      if (this._libraryEnemyData != null)
      {
        EnemyEntity entity = EnemyEntity.Create("monster:" + id.ToString(), this._listBio[id].masterData.EnemyId);
        this._libraryEnemyData.SetUpParameter(entity);
      }
      this.UpdateSortName();
    }

    /// <summary>
    /// Does nothing in drop-item mode; otherwise it forwards the row's enemy id, which is null for
    /// the placeholder row, along with whether the row is unlocked.
    /// </summary>
    private void DecideMonsterBio(int id)
    {
      if (this._dropItemTarget != "")
        return;
      string id1 = this._listBio[id].masterData?.EnemyId;
      this.CallBackMonsterID(id1, this._listBio[id].openFlag);
    }

    /// <summary>
    /// The placeholder row stops any pending detail update and clears the panel; a real row
    /// schedules a delayed detail update and refreshes the sort labels.
    /// </summary>
    private void FocusMonsterBio(int id)
    {
      if (this._listBio[id].masterData == null)
      {
        if (this._updateCoroutine != null)
          this.StopCoroutine(this._updateCoroutine);
        if (!this._listBio[id].openFlag)
        {
          EnemyEntity entity = null;
          this._libraryEnemyData.SetUpParameter(entity);
        }
      }
      else
      {
        this.UpdateMonsterDetail(this._listBio[id].masterData.EnemyId, this._listBio[id].openFlag);
        this.UpdateSortName();
      }
    }

    private void DecideMonsterMachine(int id)
    {
      if (this._dropItemTarget != "")
        return;
      string id1 = this._listMachine[id].masterData?.EnemyId;
      this.CallBackMonsterID(id1, this._listMachine[id].openFlag);
    }

    private void FocusMonsterMachine(int id)
    {
      if (this._listMachine[id].masterData == null)
      {
        if (this._updateCoroutine != null)
          this.StopCoroutine(this._updateCoroutine);
        if (!this._listMachine[id].openFlag)
        {
          EnemyEntity entity = null;
          this._libraryEnemyData.SetUpParameter(entity);
        }
      }
      else
      {
        this.UpdateMonsterDetail(this._listMachine[id].masterData.EnemyId, this._listMachine[id].openFlag);
        this.UpdateSortName();
      }
    }

    private void DecideMonsterCyber(int id)
    {
      if (this._dropItemTarget != "")
        return;
      string id1 = this._listCyber[id].masterData?.EnemyId;
      this.CallBackMonsterID(id1, this._listCyber[id].openFlag);
    }

    private void FocusMonsterCyber(int id)
    {
      if (this._listCyber[id].masterData == null)
      {
        if (this._updateCoroutine != null)
          this.StopCoroutine(this._updateCoroutine);
        if (!this._listCyber[id].openFlag)
        {
          EnemyEntity entity = null;
          this._libraryEnemyData.SetUpParameter(entity);
        }
      }
      else
      {
        this.UpdateMonsterDetail(this._listCyber[id].masterData.EnemyId, this._listCyber[id].openFlag);
        this.UpdateSortName();
      }
    }

    private void DecideMonsterSons(int id)
    {
      if (this._dropItemTarget != "")
        return;
      string id1 = this._listSons[id].masterData?.EnemyId;
      this.CallBackMonsterID(id1, this._listSons[id].openFlag);
    }

    private void FocusMonsterSons(int id)
    {
      if (this._listSons[id].masterData == null)
      {
        if (this._updateCoroutine != null)
          this.StopCoroutine(this._updateCoroutine);
        if (!this._listSons[id].openFlag)
        {
          EnemyEntity entity = null;
          this._libraryEnemyData.SetUpParameter(entity);
        }
      }
      else
      {
        this.UpdateMonsterDetail(this._listSons[id].masterData.EnemyId, this._listSons[id].openFlag);
        this.UpdateSortName();
      }
    }

    private void DecideMonsterWanted(int id)
    {
      if (this._dropItemTarget != "")
        return;
      string id1 = this._listWanted[id].masterData?.EnemyId;
      this.CallBackMonsterID(id1, this._listWanted[id].openFlag);
    }

    private void FocusMonsterWanted(int id)
    {
      if (this._listWanted[id].masterData == null)
      {
        if (this._updateCoroutine != null)
          this.StopCoroutine(this._updateCoroutine);
        if (!this._listWanted[id].openFlag)
        {
          EnemyEntity entity = null;
          this._libraryEnemyData.SetUpParameter(entity);
        }
      }
      else
      {
        this.UpdateMonsterDetail(this._listWanted[id].masterData.EnemyId, this._listWanted[id].openFlag);
        this.UpdateSortName();
      }
    }

    /// <summary>
    /// The caller's callback fires only for unlocked entries, but the skill cleanup below runs for
    /// any decided row. Decoy releases the light and member-parameter hide, and both skill flows
    /// release the blurred screen when one is set.
    /// </summary>
    private void CallBackMonsterID(string id, bool openFlag)
    {
      if (this._callBack != null && openFlag)
        this._callBack(id);
      if (this._skillID == "DECOY")
      {
        if (this._uiLightEnable)
        {
          Singleton<LightControllerForUI3DModels>.Instance.HideRequest();
          this._uiLightEnable = false;
        }
        if (this._uiMemberParameterHide)
        {
          MemberParameter.ReleaseHide("H:\\JenkinsWorkspace\\mmdogs_project_windows\\DOGS\\Assets\\PrineRa\\_mmxr_source\\Scripts\\MainMenu\\LibraryMonster.cs");
          this._uiMemberParameterHide = false;
        }
      }
      // Returns unless the skill is DECOY or SCENT_OF_PREY and a blurred screen exists.
      if (!(this._skillID == "DECOY") && !(this._skillID == "SCENT_OF_PREY") || !(this._bluredScreen != null))
        return;
      this._bluredScreen.Release();
    }

    /// <summary>
    /// Creates the entity right away but delays the panel update through MonsterParamUpdate;
    /// stopping the earlier coroutine means fast scrolling only shows the last focused enemy.
    /// </summary>
    private void UpdateMonsterDetail(string enemyID, bool openFlag)
    {
      if (this._libraryEnemyData == null)
        return;
      EnemyEntity entity = EnemyEntity.Create("monster:" + enemyID, enemyID);
      if (this._updateCoroutine != null)
        this.StopCoroutine(this._updateCoroutine);
      this._updateCoroutine = this.StartCoroutine(this.MonsterParamUpdate(entity, openFlag));
    }

    /// <summary>
    /// Waits at least half a second of unscaled time, so it still runs while the game is paused; at
    /// 60 frames per second that is about 30 frames. A locked entry then clears the panel instead
    /// of showing its data.
    /// </summary>
    private IEnumerator MonsterParamUpdate(EnemyEntity entity, bool openFlag)
    {
      float paramUpdateWaitTime = 0.0f;
      while ((double) paramUpdateWaitTime < 0.5)
      {
        paramUpdateWaitTime += Time.unscaledDeltaTime;
        yield return null;
      }
      if (!openFlag)
      {
        EnemyEntity entity1 = null;
        this._libraryEnemyData.SetUpParameter(entity1);
      }
      else
        this._libraryEnemyData.SetUpParameter(entity);
      yield return null;
    }

    /// <summary>
    /// Moves to the previous tab, plays the cursor sound and writes the new tab's title into the
    /// second-last title slot, since the sort label sits in the last slot.
    /// </summary>
    private void Left()
    {
      this._listGroup.Back();
      AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
      if (!(this._menuTitle != null))
        return;
      this._menuTitle.Change(this._listGroup.GetCurrentListTitle(), this._menuTitle.GetCount() - 2);
    }

    /// <summary>
    /// Same as Left but moves to the next tab.
    /// </summary>
    private void Right()
    {
      this._listGroup.Next();
      AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
      if (!(this._menuTitle != null))
        return;
      this._menuTitle.Change(this._listGroup.GetCurrentListTitle(), this._menuTitle.GetCount() - 2);
    }

    /// <summary>
    /// Gives each ListController its tab title; Initialize calls this before the lists are built so
    /// the title can be read back with GetTitle.
    /// </summary>
    private void SetListTitle()
    {
      this._listControllerBio.SetTitle(this._createMessageDictionary[LibraryMonster.TabType.BIO]);
      this._listControllerMachine.SetTitle(this._createMessageDictionary[LibraryMonster.TabType.MACHINE]);
      this._listControllerCyber.SetTitle(this._createMessageDictionary[LibraryMonster.TabType.CYBER]);
      this._listControllerSons.SetTitle(this._createMessageDictionary[LibraryMonster.TabType.SONS]);
      this._listControllerWanted.SetTitle(this._createMessageDictionary[LibraryMonster.TabType.WANTED]);
    }

    /// <summary>
    /// Refreshes both sort displays: the menu title's last slot gets sort name 0, and button guide
    /// slot 0 gets sort name 1.
    /// </summary>
    private void UpdateSortName()
    {
      if ((bool) this._menuTitle)
        this._menuTitle.Change(this._listGroup.GetCurrentListController().GetNowSortName(0), this._menuTitle.GetCount() - 1);
      if (!(bool) this._buttonGuide)
        return;
      this._buttonGuide.SetTextGuide(0, this._listGroup.GetCurrentListController().GetNowSortName(1));
    }

    private void OnEnable() {}

    private void OnDisable() {}

    /// <summary>
    /// Row data for one list entry; openFlag marks an unlocked, selectable entry, and masterData
    /// stays null only for the empty-tab placeholder.
    /// </summary>
    private class ListControllerParameterMonster : ListControllerParameterBase
    {
      public bool openFlag;
      public MmEnemy.Param masterData;
    }

    /// <summary>
    /// The order matches the tab registration order in Initialize, so index 0 is BIO.
    /// </summary>
    private enum TabType
    {
      BIO,
      MACHINE,
      CYBER,
      SONS,
      WANTED,
    }

    private enum ButtonGuideType
    {
      CANCEL_ONLY,
      CANCEL_DECISION,
      MONSTER_DATA,
      DECOY,
      NONE,
    }

    private enum ButtonGuideMessage
    {
      DECISION,
      RETURN,
      SORT,
    }

    /// <summary>
    /// Receives an enemy id on decide, or an empty string on cancel.
    /// </summary>
    public delegate void DecideCallback(string id);
  }
}
