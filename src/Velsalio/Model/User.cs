/*
 * Holds one account as exchanged with the server in JSON, plus local balance and wallet-id fields.
 * It can push its own profile back through Api.UpdateUserSetting.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using VELSALIO.Web;
namespace VELSALIO.Model
{
    public class User
    {
        // must be set
        [JsonProperty("uuid")]
        public string uuid;

        [JsonProperty("deviceUuids")]
        public string[] deviceUuids;

        [JsonProperty("username")]
        public string username;
        [JsonProperty("email")]
        public string email;
        [JsonProperty("authenticated")]
        public bool authenticated;
        [JsonProperty("profile")]
        public UserProfile profile { get; set; }
        [JsonProperty("wallets")]
        public UserWallet[] wallets;

        public int creditBalance;
        public int device_creditBalance;
        public int pointBalance;

        public string creditUuid;
        public string deviceUuid;
        public string pointUuid;


        public override string ToString() {
            return JsonConvert.SerializeObject(this);
        }


        /// <summary>
        /// Starts with empty arrays and a default profile, so code reading deviceUuids, wallets or
        /// profile fields on a fresh guest does not meet null.
        /// </summary>
        public User(string uuid="", string username = "Guest", string email = "", bool authenticated = false)
        {
            this.uuid = uuid;
            this.username = username;
            this.email = email;
            this.authenticated = authenticated;

            deviceUuids = new string[0];
            profile = new UserProfile();
            wallets = new UserWallet[0];
        }

        /// <summary>
        /// Fire-and-forget: the result is only logged, using the same 20/30 substring test as
        /// Me.EarnPoint. Nothing is retried or reported back to the caller.
        /// </summary>
        public void UpdateUserProfile() {
            Api.UpdateUserSetting(this, delegate (Api.Response res) {
                
                if (res != null) {
                    if (res.statuscode.ToString().Contains("20") || res.statuscode.ToString().Contains("30")) {
                        Debug.Log("@[UserProfile] :: UpdateUserProfile Complete !!!! "); 
                    }  else {
                        Debug.Log("@[UserProfile] :: UpdateUserProfile Fail // Server error code : " + res.statuscode.ToString());
                    }
                }
                else {
                    Debug.Log("@[UserProfile] :: UpdateUserProfile Fail // res is null ");
                }
                
            });
        }

    }
}
