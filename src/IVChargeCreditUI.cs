/*
 * Runs a credit purchase page. Awake removes Content children whose names contain "CreditElement",
 * collects the IVCreditItem objects under this panel and wires the register button to the coupon
 * popup. On enable, if the IAP data flag is not set, it shows a waiting popup and fetches the
 * data, retrying every second on failure. Init then loads the store and service product lists from
 * the IAP manager and shows the PC page in place of the list page. Popular and best-price marks
 * are placed on Content children looked up by product id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine.Purchasing;
using System;
using TMPro;

public class IVChargeCreditUI : MonoBehaviour
{
    [SerializeField] private GameObject Content;
    [SerializeField] private Button RegisterButton;
    [SerializeField] private TMP_Text RegisterTitleText;
    [SerializeField] private TMP_Text CodeNumberText;
    [SerializeField] private TMP_Text RegisterButtonText;
    [SerializeField] private TMP_Text CreditValue;

    // IAP PRICE CHANGE MARK
    private static readonly Vector3 MarkPosition = new Vector3(90f, 125f, 0f);
    /// <summary>
    /// Tilts a mark 30 degrees about z; together with MarkPosition, it places the label relative to
    /// the item it is parented to.
    /// </summary>
    private static readonly Vector3 MarkRotation = new Vector3(0f, 0f, -30f);

    Product[] _storeProducts;
    List<IVProductData> _velsalioProducts = new List<IVProductData>();
    GameObject _popularText;
    GameObject _bestPriceText;

    private string _registerTitle;
    private string _codeNumberText;
    private string _registerButtonText;

    public GameObject[] _creditList = null;
    public GameObject _creditListPage;
    public GameObject _creditPageforPC;
    public TMP_Text _description3;
    public TMP_Text _description4;

    private int _popularProduct;
    private int _bestpriceProduct;

    public void Awake()
    {
        // Children and Destroy come from Unity.Linq, so only direct children of Content are
        // matched by name.
        Content.
            Children()
            .Where(g => g.name.Contains("CreditElement"))
            .Destroy();

        IVCreditItem[] creditItems = gameObject.GetComponentsInChildren<IVCreditItem>();

        _creditList = new GameObject[creditItems.Length];

        for(int i = 0; i < creditItems.Length; i++)
        {
            _creditList[i] = creditItems[i].gameObject;
        }

        RegisterButton.gameObject.GetComponent<Button>().onClick.AddListener(OnClickRegister);
    }

    void Start()
    {
        Init();
    }


    void OnEnable()
    {
        var credit_balance = SingletonInstance<VELSALIO.Model.Me>.Instance.CreditBalance;

        if (!IVConfig.IV_GET_IAP_DATA) //get iap data
        {
            IVUtil.ShowWaitingPopup();
            GetIAPData();
        }
    }


    private void GetIAPData() 
    {
        VELSALIO.Web.Api.GetIAPData(res =>
        {
            // The status code is tested as text, so codes such as 200, 201, 301 or 302 count as
            // success; the waiting popup closes only after Init has run.
            if (res.statuscode.ToString().Contains("20") || res.statuscode.ToString().Contains("30"))
            {
                SingletonMonoBehaviour<IVIAPManager>.Instance.Init(res.data.ToString());

                Init();
                IVUtil.CloseWaitingPopup();
            }
            else
            {
                Debug.Log(" @[IAP] Get Product fail : " + res.statuscode.ToString());

                // Each retry waits a second without blocking and retries with no limit while enabled.
                if (isActiveAndEnabled)
                {
                    StartCoroutine(RetryGetIAPData());
                }
                else
                {
                    // When the page is disabled, no retry starts and the waiting popup is closed.
                    IVUtil.CloseWaitingPopup();
                }
            }
        });
    }

    private System.Collections.IEnumerator RetryGetIAPData()
    {
        // Unity stops this coroutine when the object is disabled, so the retries end with the
        // page.
        yield return new WaitForSeconds(1f);
        GetIAPData();
    }

    void Init()
    {
        // Runs from Start and again after each successful fetch, replacing both product lists each
        // time.
        _storeProducts = SingletonMonoBehaviour<IVIAPManager>.Instance.GetProducts();

        _velsalioProducts = SingletonMonoBehaviour<IVIAPManager>.Instance.GetVelsalioProducts();

        _creditListPage.SetActive(false);
        _creditPageforPC.SetActive(true);
    }

    private void OnClickRegister()
    {
        IVUtil.ShowCouponCodeRegisterPopup();
    }

    void OnClickUseCredit()
    {
        // Asks the credit manager to spend one credit; the callback does nothing with its success
        // and hasCredit results.
        IVManagers.Credit.UseCredits(1, (success, hasCredit) =>
        {
        });
    }

    void ShowPopularMark(string definitionId)
    {
        var target = Find(definitionId);

        if (target == null) return;

        if (_popularText != null)
        {
            // DestroyImmediate removes the old mark before the new one is made, so a second call
            // replaces the mark rather than adding another.
            DestroyImmediate(_popularText);
            _popularText = null;
        }

        _popularText = IVManagers.Resource.Instantiate("PopularText", target.transform);
        _popularText.transform.localPosition = MarkPosition;
        _popularText.transform.localRotation = Quaternion.Euler(MarkRotation);
    }

    void ShowBestPriceMark(string definitionId)
    {
        var target = Find(definitionId);

        if (target == null) return;

        if (_bestPriceText != null)
        {
            DestroyImmediate(_bestPriceText);
            _bestPriceText = null;
        }

        _bestPriceText = IVManagers.Resource.Instantiate("BestPriceText", target.transform);
        _bestPriceText.transform.localPosition = MarkPosition;
        _bestPriceText.transform.localRotation = Quaternion.Euler(MarkRotation);
    }

    GameObject Find(string definitionId)
    {
        // Returns null when no store product has the id. When one does, First throws
        // InvalidOperationException if no Content child carries that DefinitionId, and each child
        // checked needs an IVCreditItem component.
        var product = _storeProducts.ToList().Find(item => item.definition.id.Equals(definitionId));

        if (product == null) return null;

        return Content.Children().Where(g => g.GetComponent<IVCreditItem>().DefinitionId == definitionId).First();
    }

    private void RefreshUI()
    {
        // Copies the cached register strings into their three labels.
        RegisterTitleText.text = _registerTitle;
        CodeNumberText.text = _codeNumberText;
        RegisterButtonText.text = _registerButtonText;
    }

}
