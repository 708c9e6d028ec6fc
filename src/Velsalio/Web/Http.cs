/*
 * Builds a BestHTTP request from a URL, a method and a field dictionary, with the fields
 * URL-encoded as a form, and sends it at once. The completion callback runs when BestHTTP
 * finishes. Get and Post are shorthands for Request.
 */
using System;
using System.Collections.Generic;
using BestHTTP;

namespace VELSALIO.Web {

    public static class Http {
        public static void Request(string url, HTTPMethods method, IDictionary<string, string>fields, OnRequestFinishedDelegate callback, bool encrypt=true) {
            HTTPRequest httpRequest = new HTTPRequest(new Uri(url), callback);
        
            httpRequest.MethodType = method;
            httpRequest.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
            // A null dictionary sends a request with no form fields.
            if(fields != null) {
                foreach(KeyValuePair<string, string> pair in fields) {
                    httpRequest.AddField(pair.Key, pair.Value);
                }
            }
            
            // The same IVConfig value, in seconds, limits both the connection and the whole
            // request. HandleHttpResponse reports these two timeouts as 506 and 408.
            httpRequest.ConnectTimeout = TimeSpan.FromSeconds( IVConfig.IV_TIMEOUT_BESTHTTP );
            httpRequest.Timeout = TimeSpan.FromSeconds( IVConfig.IV_TIMEOUT_BESTHTTP );
            
                httpRequest.Send();
           
        }

        public static void Get(string url, IDictionary<string, string>fields, OnRequestFinishedDelegate callback, bool encrypt=true) {
            Request(url, HTTPMethods.Get, fields, callback, encrypt);
        }

        public static void Post(string url, IDictionary<string, string>fields, OnRequestFinishedDelegate callback, bool encrypt=true) {
            
            Request( url, HTTPMethods.Post, fields, callback, encrypt );
        }
    }
}
