/*
 * Shows a language picker as one step in the menu sequence. MenuStart fills the button guide and
 * builds the list from a language table, which the build's ROM type selects. ChangeLanguage maps
 * the chosen row back to a Language through that same table and passes it to SystemConfig.
 * MenuChangeLanguage redraws every label in the new language. When the system settings report a
 * change, MenuEnd saves them before it lets the sequence advance.
 */
using Garvaren.Core;
using Garvaren.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dogs.Core;
using Garvaren.UI;

namespace Garvaren.UI
{
public class LanguageSettingsMenu : OptionMenuBase
{

    //------------------
    // メニューのリスト化
    //------------------

    // リストメニュー
    [SerializeField]
    private MenuListModule _languageList;
    [SerializeField]
    MenuText menuTitle;
    [SerializeField]
    MenuText _menuSubTitle;
    [SerializeField]
    MenuText _curretnLanguage;
    private bool _iconFinish = false;

    /// <summary>
    /// Const key whose integer value picks which language table the list shows; GetLanguageComand
    /// does the choosing.
    /// </summary>
    private const string _romTypeKey = "BUILD_ROM_TYPE";

    // 各言語
    private const string _japanese = "日本語";
    private const string _engilish = "English";
    private const string _chinese = "繁体中文";
    private const string _chinese_s = "简体中文";
    private const string _korean = "한글";

    // メニューのリスト化
    //------------------
    private List<KeyValuePair<Language, string>> _languageCommand =
        new List<KeyValuePair<Language, string>>()
        {
            new KeyValuePair<Language, string>(Language.JPN, _japanese),
            new KeyValuePair<Language, string>(Language.ENG, _engilish),
            new KeyValuePair<Language, string>(Language.CHN, _chinese),
            new KeyValuePair<Language, string>(Language.CHN_S, _chinese_s),
            new KeyValuePair<Language, string>(Language.KOR, _korean),
        };
    /// <summary>
    /// Table for ROM type 1: Japanese and English only.
    /// </summary>
    private static readonly List<KeyValuePair<Language, string>> _languageCommandJapan =
    new List<KeyValuePair<Language, string>>()
    {
            new KeyValuePair<Language, string>(Language.JPN, _japanese),
            new KeyValuePair<Language, string>(Language.ENG, _engilish),
    };

    /// <summary>
    /// Table for ROM type 2: the two Chinese scripts and Korean, with no Japanese or English.
    /// </summary>
    private static readonly List<KeyValuePair<Language, string>> _languageCommandAsia =
        new List<KeyValuePair<Language, string>>()
        {
            new KeyValuePair<Language, string>(Language.CHN, _chinese),
            new KeyValuePair<Language, string>(Language.CHN_S, _chinese_s),
            new KeyValuePair<Language, string>(Language.KOR, _korean),
        };
    /// <summary>
    /// Table for ROM type 3: English plus the three Asian entries, with no Japanese.
    /// </summary>
    private List<KeyValuePair<Language, string>> _languageCommandWestern =
        new List<KeyValuePair<Language, string>>()
        {
            new KeyValuePair<Language, string>(Language.ENG, _engilish),
            new KeyValuePair<Language, string>(Language.CHN, _chinese),
            new KeyValuePair<Language, string>(Language.CHN_S, _chinese_s),
            new KeyValuePair<Language, string>(Language.KOR, _korean),
        };

    public void Initialize()
    {
        // Only the title is written here. The subtitle is written only in MenuChangeLanguage, and
        // the current-language label is written in StartLanguageSettingsMenu.
        menuTitle.text = (string)MasterManager.MessageTexts.Find("LANGUAGE_MENU_TITLE").Text;
    }

    public void StartLanguageSettingsMenu()
    {
        var moduleSetting = new List<MenuListModuleParameterBase>();
        // Row i of the list is entry i of this table. ChangeLanguage depends on this: it fetches
        // the same table again and indexes it with the decided row.
        var languageCommand = GetLanguageComand();
        for (int i = 0; i < languageCommand.Count; i++)
        {
            var temp = new MenuListModuleParameterBase();
            temp.SetName(languageCommand[i].Value);
            // Every row shares the same callbacks. ChangeLanguage treats the int it receives as
            // the row index, and that index is what tells the languages apart.
            temp.decideCallback = ChangeLanguage;
            temp.cancelCallback = Close;
            moduleSetting.Add(temp);
        }
        _languageList.Initialize(moduleSetting, 5, true);
        // 4. 現在の言語表示
        _curretnLanguage.text = (string)MasterManager.MessageTexts.Find("LANGUAGE_MENU_CURRENT_LANGUAGE").Text + GetLanguageText(SystemConfig.Language);
    }

