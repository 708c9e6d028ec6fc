/*
 * Turns JSON strings into store data for in-app purchases. GoogleReceipt unwraps a receipt whose
 * Payload field is itself JSON holding a further JSON string under json, and maps that onto
 * IVGoogleReceiptData. GetProducts reads product entries keyed "0" to "9" and splits them into a
 * Google list and an appstore list by their store name.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Linq;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using BestHTTP;
using UnityEngine.Purchasing.Security;

public static class ConsoleReporter
{
    public static void PrintGooglePlayReceipt(Product product, GooglePlayReceipt google)
    {
    }
}

/// <summary>
/// Fields are filled by matching JSON key names through ToObject; keys absent from the JSON leave
/// the matching field null.
/// </summary>
[System.Serializable]
public class IVGoogleReceiptData
{
    public string productID;
    public string transactionID;
    public string orderID;
    public string packageName;
    public string purchaseToken;
    public string purchaseDate;
    public string purchaseState;
}

[System.Serializable]
public class IVProductData
{
    public string name;
    public int credits;
    public string uuid;
    public string store;
    public bool popular;
    public bool bestprice;
}

public static class CreditJsonHelper {
    /// <summary>
    /// Parses three levels in turn: the outer object, the string under Payload, then the string
    /// under json inside it; a missing key or a non-JSON string at any level throws.
    /// </summary>
    public static IVGoogleReceiptData GoogleReceipt(string json) {
        JObject _j = JObject.Parse(json);

        string _p = (string)_j["Payload"];

        JObject _js = JObject.Parse(_p);

        IVGoogleReceiptData _receipt = (JObject.Parse((string)_js["json"])).ToObject<IVGoogleReceiptData>();

        return _receipt;
    }

    public static void GetProducts(string jsondata, out List<IVProductData> google, out List<IVProductData> appstore)
    {
        JObject o = JObject.Parse(jsondata);

        google = new List<IVProductData>();
        appstore = new List<IVProductData>();

        // Exactly ten entries are read; a missing key from "0" to "9" or a missing field throws,
        // and any entry beyond "9" is ignored.
        for (int i = 0; i < 10; i++)
        {
            IVProductData _p = new IVProductData();
            _p.name = o[string.Format("{0}", i)]["definitionId"].ToString();
            _p.credits = (int)o[string.Format("{0}", i)]["credits"];
            _p.uuid = o[string.Format("{0}", i)]["uuid"].ToString();
            _p.store = o[string.Format("{0}", i)]["store"].ToString();
            _p.popular = (bool)o[string.Format("{0}", i)]["popular"];
            _p.bestprice = (bool)o[string.Format("{0}", i)]["bestprice"];

            // Case-sensitive substring test, so any store value that does not contain Google,
            // including an empty one, goes to the appstore list.
            if(_p.store.Contains("Google"))
            {
                google.Add(_p);
            }
            else
            {
                appstore.Add(_p);
            }
            
        }
    }
}
