/*
 * Shows the money, iron scrap and high-tech scrap totals read from GameManager, clamping each to a
 * display range before writing it to its text field.
 */
using UnityEngine;
using TMPro;
using Pritavex.Core;

namespace Pritavex.UI
{
public class GarageMoneyPlate : MonoBehaviour
{
    [SerializeField, Header("お金表示テキスト")] private TextMeshProUGUI _textMoney;
    [SerializeField, Header("鉄くず表示テキスト")] private TextMeshProUGUI _textScrap;
    [SerializeField, Header("ハイテクスクラップ表示テキスト")] private TextMeshProUGUI _textHighScrap;

    private int _money;
    private float _scrap;
    private float _highScrap;

    private const float MONEY_DISPLAY_MAX = 10000000000000f;
    private const float SCRAP_DISPLAY_MAX = 9999.99f;

    public void Initialize()
    {
        UpdateMoneyAndScrap();
    }

    /// <summary>
    /// Reads all three totals fresh on each call; Initialize only forwards here.
    /// </summary>
    public void UpdateMoneyAndScrap()
    {
        int gold = GameManager.Instance.Gold;
        float scrap = GameManager.Instance.GetAllIronScrapWeight();
        float highScrap = GameManager.Instance.GetAllHighTechScrapWeight();
        SetMoney(gold);
        SetScrap(scrap);
        SetHighTecScrap(highScrap);
    }

    public void SetMoney(int money)
    {
        // The value passes through a float clamp, so a negative amount shows as 0.
        _money = (int)Mathf.Clamp(money, 0, MONEY_DISPLAY_MAX);
        _textMoney.text = _money.ToString();
    }

    public void SetScrap(float scrap)
    {
        _scrap = Mathf.Clamp(scrap, 0f, SCRAP_DISPLAY_MAX);
        // Scrap is clamped to 0 to 9999.99 and shown with two decimals: 12.5 becomes "12.50", and
        // 20000 becomes "9999.99".
        _textScrap.text = string.Format("{0:0.00}", _scrap);
    }

    public void SetHighTecScrap(float highscrap)
    {
        _highScrap = Mathf.Clamp(highscrap, 0f, SCRAP_DISPLAY_MAX);
        _textHighScrap.text = string.Format("{0:0.00}", _highScrap);
    }
}
}
