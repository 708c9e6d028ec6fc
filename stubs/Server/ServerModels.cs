// Stand-in only: the records held in memory by the stand-in of the game's web API
// (StandIn.Server.WebServer): accounts with profile and wallets, coupons, purchases, activity
// posts, mails the server would have sent, and the log of requests it answered.
using System.Collections.Generic;

namespace StandIn.Server
{
    public sealed class ServerUser
    {
        public string Uuid;
        public string Username;
        /// <summary>Lower-case hex SHA-256 of the password, as the client sends it.</summary>
        public string PasswordHash;
        public string Email;
        public bool EmailVerified;
        public string ProfileUuid;
        public string Nickname;
        public string Emoji = "Guest";
        public string Handed = "Right";
        public string Difficulty = "Amateur";
        public string TeePosition = "Front";
        /// <summary>The settings JSON string the client stores in the profile ("" until the client uploads it).</summary>
        public string Settings = "";
        public string CreditWalletUuid;
        public int Credit;
        public string PointWalletUuid;
        public int Points;
        public List<string> Devices = new List<string>();
        public bool SignedIn;

        public ServerUser Clone()
        {
            var c = (ServerUser)MemberwiseClone();
            c.Devices = new List<string>(Devices);
            return c;
        }
    }

    public sealed class ServerCoupon
    {
        public string Code;
        public int Credits;
        /// <summary>When set, the coupon can only be registered on this device serial number (else 408).</summary>
        public string OnlyForDevice;
        public string RegisteredDevice;
    }

    public sealed class PurchaseRecord
    {
        public string UserUuid;
        public string ReceiptId;
        public int Credits;
        public bool Accepted;
    }

    public sealed class ActivityPost
    {
        public string UserUuid;
        /// <summary>The "activity" member of the content (e.g. "Login"), or null.</summary>
        public string Activity;
        /// <summary>The JSON text of the activity record as posted.</summary>
        public string Content;
    }

    public sealed class SentMail
    {
        public string Subject;
        public string Body;
    }

    public sealed class ServerRequest
    {
        public string Path;
        public string Host;
        public Dictionary<string, string> Fields;
    }
}
