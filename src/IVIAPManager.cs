/*
 * Sets up Unity IAP consumable products from a JSON catalog and hands each completed store
 * purchase to a game server before confirming it. Init initializes Unity Gaming Services and
 * splits the JSON into Google and App Store product lists. It pairs them by index into one
 * consumable product each, and starts purchasing when no store controller exists yet. BuyProductID
 * starts a purchase. ProcessPurchase leaves it pending while CoSendRequest posts the transaction
 * to Api.Purchase, and a success-looking server status confirms it. Failed purchases hide the
 * progress panel and show a failure popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using UnityEngine;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security; // For CrossPlatformValidator
using UnityEngine.Purchasing.Extension;
using Newtonsoft.Json;

using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using VELSALIO.Web;


public class IVIAPManager : SingletonMonoBehaviour<IVIAPManager>, IDetailedStoreListener
{

    /// <summary>
    /// Static, so the controller outlives any one instance; OnInitialized fills it, and
    /// IsInitialized checks it together with the extension provider.
    /// </summary>
    static IStoreController _storeController;
    static IExtensionProvider _stroeExtensionProvider;

    private readonly List<string> _productIds = new List<string>();

    protected IVIAPManager() { }

    /// <summary>
    /// Environment name passed to Unity Gaming Services; as a public field it is serialized and can
    /// be set in the Inspector.
    /// </summary>
    public string environment = "production";

    private bool _init;
    private List<IVProductData> _googleProducts;
    private List<IVProductData> _appstoreProducts;

    public async void Init(string jsondata)
    {
        if (_init)
            return;

        // A services initialization failure is only logged, and product setup continues either
        // way.
        try
        {
            var options = new InitializationOptions().SetEnvironmentName(environment);
            await UnityServices.InitializeAsync(options);
        }
        catch (Exception e)
        {
            Debug.Log("Unity Game Services Not Initialize :: " + e);
        }

        CreditJsonHelper.GetProducts(jsondata, out _googleProducts, out _appstoreProducts);

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Products are paired by index: the Google entry at i and the App Store entry at i form
        // one product whose id is the Google name, so both lists must have the same length and
        // order.
        for (int i = 0; i < _googleProducts.Count; i++)
        {
            builder.AddProduct(_googleProducts[i].name, ProductType.Consumable, new IDs {
                            { _appstoreProducts[i].name, AppleAppStore.Name },{ _googleProducts[i].name, GooglePlay.Name },});
        }

        // Only an Init that finds no controller starts purchasing, and IV_GET_IAP_DATA is set
        // right after the request, before the store reports initialization.
        if (_storeController == null)
        {
            InitializePurchasing(builder);
            IVConfig.IV_GET_IAP_DATA = true;
        }
    }

    void InitializePurchasing(ConfigurationBuilder builder)
    {
        if (IsInitialized()) return;
        UnityPurchasing.Initialize(this, builder);
        // _init is set when initialization is requested, not when OnInitialized arrives, so a
        // store init that later fails still makes further Init calls return early.
        _init = true;
    }

    void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _storeController = controller;
        _stroeExtensionProvider = extensions;
    }

    bool IsInitialized()
    {
        return _storeController != null && _stroeExtensionProvider != null;
    }

    public void BuyProductID(string ID)
    {
        // Without an initialized store the request is only logged: no popup is shown and the
        // progress panel is left as it is.
        if (IsInitialized())
        {
            Product product = _storeController.products.WithID(ID);
            // Unknown ids and products the store marks unavailable both take the failure path.
            if (product != null && product.availableToPurchase)
            {
                _storeController.InitiatePurchase(product);
                Debug.Log(string.Format("[IAP] :: Purchasing product asychronously: '{0}'", product.definition.id));
            }
            else
            {
                Debug.Log(" 구매 실패 ");
                IVUtil.GetIVMain()._progressPanels.SetActive(false);
                IVUtil.ShowPaymentConfirmPopup(false, (res) => { });
                Debug.Log("[IAP] :: BuyProductID: Fail");
            }
        }
        else
        {
            Debug.Log("[IAP] :: BuyProductID: Fail. Not initialized");
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("[IAP] :: 구매 대기 - ID : " + args.purchasedProduct.definition.id);
        SendRequest(args.purchasedProduct);
        // Pending keeps the transaction unfinished in the store until ConfirmPendingPurchase is
        // called after the server accepts it.
        return PurchaseProcessingResult.Pending;
    }

    private void SendRequest(Product product)
    {
        StartCoroutine(CoSendRequest(product));
    }

    private IEnumerator CoSendRequest(Product product)
    {
        var productId = product.definition.id;
        var productType = product.definition.type.ToString();
        var currencycode = product.metadata.isoCurrencyCode;
        var transactionID = product.transactionID;
        var receipt = product.receipt;
        var google_product_id = product.definition.storeSpecificId;

        Dictionary<string, string> pushData = new Dictionary<string, string>
        {
            { "storeSpecificId", google_product_id},
            { "productType", productType },
            { "currencyCode", currencycode },
            { "localizedPriceString" , product.metadata.localizedPriceString},
        };

        Debug.Log(" @[IAP Purchase] :: productID:" + productId + ", productType:" + productType
                 + ", currencycode:" + currencycode + ", transactionID:" + transactionID + ", receipt:" + receipt + ", google_productID:" + google_product_id);

        var invProduct = _googleProducts;
        string invID = "";

        // Maps the store product id back to the catalog uuid by searching the Google list; with no
        // match invID stays empty and is still sent.
        for (int i = 0; i < invProduct.Count; i++)
        {
            if (productId == invProduct[i].name)
            {
                invID = invProduct[i].uuid;
                break;
            }
        }

        // A store-specific id containing "fake" or "Fake" is reported as a failed purchase before
        // any server call, and the transaction is not confirmed.
        if (google_product_id.Contains("fake") || google_product_id.Contains("Fake"))
        {
            IVUtil.GetIVMain()._progressPanels.SetActive(false);
            IVUtil.ShowPaymentConfirmPopup(false, (res) => { });
            yield break;
        }

        Api.Purchase(SingletonInstance<VELSALIO.Model.Me>.Instance.Uuid, invID, transactionID, pushData, (res) =>
        {
            if( res == null )
            {
                Debug.Log("@[IAP] :: Purchase Fail // res is null ");
                IVUtil.GetIVMain()._progressPanels.SetActive(false);
            IVUtil.ShowPaymentConfirmPopup( false, (a) => { } );
                return;
            }
            // The status counts as success when its text contains "20", so 200 and 201 pass while
            // 404 and 500 do not.
            if (res.statuscode.ToString().Contains("20"))
            {
                Debug.Log("@[IAP] :: Purchase Complete !!!! ");
                // Confirmation happens only here, so rejected or null server responses leave the
                // purchase pending in the store.
                _storeController.ConfirmPendingPurchase(product);
                IVUtil.GetIVMain()._progressPanels.SetActive(false);
            IVUtil.ShowPaymentConfirmPopup( true, (b) => { } );
            }
            else
            {
                Debug.Log("@[IAP] :: Purchase Fail // Server error code : " + res.statuscode);
                IVUtil.GetIVMain()._progressPanels.SetActive(false);
            IVUtil.ShowPaymentConfirmPopup( false, (c) => { } );
            }
        });
        yield return null;
    }

    public Product[] GetProducts()
    {
        // Call only after OnInitialized has stored the controller.
        return _storeController.products.all;
    }

    public List<IVProductData> GetVelsalioProducts()
    {
        return _googleProducts;
    }

    /// <summary>
    /// Both OnPurchaseFailed overloads do the same thing: hide the progress panel and show a
    /// failure popup.
    /// </summary>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log(" 구매 실패 ");
        IVUtil.GetIVMain()._progressPanels.SetActive(false);
        IVUtil.ShowPaymentConfirmPopup(false, (res) => { });
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureDescription p)
    {
        Debug.Log(" 구매 실패 ");
        IVUtil.GetIVMain()._progressPanels.SetActive(false);
        IVUtil.ShowPaymentConfirmPopup(false, (res) => { });
    }

    /// <summary>
    /// Store initialization failures are ignored, so the controller stays null and IsInitialized
    /// keeps returning false.
    /// </summary>
    void IStoreListener.OnInitializeFailed(InitializationFailureReason error) { }
    void IStoreListener.OnInitializeFailed(InitializationFailureReason error, string message) { }
}
