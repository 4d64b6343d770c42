/*
 * Holds the data for one row handed to a list controller. Initialize fills every display field and
 * resets the sort keys, setters change single fields afterwards, and getters expose them back. The
 * sort values and texts are public fields that Initialize sets to -1 and empty strings, so a
 * comparer can read them directly. Name, counts and flags stay private and are reached only
 * through the methods.
 */
using UnityEngine;
using TMPro;
using Pritavex.UI.MainMenu;

#pragma warning disable 219 // 0219 : variable assigned but never used.
#pragma warning disable 414 // 0414 : private field assigned but not used.

namespace Pritavex.UI
{
/**
@~Japanese
	@brief リストパラメータ管理
	@note 
			リストに渡す情報を分割して管理する
@~
*/
public class ListControllerParameterBase
{
	ListController.FactorType type;
    string name;
	/// <summary>
	/// Count and maximum are -1 when Initialize is given no values.
	/// </summary>
	int nowCount;
	int	maxCount;
	/// <summary>
	/// -1 after Initialize until SetWeight is called.
	/// </summary>
	float nowWeight;
    int typeIndex;
    bool sealFlag;
    bool emptyFlag;
    bool cancelFlag;
    bool equipFlag;
    bool followFlag;
    int price;
    string bgName;
    int bgNum;
    bool questClear;
    /// <summary>
    /// Initialize leaves shopFlag and sellFlag unchanged; only SetShop writes them.
    /// </summary>
    bool shopFlag;
    bool sellFlag;

    /// <summary>
    /// Reset to empty by Initialize and filled only by SetTextColor.
    /// </summary>
    string colorTag;

    /***  ソート用  ***/
	public int baseIndex;		//比較元インデックス
	public int sortValue_A;     //比較値Ａ
	public int sortValue_B;     //比較値Ｂ
	public int sortValue_C;     //比較値Ｃ
	public int sortValue_D;     //比較値Ｄ
	public int sortValue_E;     //比較値Ｅ

	public string sortText_A;   //比較テキストＡ
	public string sortText_B;     //比較テキストＢ
    public string sortText_C;     //比較テキストＣ
    public string sortText_D;     //比較テキストＤ
    public string sortText_E;     //比較テキストＥ

    /// <summary>
    /// The parameter names differ from the fields they fill: isFocus goes to emptyFlag,
    /// informationFlg to sealFlag, isOwner to equipFlag and index to typeIndex. cancelFlag starts
    /// true, followFlag false, and price and bgNum start at -1.
    /// </summary>
    public void Initialize(ListController.FactorType factorType,string factorName, bool isFocus = false, int count = -1, int max = -1, int index = 0, bool informationFlg = false, bool isOwner = false)
    {
        type = factorType;
        name = factorName;
        nowCount = count;
        maxCount = max;
        typeIndex = index;
        sealFlag = informationFlg;
        emptyFlag = isFocus;
        cancelFlag = true;
        equipFlag = isOwner;
        followFlag = false;
        price = -1;
        bgName = "";
        bgNum = -1;
        questClear = false;
        nowWeight = -1.0f;

        baseIndex = -1;
        sortValue_A = -1;
        sortValue_B = -1;
        sortValue_C = -1;
        sortValue_D = -1;
        sortValue_E = -1;
        sortText_A = "";
        sortText_B = "";
        sortText_C = "";
        sortText_D = "";
        sortText_E = "";
        colorTag = "";
    }

    /// <summary>The tutorial list's form: digit, coefficient and limit are the count, max and index; a disabled row is sealed.</summary>
    public void Initialize(ListController.FactorType type, string nameText, int digit, int coefficient, int limit, bool isDisable)
        => Initialize(type, nameText, false, digit, coefficient, limit, isDisable);

    /// <summary>
    /// Stores the tag string produced by UiUtils for the color, not the color itself.
    /// </summary>
    public void SetTextColor(UiUtils.ColorType colorType)
    {
        colorTag = UiUtils.GetTextColorTag(colorType);
    }

    public ListController.FactorType GetFactorType()
    {
        return type;
    }

	public void SetName(string newName)
	{
		name = newName;
	}

	public void SetCanCancel(bool flag)
	{
		cancelFlag = flag;
	}

    public void SetSeal(bool seal)
    {
        sealFlag = seal;
    }

    public void SetFollow(bool flag)
	{
		followFlag = flag;
	}

    public void SetPrice(int priceValue)
    {
        price = priceValue;
    }

    /// <summary>
    /// sell defaults to false, so calling SetShop(true) alone clears an earlier sell setting.
    /// </summary>
    public void SetShop(bool flag, bool sell = false)
    {
        shopFlag = flag;
        sellFlag = sell;
    }

    public bool GetShop()
    {
        return shopFlag;
    }

    public bool GetSell()
    {
        return sellFlag;
    }

    /// <summary>
    /// number defaults to -1, the same value Initialize uses for no background number.
    /// </summary>
    public void SetBgName(string name, int number = -1)
    {
        bgName = name;
        bgNum = number;
    }

    public void SetWeight(float weight)
    {
        nowWeight = weight;
    }

    /// <summary>
    /// ソート用に数値を渡します。大きい値は右欄に表示されます
    /// </summary>
    /// <param name="value_a"></param>
    /// <param name="value_b"></param>
    /// <param name="value_c"></param>
    public void SetSortValue (int value_a = -1, int value_b = -1,int value_c = -1,int value_d = -1,int value_e = -1)	//ソート用に数値を渡します。大きい値は右欄に表示されます
	{
		// Arguments that are not passed become -1, so a call with two values also resets C, D and
		// E.
		sortValue_A = value_a;
		sortValue_B = value_b;
        sortValue_C = value_c;
        sortValue_D = value_d;
        sortValue_E = value_e;
    }

    /// <summary>
    /// ソート用に文字列を渡します
    /// </summary>
    /// <param name="text_a"></param>
    /// <param name="text_b"></param>
    /// <param name="text_c"></param>
    /// <param name="text_d"></param>
    /// <param name="text_e"></param>
    public void SetSortText(string text_a = "", string text_b = "", string text_c = "",string text_d = "", string text_e ="")
	{
        // Texts that are not passed become empty strings, which clears earlier values.
        sortText_A = text_a;
        sortText_B = text_b;
		sortText_C = text_c;
        sortText_D = text_d;
        sortText_E = text_e;
	}

    public void SetQuestClear(bool setFlag)
    {
        questClear = setFlag;
    }

    public string GetName()
	{
		return name;
	}

	public int GetNowCount()
	{
		return nowCount;
	}

	public int GetMaxCount()
	{
		return maxCount;
	}

    public int GetTypeIndex()
    {
        return typeIndex;
    }

    public int GetPrice()
    {
        return price;
    }
    public bool GetSeal()
    {
        return sealFlag;
    }

    public bool GetEmpty()
    {
        return emptyFlag;
    }

    public bool GetEquip()
    {
        return equipFlag;
    }

    public string GetBgName()
    {
        return bgName;
    }

    public int GetBgNumber()
    {
        return bgNum;
    }

    public float GetWeight()
    {
        return nowWeight;
    }

    public bool IsFollow()
	{
		return followFlag;
	}
    public bool IsCanCancel()
	{
		return cancelFlag;
	}

    /// <summary>
    /// Returns empty unless SetTextColor was called after Initialize.
    /// </summary>
    public string GetTextColorTag()
    {
        return colorTag;
    }

    public bool IsQuestClear()
    {
        return questClear;
    }
}
}
