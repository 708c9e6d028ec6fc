/*
 * Serializable wallet record whose uuid, type and balance map to same-named JSON keys.
 */
using System;
using Newtonsoft.Json;

namespace VELSALIO.Model
{
    [Serializable]
    public class UserWallet
    {
        [JsonProperty("uuid")]
        public string uuid;
        [JsonProperty("type")]
        public string type;
        [JsonProperty("balance")]
        public int balance;
    }
}
