/*
 * Wraps the game server's REST endpoints. Each endpoint builds a Request whose URL is the
 * configured host plus v1/ and a path, and whose form fields start with client and device details.
 * The endpoint adds its own fields and sends the request with GET, POST or PUT through Http.
 * BestHTTP calls back into HandleHttpResponse, which folds the request state into a Response with
 * a status code and parsed JSON, then invokes the caller's callback in every case. GetHoleJson
 * alone fetches synchronously with UnityWebRequest and returns the body text.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BestHTTP;

using VELSALIO.Model;

namespace VELSALIO.Web {

    public static class Api {
        /// <summary>
        /// A path such as "point/" resolves to IVConfig.WWW_HOST followed by v1/point/, so WWW_HOST
        /// must end with its own slash.
        /// </summary>
        public static string Host { get => IVConfig.WWW_HOST + "v1/"; }

        /// <summary>
        /// Sends GET config/ carrying only the default fields.
        /// </summary>
        public static void GetConfig(Action<Response> callback) {
            var request = new Request($"config/");
            UnityEngine.Debug.Log("IVApi:GetConfig: " + request.url);
            request.Get(callback);
        }

        /// <summary>
        /// Takes the spot URL from IVUtil: the server cube-image path when CubeImage is true,
        /// otherwise the local-network path.
        /// </summary>
        public static string GetHoleJson(string hname,bool CubeImage) {
            string sendUrl;
            if (CubeImage)
            {
                sendUrl = IVUtil.GetSpotPathCube_FromServer(hname);
            }
            else
            {
                sendUrl = IVUtil.GetSpotPathFromLocalNetwork( hname );
            }

            string parsingDate = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
            
            string url = sendUrl;
            // Measured in seconds, which is the unit UnityWebRequest.timeout expects.
            int timeout = 20;

            UnityEngine.Debug.Log("GetHoleJson():"+url);
            // Create a UnityWebRequest object for the GET request
            UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get(url);
            www.timeout = timeout; // Set the timeout value in seconds

            // Send the request and wait for the response
            UnityEngine.Networking.UnityWebRequestAsyncOperation request = www.SendWebRequest();
            // Blocks the calling thread until the request completes, so the method can return the
            // body directly instead of through a callback.
            while (!request.isDone)
            {
                // Wait for the request to complete
            }

            // Check for errors
            if (www.result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError)
            {
                UnityEngine.Debug.LogWarning("GetHoleJson failed: " + sendUrl);
                return "";
            }
            else
            {
                // Successfully retrieved the data
                UnityEngine.Debug.LogWarning("GetHoleJson() succeededed: " + sendUrl);
                // Reached for every result other than a connection error, so a response with an
                // HTTP error status also returns its body text.
                string responseData = www.downloadHandler.text;
                return responseData;
            }
        }

        /// <summary>
        /// Starts from the response's status, or 500 when there is no response, then overrides it
        /// by request state. An error or unparsable body gives 404, a connect timeout gives 506 and
        /// a processing timeout gives 408; an aborted request keeps the starting value. The
        /// callback runs once in every case, so it must not be null.
        /// </summary>
        private static void HandleHttpResponse(HTTPRequest req, HTTPResponse res, Action<Response> callback) {
            var _res = new Response {
                request = req,
                response = res,
                statuscode = (res == null) ? 500 : res.StatusCode
            };

            switch (req.State) {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    if (req.State == HTTPRequestStates.Finished) {
                        try {
                            JObject jsonObj = null;
                            // An empty body leaves data null and keeps the server's status. A body
                            // that is not a JSON object, such as a top-level array [1,2], fails
                            // JObject.Parse and is reported as 404 with data null.
                            if (res.DataAsText != string.Empty) {
                                try {
                                    jsonObj = JObject.Parse(res.DataAsText);
                                }
                                catch {
                                    _res.statuscode = 404;
                                }
                            }

                            _res.data = jsonObj;
                        } catch {
                            UnityEngine.Debug.LogWarning(
                                "Invalid Response! Parsing http response into SMResponse failed: " + req.Uri + "\n" + res.DataAsText);
                        }
                    } else {
                        UnityEngine.Debug.LogWarning(
                            $"Request({req.Uri.AbsoluteUri}) finished Successfully, but the server sent on error. Status Code: {res.StatusCode}-{res.Message} Message: {res.DataAsText}");
                        _res.data = JObject.Parse(res.DataAsText);
                    }
                    break;

                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case HTTPRequestStates.Error:
                    UnityEngine.Debug
                        .LogWarning("Request Finished with Error!: " + (req.Exception != null ? req.Exception.Message + "\n" + req.Exception.StackTrace : "No Exception"));
                    // The status is set to 404 whatever the response held.
                    _res.statuscode = 404;
                    break;

                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    UnityEngine.Debug.LogWarning("Request Aborted!");
                    break;

                // ConnectionTimedOut: The request doesn't finished in the given time span (HTTPRequest's ConnectTimeout).
                case HTTPRequestStates.ConnectionTimedOut:
                    // The two timeouts get different codes: 506 when no connection was made in
                    // time, 408 when the server stopped sending.
                    _res.statuscode = 506;
                    UnityEngine.Debug.LogWarning("Connection Timed Out!");
                    break;

                // TimedOut: The request finished in the given time span (HTTPRequest's ConnectTimeout), but the server(or proxy)
                // doesn't sent any data in the given time span (HTTPRequest's Timeout).
                case HTTPRequestStates.TimedOut:
                    _res.statuscode = 408;
                    UnityEngine.Debug.LogWarning("Procession the request Timed Out!");
                    break;

                default:
                    UnityEngine.Debug.LogWarning("(HandleHttpResponse): Not defined error!:"+req.State.ToString()+":"+req.Uri?.ToString());
                    break;
            }

            callback(_res);
        }

        #region internal operation

        /// <summary>
        /// Every request starts with these client version, SSL type and device fields.
        /// </summary>
        static Dictionary<string, string> GetDefaultFields(string user) {
            var dict = new Dictionary<string, string>();
            dict.Add("clientver", UnityEngine.Application.version);
            dict.Add("clientuuid", "");
            dict.Add("clientssl", IVAES.getSSLType());

            dict.Add("devicetype", UnityEngine.SystemInfo.deviceType.ToString());
            dict.Add("devicemodel", UnityEngine.SystemInfo.deviceModel);

            dict.Add("deviceosfamily", UnityEngine.SystemInfo.operatingSystemFamily.ToString());
            dict.Add("deviceos", UnityEngine.SystemInfo.operatingSystem);

            dict.Add("deviceuuid", UnityEngine.SystemInfo.deviceUniqueIdentifier);
            dict.Add("devicename", UnityEngine.SystemInfo.deviceName);

            return dict;
        }
        #endregion

        #region Common
        /// <summary>
        /// Sends the password as IVUtil.SHA256Hash of the input rather than as typed. Register,
        /// UpdateUserPassword and UpdateUserEmail hash it the same way.
        /// </summary>
        public static void Login(string username, string password, Action<Response> callback) {
            var request = new Request("auth/signin/") {
                fields = {
                    ["username"] = username,
                    ["password"] = IVUtil.SHA256Hash(password),
                }
            };

            request.Post(callback);
        }
        public static void Logout(string username, Action<Response> callback) {
            var request = new Request("auth/signout/") {
                fields = {
                    ["username"] = username,
                }
            };

            request.Post(callback);
        }

        public static void Register(string username, string password, string email, Action<Response> callback) {
            var request = new Request("user/") {
                fields = {
                    ["username"] = username,
                    ["password"] = IVUtil.SHA256Hash(password),
                    ["email"] = email
                }
            };

            request.Post(callback);
        }

        /// <summary>
        /// FindID and FindPW post lookups by email, or by username and email. The outcome comes
        /// back only through the callback's status and data.
        /// </summary>
        public static void FindID(string email, Action<Response> callback) {
            var request = new Request("idInquiry/") {
                fields = {
                    ["email"] = email,
                }
            };

            request.Post(callback);
        }

        public static void FindPW(string username, string email, Action<Response> callback) {
            var request = new Request("pwInquiry/") {
                fields = {
                    ["username"] = username,
                    ["email"] = email,
                }
            };

            request.Post(callback);
        }


        public static void ExistID(string id, Action<Response> callback) {
            var request = new Request("usernameCheck/") {
                fields = {
                    ["username"] = id,
                }
            };

            request.Post(callback);
        }


        #endregion

        #region Account
        public static void GetPoint(string uuid, Action<Response> callback) {
            var request = new Request("point/") {
                fields = {
                    ["uuid"] = uuid,
                }
            };

            request.Get(callback);
        }

        public static void SetPoint(string uuid, string reason, string point, Action<Response> callback) {
            var request = new Request("point/") {
                fields = {
                    ["uuid"] = uuid,
                    ["reason"] = reason,
                    ["number"] = point
                }
            };

            request.Post(callback);
        }

        public static void SetReceipt(string uuid, string reason, string point, Action<Response> callback) {
            var request = new Request("point/") {
                fields = {
                    ["uuid"] = uuid,
                    ["reason"] = reason,
                    ["number"] = point
                }
            };

            request.Post(callback);
        }

        public static void PostReceipt(string uuid, string product, string receipt, Action<Response> callback) {
            var request = new Request("receipt/") {
                fields = {
                    ["uuid"] = uuid,
                    ["product"] = product,
                    ["receipt"] = receipt
                }
            };

            request.Post(callback);
        }
        #endregion

        #region IAP
        public static void GetIAPData(Action<Response> callback) {
            var request = new Request("iap/");
            request.Get(callback);
        }

        /// <summary>
        /// Writes detail as a flat JSON-style object; for example, key sku with value x1 gives
        /// {"sku": "x1"}. Each pair is appended with a trailing comma and space, and the last two
        /// characters are trimmed before the closing brace, so detail needs at least one entry.
        /// </summary>
        public static void Purchase(string userUuid, string productUuid, string receiptId, Dictionary<string, string> detail, Action<Response> callback) {
            var request = new Request("purchase/");
            request.fields["userUuid"] = userUuid;
            request.fields["productUuid"] = productUuid;
            request.fields["receiptId"] = receiptId;

            var sb = new StringBuilder();
            sb.Append("{");
            foreach (var item in detail) {
                sb.Append("\"" + item.Key + "\": \"" + item.Value + "\", ");
            }
            sb.Remove(sb.Length - 2, 2);
            sb.Append("}");
            request.fields["detail"] = sb.ToString();

            request.Post(callback);
        }
        #endregion

        #region JOLF
        /// <summary>
        /// The coupon, wallet and credit calls identify both the user and the device serial number.
        /// </summary>
        public static void CouponRegister(string userUuid, string deviceSerialNumber, string couponSerialNumber, Action<Response> callback) {
            var request = new Request("coupon/register/") {
                fields = {
                    ["userUuid"] = userUuid,
                    ["deviceSerialNumber"] = deviceSerialNumber,
                    ["couponSerialNumber"] = couponSerialNumber
                }
            };

            request.Post(callback);
        }

        public static void GetWallet(string userUuid, string deviceSerialNumber, Action<Response> callback) {
            var request = new Request("wallet") {
                fields = {
                    ["userUuid"] = userUuid,
                    ["deviceSerialNumber"] = deviceSerialNumber
                }
            };

            request.Get(callback);
        }

        /// <summary>
        /// amount arrives as a string, so the caller formats it; EarnPoint converts its int itself.
        /// </summary>
        public static void UseCredit(string reason, string type, string amount, string userUuid, string deviceSerialNumber, Action<Response> callback) {
            var request = new Request("credit/use/") {
                fields = {
                    ["reason"] = reason,
                    ["type"] = type,
                    ["amount"] = amount,
                    ["userUuid"] = userUuid,
                    ["deviceSerialNumber"] = deviceSerialNumber
                }
            };

            request.Post(callback);
        }


        #endregion


        #region User

        /// <summary>
        /// Hashes both the current and the new password before the PUT to user/.
        /// </summary>
        public static void UpdateUserPassword(string uuid, string password, string new_password, Action<Response> callback) {
            var request = new Request("user/") {
                fields = {
                    ["uuid"] = uuid,
                    ["password"] = IVUtil.SHA256Hash(password),
                    ["new_password"] = IVUtil.SHA256Hash(new_password),
                }
            };

            request.Put(callback);
        }


        public static void UpdateUserNickname(string nickname, Action<Response> callback) {
            // Sends the full profile from the Me singleton, with only the nickname taken from the
            // argument. Me's own nickname is not changed here.
            var request = new Request("profile/") {
                fields = {
                    ["userUuid"] = Me.Instance._user.uuid,
                    ["nickname"] = nickname,
                    ["email"] = Me.Instance._user.email,
                    ["emoji"] = Me.Instance._user.profile.emoji,
                    ["teePosition"] = Me.Instance._user.profile.teePosition,
                    ["difficulty"] = Me.Instance._user.profile.difficulty,
                    ["handed"] = Me.Instance._user.profile.handed,
                    ["settings"] = JsonConvert.SerializeObject(Me.Instance._user.profile.Settings)
                }
            };

            request.Put(callback);
        }


        /// <summary>
        /// Requires the current password, hashed, alongside the new email.
        /// </summary>
        public static void UpdateUserEmail(string uuid, string password, string email, Action<Response> callback) {
            var request = new Request("user/") {
                fields = {
                    ["uuid"] = uuid,
                    ["password"] = IVUtil.SHA256Hash(password),
                    ["email"] = email
                }
            };

            request.Put(callback);
        }

        /// <summary>
        /// Skipped without sending when no user is logged in or in test mode. A null callback is
        /// replaced with an empty one because HandleHttpResponse invokes it unconditionally.
        /// </summary>
        public static void UploadUserActivity(string userUuid, IVUserActivityManager.IVUserActivity log, Action<Response> callback = null) {
            if (!Me.Instance.IsLogin) {
                return;
            }

            var request = new Request("activity/");

            request.fields["uuid"] = userUuid;
            request.fields["content"] = JsonConvert.SerializeObject(log);

            if (callback == null) {
                callback = delegate (Response res) {
                };
            }

            if (IVConfig.TEST_MODE) {
                return;
            }
            request.Post(callback);
        }
        #endregion


        #region TEST
        public static void updateUser(string social_tag, string social_id, string tag, string value, Action<Response> callback) {
            UnityEngine.Debug.Log("updateUser:" + social_tag + "," + social_id + "/" + tag + ":" + value);
            // The caller-chosen tag becomes a field name. A tag equal to social_tag, social_id or
            // a default field such as clientver overwrites that value, because indexer
            // initialisers assign rather than add.
            var request = new Request("user/update.php", IVConfig.IV_TOKEN_PREFIX + social_tag + social_id) {
                fields = {
                    ["social_tag"] = social_tag,
                    ["social_id"] = social_id,
                    [tag] = value
                }
            };

            request.Post(callback);
        }

        public static void updatePW(string social_tag, string social_id, string user_password, Action<Response> callback) {
            UnityEngine.Debug.Log("updatePW:" + social_tag + "," + social_id);
            var request = new Request("auth/updatePW.php", IVConfig.IV_TOKEN_PREFIX + social_tag + social_id) {
                fields = {
                    ["social_tag"] = social_tag,
                    ["social_id"] = social_id,
                    ["user_password"] = user_password
                }
            };

            request.Post(callback);
        }

        public static void ExistNick(string user_nickname, Action<Response> callback) {
            var request = new Request("auth/existNick.php") {
                fields = {
                    ["user_nickname"] = user_nickname,
                }
            };

            request.Post(callback);
        }

        public static void ExistEmail(string email, Action<Response> callback) {
            var request = new Request("emailCheck/") {
                fields = {
                    ["email"] = email,
                }
            };

            request.Post(callback);
        }
        #endregion


        #region Profile API

        /// <summary>
        /// Sends GET user/ with the uuid field; the profile comes back as JSON in Response.data.
        /// </summary>
        public static void GetUserProfile(string uuid, Action<Response> callback) {
            var request = new Request("user/") {
                fields = {
                    ["uuid"] = uuid,
                }
            };

            request.Get(callback);
        }

        /// <summary>
        /// Serialises Settings back into profile.settings first, so the stored string matches the
        /// cached object. With no settings this becomes "null", which the Settings getter will not
        /// parse again.
        /// </summary>
        public static void UpdateUserSetting(User user, Action<Response> callback) {
            var request = new Request("profile/") {
                fields = {
                    ["userUuid"] = user.uuid,
                    ["nickname"] = user.profile.nickname,
                    ["emoji"] = user.profile.emoji,
                    ["teePosition"] = user.profile.teePosition,
                    ["difficulty"] = user.profile.difficulty,
                    ["handed"] = user.profile.handed,
                }
            };

            user.profile.settings = JsonConvert.SerializeObject(user.profile.Settings);
            request.fields["settings"] = user.profile.settings;

            request.Put(callback);
        }

        /// <summary>
        /// amount is sent as its decimal string, so 50 becomes "50".
        /// </summary>
        public static void EarnPoint(User user, string reason, int amount, Action<Response> callback) {
            var request = new Request("point/earn") {
                fields = {
                    ["userUuid"] = user.uuid,
                    ["reason"] = reason,
                    ["amount"] = amount.ToString()
                }
            };


            request.Post(callback);
        }

        #endregion

        #region Wrapper


        /// <summary>
        /// Carries the raw BestHTTP objects alongside the derived status and parsed JSON. ToString
        /// falls back to the type name when no response arrived.
        /// </summary>
        public class Response {
            public HTTPRequest request;
            public HTTPResponse response;
            public JObject data;
            public int statuscode;

            public override string ToString() {
                if (response != null) {
                    return response.DataAsText;
                }

                return base.ToString();
            }
        }
        #endregion

        public class Request {
            public readonly string url;
            public readonly Dictionary<string, string> fields;

            /// <summary>
            /// fields is readonly but the dictionary is not. The fields = { [...] = ... }
            /// initialisers above therefore fill this prefilled dictionary rather than replace it,
            /// and endpoint keys overwrite any default of the same name.
            /// </summary>
            public Request(string url, string user = "") {
                this.url = Host + url;
                this.fields = GetDefaultFields(user);
            }

            #region GET,POST

            /// <summary>
            /// Routes BestHTTP's completion into HandleHttpResponse, so callers receive an
            /// Api.Response instead of the raw request and response.
            /// </summary>
            public void Send(HTTPMethods method, Action<Response> callback) {
                Http.Request(url
                    , method
                    , fields
                    , (req, res) => HandleHttpResponse(req, res, callback));
            }
            public void Get(Action<Response> callback) {
                Send(HTTPMethods.Get, callback);
            }

            public void Post(Action<Response> callback) {
                Send(HTTPMethods.Post, callback);
            }

            public void Put(Action<Response> callback) {
                Send(HTTPMethods.Put, callback);
            }

            #endregion
        }
    }
}
