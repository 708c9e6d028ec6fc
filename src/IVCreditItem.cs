/*
 * Shows one purchasable credit pack with its price and ribbons, and starts the purchase on click.
 * SetInfo stores the pack data, clears both ribbons and hooks the button to show the progress
 * panel and buy the product, so SetActiveRibbon must come after SetInfo for the ribbons to stay.
 * Each setter redraws through RefreshUI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IVCreditItem : MonoBehaviour
{
    [SerializeField] private Image CoinImage;
    [SerializeField] private TMP_Text CreditElementValueText;
    [SerializeField] private TMP_Text CreditTitleText;
    [SerializeField] private TMP_Text CurrencyTitleText;
    [SerializeField] private TMP_Text CurrencyValueText;
    [SerializeField] private GameObject RibbonBest;
    [SerializeField] private GameObject RibbonPopular;
    private Image _image;

    private int _credit;
    private string _currencyCode;
    private float _price;

    private bool _activeRibbonPopular;
    private bool _activeRibbonBestPrice;

    public string DefinitionId { get; private set; }

    public void Awake()
    {
        // Draws the defaults before SetInfo: zero credits format as empty text, the currency as
        // empty, and the price as 0.
        RefreshUI();
    }

    public void SetInfo(string definitionId, int credit, string currencyCode, float price)
    {
        this.DefinitionId = definitionId;

        this._credit = credit;
        this._currencyCode = currencyCode;
        this._price = price;

        _activeRibbonPopular = false;
        _activeRibbonBestPrice = false;

        RefreshUI();

        gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            Debug.Log($"{DefinitionId}, {_credit}, {_currencyCode} {_price}");
            IVUtil.GetIVMain()._progressPanels.SetActive(true);
            IVIAPManager.Instance.BuyProductID(DefinitionId);
        });
    }

    public void SetActiveRibbon(bool popular, bool bestPrice)
    {
        _activeRibbonPopular = popular;
        _activeRibbonBestPrice = bestPrice;

        RefreshUI();
    }

    private void RefreshUI()
    {
        // Groups thousands, so 1500 becomes 1,500 under a culture that uses comma separators.
        CreditElementValueText.text = string.Format("{0:#,###}", _credit);
        CurrencyTitleText.text = _currencyCode ?? "";

        // USD prices always show two decimals, so 5 becomes 5.00; other currencies use default
        // float text, so 1200 stays 1200.
        if (_currencyCode == "USD")
        {
            CurrencyValueText.text = string.Format("{0:N2}", _price);
        }
        else
        {
            CurrencyValueText.text = string.Format("{0}", _price);
        }

        RibbonPopular.SetActive(_activeRibbonPopular);
        RibbonBest.SetActive(_activeRibbonBestPrice);
    }
}
