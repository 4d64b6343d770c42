/*
 * A list row with a name, a remaining count and an optional "/max" part. Each text is kept twice,
 * once for the unfocused look and once for the focused look, and every setter writes both copies
 * so they stay matched. The null checks test only one copy of each pair, on the assumption that
 * both copies are assigned together.
 */
using TMPro;
using UnityEngine;

namespace Pritavex.UI
{
public class ActionMenuElement : MenuElementBase
{
    // 物資名 //
    [SerializeField]
    protected TextMeshProUGUI _publicName_defocus;
    [SerializeField]
    protected TextMeshProUGUI _publicName_focus;

    // 残数 //
    [SerializeField]
    protected TextMeshProUGUI _remainningCount_defocus;
    [SerializeField]
    protected TextMeshProUGUI _remainningCount_focus;

    // スラッシュ //
    [SerializeField]
    protected TextMeshProUGUI _slash_defocus;
    [SerializeField]
    protected TextMeshProUGUI _slash_focus;

    // 最大数 //
    [SerializeField]
    protected TextMeshProUGUI _maxCount_defocus;
    [SerializeField]
    protected TextMeshProUGUI _maxCount_focus;

    // 名前設定 //
    public override void SetName(string name)
    {
        // Only the defocus copy is checked, so a row with a name but no focus text would throw
        // here.
        if (_publicName_defocus != null)
        {
            _publicName_defocus.text = name;
            _publicName_focus.text	 = name;
        }
    }

    public override void HideAll()
    {
        SetName("");
        // Clearing the name plus the counts makes IsHidden true for this row.
        HideCounts();
    }

    public void ShowCounts(string remainningCount, string maxCount = "")
    {
        // The count texts are not null-checked, so rows that use ShowCounts must have both copies
        // assigned.
        _remainningCount_defocus.text	= remainningCount;
        _remainningCount_focus.text		= remainningCount;

        // An empty maxCount means the row shows only the remaining count, so the parents of the
        // max texts are hidden. For example, "3" with "10" shows "3/10", while "3" alone shows
        // just "3".
        if (!string.IsNullOrEmpty(maxCount))
        {
            if (_maxCount_defocus != null)
            {
                _maxCount_defocus.transform.parent.gameObject.SetActive(true);
                _maxCount_focus.transform.parent.gameObject.SetActive(true);
            }

            if (_slash_defocus != null)
            {
                _slash_defocus.text = "/";
                _slash_focus.text   = "/";
            }

            if (_maxCount_defocus != null)
            {
                _maxCount_defocus.text	= maxCount;
                _maxCount_focus.text	= maxCount;
            }
        }
        else
        {
            if (_maxCount_focus != null)
            {
                _maxCount_focus.transform.parent.gameObject.SetActive(false);
                _maxCount_defocus.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    public void HideCounts()
    {
        if (_remainningCount_defocus != null)
        {
            // Text is only emptied here. The max-count parent objects keep whatever active state
            // ShowCounts last gave them.
            _remainningCount_defocus.text = "";
            _remainningCount_focus.text = "";
        }

        if (_slash_defocus != null)
        {
            _slash_defocus.text = "";
            _slash_focus.text = "";
        }

        if (_maxCount_defocus != null)
        {
            _maxCount_defocus.text = "";
            _maxCount_focus.text = "";
        }
    }

    public override bool IsHidden()
    {
        // Every one of the eight texts must be empty or null. Unlike the setters, this method
        // dereferences every field.
        return	string.IsNullOrEmpty(_publicName_defocus	.text) &&
                string.IsNullOrEmpty(_publicName_focus		.text) &&
                string.IsNullOrEmpty(_remainningCount_defocus	.text) &&
                string.IsNullOrEmpty(_remainningCount_focus		.text) &&
                string.IsNullOrEmpty(_slash_defocus	        .text) &&
                string.IsNullOrEmpty(_slash_focus           .text) &&
                string.IsNullOrEmpty(_maxCount_defocus	    .text) &&
                string.IsNullOrEmpty(_maxCount_focus        .text);
    }

    public void SetTextColor(Color color)
    {
        if (_publicName_defocus != null)
        {
            _publicName_defocus	.color = color;
            _publicName_focus	.color = color;
        }

        if (_remainningCount_defocus != null)
        {
            _remainningCount_defocus	.color = color;
            _remainningCount_focus		.color = color;
        }

        if (_slash_defocus != null)
        {
            _slash_defocus	.color = color;
            _slash_focus	.color = color;
        }

        if (_maxCount_defocus != null)
        {
            _maxCount_defocus	.color = color;
            _maxCount_focus		.color = color;
        }
    }

    public void SetTextDefaultColor()
    {
        if (_publicName_defocus != null)
        {
            // Default colors are white for the unfocused copy and black for the focused copy.
            _publicName_defocus	.color = Color.white;
            _publicName_focus	.color = Color.black;
        }

        if (_remainningCount_defocus != null)
        {
            _remainningCount_defocus	.color = Color.white;
            _remainningCount_focus		.color = Color.black;
        }

        if (_slash_defocus != null)
        {
            _slash_defocus	.color = Color.white;
            _slash_focus	.color = Color.black;
        }

        if (_maxCount_defocus != null)
        {
            _maxCount_defocus	.color = Color.white;
            _maxCount_focus		.color = Color.black;
        }
    }

    public override string ToString()
    {
        // Gives the focused name, or a fixed placeholder when no focus text is assigned.
        return (_publicName_focus != null) ? _publicName_focus.text : "(noname)";
    }
}
}
