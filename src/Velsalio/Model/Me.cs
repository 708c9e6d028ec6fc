/*
 * Keeps the signed-in user's data in one singleton and turns every property write into a change
 * notification. Setters store the value in the wrapped User and raise _changeEventDelegate with a
 * tag. Profile fields also push the value into the game settings through IVUtil. The default
 * handler, ChageEvent, uploads the whole profile for most tags once a non-guest user is logged in.
 * Login copies server data in through Update before setting IsLogin, so the writes made during a
 * first login are not uploaded back.
 */
using VELSALIO.Web;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace VELSALIO.Model {
    public class Me : SingletonInstance<Me> {
        public User _user;
        private bool _guest;
        private bool _isLogin;
        private bool _isDeviceMatching;

        /// <summary>
        /// Each setter raises its tag through the delegate, so while a non-guest user is logged in,
        /// every single assignment triggers a profile upload, including each one Update makes.
        /// UserName raises the tag "Name", not "UserName".
        /// </summary>
        public string Uuid { get => _user.uuid; set { _user.uuid = value; _changeEventDelegate("Uuid", value); } }
        public string[] DeviceUuids { get => _user.deviceUuids; set { _user.deviceUuids = value; _changeEventDelegate("DeviceUuids", value); } }
        public string UserName { get => _user.username; set { _user.username = value; _changeEventDelegate("Name", value); } }
        public string Email { get => _user.email; set { _user.email = value; _changeEventDelegate("Email", value); } }
        public bool Authenticated {
            get => _user.authenticated;
            set {
                _user.authenticated = value;
                _changeEventDelegate("Authenticated", value);
            }
        }

        /// <summary>
        /// Nickname and Emoji read and write the current profile object, which Update later
        /// replaces wholesale.
        /// </summary>
        public string Nickname { get => _user.profile.nickname; set { _user.profile.nickname = value; _changeEventDelegate("Nickname", value); IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Player__p1, value); } }
        public string Emoji { get => _user.profile.emoji; set { _user.profile.emoji = value; _changeEventDelegate("Emoji", value); IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Emoji__p1, value); } }

        /// <summary>
        /// The rank and play-time properties store nothing: their getters return fixed placeholders
        /// and their setters only raise the tag.
        /// </summary>
        public string Rank {
            get => "-";
            set {
                _changeEventDelegate("Rank", value);
            }
        }

        public string Rank_Yearly {
            get => "-";
            set {
                _changeEventDelegate("Rank_Yearly", value);
            }
        }

        public string Rank_Monthly {
            get => "-";
            set {
                _changeEventDelegate("Rank_Monthly", value);
            }
        }

        public int Play_Time {
            get => 0;
            set {
                _changeEventDelegate("Play_Time", value);
            }
        }

        public string Distance_By_Club {
            get => _user.profile.Settings.distance_by_club;
            set { _user.profile.Settings.distance_by_club = value; _changeEventDelegate("Distance_By_Club", value);IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_by_Club, value); }
        }

        /// <summary>
        /// Stored as a string in the profile and exposed as an int. Left is 1; any other string
        /// reads as 0 and is written back as Right.
        /// </summary>
        public int Handed {
            get => _user.profile.HandedToInt(_user.profile.handed);
            set { _user.profile.handed = _user.profile.HandedToString(value); _changeEventDelegate("Handed", value); IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Handed, value); }
        }
        public int Level {
            get => _user.profile.LevelToInt(_user.profile.difficulty);
            set {
                _user.profile.difficulty = _user.profile.LevelToString(value);
                _changeEventDelegate("Level", value);
                IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Level__p1, value);
            }
        }

        public int Tee {
            get => _user.profile.TeeToInt(_user.profile.teePosition);
            set {
                _user.profile.teePosition = _user.profile.TeeToString(value);
                _changeEventDelegate("Tee", value);
                IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Tee__p1, value);
            }
        }

        /// <summary>
        /// Negative balances are clamped to zero, so setting -5 stores and reports 0.
        /// </summary>
        public int CreditBalance {
            get => _user.creditBalance;
            set {
                if (value < 0) { value = 0; }
                _user.creditBalance = value;
                _changeEventDelegate("CreditBalance", value);
            }
        }

        public int Device_CreditBalance {
            get => _user.device_creditBalance;
            set {
                if (value < 0) { value = 0; }
                _user.device_creditBalance = value;

                _changeEventDelegate("Device_CreditBalance", value);
            }
        }


        public int PointBalance {
            get => _user.pointBalance;
            set {
                if (value < 0) { value = 0; }
                _user.pointBalance = value;
                _changeEventDelegate("PointBalance", value);
            }
        }

        public UserSettings Settings { get => _user.profile.Settings; }

        public bool Guest => _guest;
        public bool IsLogin {
            get => _isLogin;
            set {
                _isLogin = value;
                _changeEventDelegate("IsLogin", value);
            }
        }

        public bool IsDeviceMatching {
            get => _isDeviceMatching;
            set {
                _isDeviceMatching = value;
                _changeEventDelegate("IsDeviceMatching", value);
            }
        }

        public override string ToString() {
            return JsonConvert.SerializeObject(this);
        }


        protected Me() {
            // Initialize with Guest User Info by Default
            _user = new User( "", "Guest", "", false);
        }

        /// <summary>
        /// Assigns every value through the setters, so each one raises its tag and the game
        /// settings follow. The int conversions normalise unknown strings; for example, difficulty
        /// "Expert" reaches the game settings as level 1. The profile reference is swapped
        /// afterwards, so Settings then comes from the incoming profile. Wallets are matched by a
        /// substring of their type, and when several match, the last one wins.
        /// </summary>
        public void Update(User user) {
            Uuid = user.uuid;
            DeviceUuids = user.deviceUuids;
            UserName = user.username;
            Email = user.email;
            Authenticated = user.authenticated;

            Nickname = user.profile.nickname;
            Emoji = user.profile.emoji;

            Handed = user.profile.HandedToInt(user.profile.handed);
            Level = user.profile.LevelToInt(user.profile.difficulty);
            Tee = user.profile.TeeToInt(user.profile.teePosition);

            _user.profile = user.profile;

            _user.wallets = user.wallets;

            // A wallet whose type contains both Credit and Point is counted only as credit.
            foreach (UserWallet wallet in _user.wallets) {
                if (wallet.type.Contains("Credit")) {
                    CreditBalance = wallet.balance;
                    _user.creditUuid = wallet.uuid;
                }
                else if (wallet.type.Contains("Point")) {
                    PointBalance = wallet.balance;
                    _user.pointUuid = wallet.uuid;
                }
            }
        }

        /// <summary>
        /// If the profile brings a settings string that can be parsed, those settings are applied
        /// to the game. Otherwise default settings are set up, captured into a new UserSettings and
        /// uploaded.
        /// </summary>
        public void Login(User user) {
            Update(user);

            if (_user.profile.Settings != null) {
                _user.profile.Settings.SetGameSetting();
            }
            else {
                IVUtil.DbSettingDataSetup();
                _user.profile.SetCurrentGameSetting();
                Me.Instance._user.UpdateUserProfile();
            }


            // IsLogin is set last so that the notifications raised by Update above are not
            // uploaded, unless a session was already active.
            _guest = false;
            IsLogin = true;
        }

        public void Login(string jsonData) {
            // Parsing User Data
            User user = JsonConvert.DeserializeObject<User>(jsonData);
            Login(user);
        }

        /// <summary>
        /// Replacing _user directly raises no property tags, so listeners hear only IsLogin.
        /// </summary>
        public void LogOut() {
            IsLogin = false;
            _guest = false;
            _user = new User("", "Guest", "", false);
        }

        public void GuestLogin() {
            // Login As a Guest
            _guest = true;
            IsLogin = false;
            // Re-applies the current values through the setters so the game settings receive them.
            // Because IsLogin is false, nothing is uploaded.
            Update(_user);
            IVUtil.DbSettingDataSetup();
        }


        /// <summary>
        /// The local point balance rises only after the server answers. A status counts as success
        /// when its decimal text contains 20 or 30, so 200 and 302 pass, while 404, 408 and the 500
        /// used for a missing response do not.
        /// </summary>
        public void EarnPoint(string reason, int amount) {
            Web.Api.EarnPoint(_user, reason, amount, delegate (Web.Api.Response res) {
                if (res != null) {
                    if (res.statuscode.ToString().Contains("20")|| res.statuscode.ToString().Contains("30")) {
                        Debug.Log("@[EarnPoint] :: EarnPoint Complete !!!! ");
                        PointBalance += amount;
                    } else {
                        Debug.Log("@[EarnPoint] :: EarnPoint Fail // Server error code : "+ res.statuscode.ToString());
                    }
                } else {
                    Debug.Log("@[EarnPoint] :: EarnPoint Fail // res is null ");
                }
            });
        }


        #region Events

        public delegate void ChangeEventDelegate(string tag, object data);

        /// <summary>
        /// A public multicast delegate: other code can add handlers with +=. Reassigning the field
        /// drops ChageEvent, and with it the automatic profile upload.
        /// </summary>
        public ChangeEventDelegate _changeEventDelegate = new ChangeEventDelegate(ChageEvent);

        static void ChageEvent(string tag, object data) {

            // Login state and balances are excluded, so changing them never uploads the profile.
            if (tag == "IsLogin" || tag == "PointBalance" || tag == "CreditBalance" || tag == "Device_CreditBalance") {
                return;
            }

            if (Me.Instance.IsLogin) {
                if (!Me.Instance.Guest) {
                    Me.Instance._user.UpdateUserProfile();
                }
            }
        }
        #endregion
    }
}