    private List<KeyValuePair<Language, string>> GetLanguageComand()
    {
        // ROM type 0, and any value outside 1 to 3, gives the full five-language table. For
        // example, type 2 gives CHN, CHN_S and KOR, so row 1 is CHN_S.
        switch (Const.GetInt(_romTypeKey))
        {
            case 0: return _languageCommand;
            case 1: return _languageCommandJapan;
            case 2: return _languageCommandAsia;
            case 3: return _languageCommandWestern;
            default: return _languageCommand;
        }
    }

    private IEnumerator WaitSystemSave()
    {
        // SystemSave starts the write. The coroutine then checks once per frame until SaveManager
        // reports no save or load in progress, and only then advances the sequence. This holds the
        // menu's end step until the save finishes.
        SaveManager.SystemSave();
        yield return new WaitWhile(() => SaveManager.IsCurrentSaveLoad());
        Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
    }

    private void FinishSavingIcon()
    {
        _iconFinish = true;
    }

    public override void MenuInitualize()
    {
        Initialize();
        Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
    }

    public override void MenuStartWait()
    {
    }

    public void ChangeLanguage(int id)
    {
        var currentCommand = GetLanguageComand();
        if (currentCommand.Count < id)
        {
            return;
        }
        var currentLan = currentCommand[id].Key;
        // Choosing the language already in use returns before SetLanguage, so nothing changes.
        if (SystemConfig.Language == currentLan)
        {
            return;
        }
        SystemConfig.SetLanguage(currentLan);
    }

    public void Close(int id)
    {
        MenuClose();
    }

    /// <summary>
    /// Searches the full five-entry table whatever the ROM type, so the current language is named
    /// even when the build's list leaves it out. Returns null for a Language not in the table;
    /// concatenating that null onto the label adds nothing.
    /// </summary>
    public string GetLanguageText(Language language)
    {
        string result = null;
        foreach (KeyValuePair<Language, string> pair in _languageCommand)
        {
            if (pair.Key == language)
            {
                result = pair.Value;
                break;
            }
        }
        return result;
    }

    public override void MenuStart()
    {
        // The button guide is opened and filled before the list is built; MenuFinish closes it
        // again.
        Singleton<MenuManager>.Instance.OpenButtonGuide();
        Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
        Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
        Singleton<MenuManager>.Instance.UpdateButtonGuide();
        StartLanguageSettingsMenu();
        Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
    }

    public override void MenuUpdate()
    {
        _languageList.ModuleUpdate();
    }

    public override void MenuEnd()
    {
        // When system settings changed, the save runs first and WaitSystemSave advances the
        // sequence afterwards. The return keeps the sequence from being advanced a second time
        // here.
        if (SystemConfig.IsSystemSaveDataChange(true))
        {
            StartCoroutine(WaitSystemSave());
            return;
        }
        Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
    }

    public override void MenuFinish()
    {
        Singleton<MenuManager>.Instance.CloseButtonGuide();
        Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
    }

    public override void MenuDestroy()
    {
        Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
    }

    public override void MenuChangeLanguage(Language lang)
    {
        // ボタンガイド全書き換え
        var manager = Singleton<MenuManager>.Instance;
        // The guide is cleared before both entries are added again, so every entry is rewritten in
        // the new language.
        manager.ClearButtonGuide();
        manager.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
        manager.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
        manager.UpdateButtonGuide();
        // UI表記書き換え
        this.menuTitle.text = (string)MasterManager.MessageTexts.Find("LANGUAGE_MENU_TITLE").Text;
        this._menuSubTitle.text = (string)MasterManager.MessageTexts.Find("LANGUAGE_MENU_SUB_TITLE").Text;
        // Names the current language from the lang argument, not from SystemConfig.Language.
        this._curretnLanguage.text = (string)MasterManager.MessageTexts.Find("LANGUAGE_MENU_CURRENT_LANGUAGE").Text + GetLanguageText(lang);
    }
}
}
