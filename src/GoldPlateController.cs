/*
 * Shows the gold count and dog-tag count in two menu texts. Each text is rewritten only when the
 * value from GameManager or the integer flag differs from the cached one.
 */
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;

public class GoldPlateController : MonoBehaviour
{

    [SerializeField, Header("所持金")]
    private MenuText _gold;

    [SerializeField, Header("ドッグタグ数")]
    private MenuText _dogTag;

    private const string _exchangeItemNumFlag = "SF_EXTEND_FLAG_007";
    private const string unit = "x";

    /// <summary>
    /// Starting the caches at -1 makes the first call to either update write its text for any
    /// non-negative count.
    /// </summary>
    private int _currentGold = -1;
    private int _currentDogTag = -1;

    public void UpdateGold()
    {
        if ( _currentGold != Dogs.Core.GameManager.Gold)
        {
            _currentGold = Dogs.Core.GameManager.Gold;
            _gold.SetText(Dogs.Core.GameManager.Gold.ToString());
        }
    }

    public void UpdateDogTag()
    {
        if (_currentDogTag != FlagManager.GetIntegerFlag(_exchangeItemNumFlag))
        {
            _currentDogTag = FlagManager.GetIntegerFlag(_exchangeItemNumFlag);
            _dogTag.SetText(unit + _currentDogTag.ToString());
        }
    }
}
