using System;
using System.IO;
using System.Linq;
using StandIn.Player;
using UnityEngine;
using UnityEngine.StandIn;
using VELSALIO;
using VELSALIO.Model;
using Xunit;

namespace Program.Tests
{
    /// <summary>Accounts over the web API, driven through the popups as a user types and clicks.</summary>
    public class AccountTests : GameTest
    {
        /// <summary>
        /// This is the same password User uses, so the accounts from NewUser accept SignIn's
        /// default argument.
        /// </summary>
        const string Password = User.Password;

        /// <summary>
        /// verified false gives an account whose e-mail is unverified; the login test uses it to
        /// get the 613 refusal.
        /// </summary>
        static string NewUser(bool verified = true) => User.NewAccount(verified: verified);

        /// <summary>The intro makes the database as the game does at start, then the main menu opens the login popup.</summary>
        static IVLoginPopup OpenMain()
        {
            OpenMainMenu();
            return Find<IVLoginPopup>();
        }

        static void SignIn(string name, string password = Password)
        {
            // The menu is opened only when no login popup is showing. After SignOut the login
            // popup is already up, so signing in again does not reopen the menu.
            if (Find<IVLoginPopup>() == null) OpenMain();
            User.SignIn(name, password);
        }

        static void Type(IVInputfieldTemplate field, string text) => User.Type(field, text);

        /// <summary>Waits for the server's answer to a field check (the field leaves the yellow "checking" state).</summary>
        static string Checked(IVInputfieldTemplate field)
        {
            // This relies on the field being yellow while its check is pending. If the field never
            // turns yellow, the wait ends at once and the current description is returned. The 10f
            // is the limit passed to RunUntil.
            RunUntil(() => field._filed.color != IVUtil.IV_COLOR_YELLO, 10f, "the server check");
            return field._description.text;
        }

        static T Opened<T>() where T : UnityEngine.Object
        {
            // Once the popup exists, two more frames run before it is used. Find is then called
            // again, so the object returned is the one present after those frames.
            RunUntil(() => Find<T>() != null, 10f, typeof(T).Name);
            Frames.Step(2);
            return Find<T>();
        }

        /// <summary>A serialized private field of a component, as the authored prefab wired it.</summary>
        static T F<T>(object o, string field) =>
            (T)o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);

        /// <summary>
        /// Only requests whose path contains the given text and whose form fields hold a matching
        /// "username" are counted. Requests without fields are skipped, which lets a test prove
        /// that nothing was sent.
        /// </summary>
        static int Requests(string path, string user) =>
            Host.Server.GetRequestLog().Count(r => r.Path.Contains(path) && r.Fields != null && r.Fields.TryGetValue("username", out var u) && u == user);

        [Fact]
        public void LoginLoadsProfileAndWalletsAndRemembersTheId()
        {
            string name = NewUser();
            // The credit is set on the server before sign-in, so 25 must come back through the
            // wallet load. It then shows as the text "25" in the first credit label.
            Host.Server.SetUserCredit(name, 25);
            SignIn(name);
            Assert.Equal(name, Me.Instance.UserName);
            Assert.Equal(25, Me.Instance.CreditBalance);
            Assert.Equal("25", IVUtil.GetIVMain()._creditUI[0].text);
            Assert.True(IVUtil.GetIVMain()._creditButton.gameObject.activeSelf);
            Assert.True(Host.Server.GetUser(name).SignedIn);
            // The signed-in ID is kept in PlayerPrefs under "userID".
            Assert.Equal(name, PlayerPrefs.GetString("userID"));
        }

        [Fact]
        public void LoginRefusesEmptyFieldsWrongPasswordAndUnverifiedEmail()
        {
            string name = NewUser(), unverified = NewUser(verified: false);
            var popup = OpenMain();
            // Each attempt types both fields, clicks, and steps one frame. It then waits for the
            // login button to become interactable again, and that marks the end of the attempt.
            string Attempt(string id, string password)
            {
                Type(popup._idInputTPL, id);
                Type(popup._pwInputTPL, password);
                popup._loginButton.onClick.Invoke();
                Frames.Step();
                RunUntil(() => popup._loginButton.interactable, 10f, "the login attempts");
                return popup._bodyText.text;
            }

            // An empty password is refused before any request goes out, which the zero count
            // confirms.
            Assert.Equal("The ID or password is wrong.", Attempt(name, ""));
            Assert.Equal(0, Requests("auth/signin", name));
            Assert.Equal("The ID or password is wrong. (611)", Attempt(name, "password2"));
            // After one wrong-password attempt the log holds three sign-in requests for this user,
            // so that single click produced three of them.
            Assert.Equal(3, Requests("auth/signin", name));
            // An unverified account is refused with code 613. The user stays signed out and the
            // popup stays open.
            Assert.Equal("Your e-mail address is not verified yet. (613)", Attempt(unverified, Password));
            Assert.False(Me.Instance.IsLogin);
            Assert.NotNull(Find<IVLoginPopup>());
        }

        [Fact]
        public void GuestLoginHidesCreditAndLocksTheGameButton()
        {
            OpenMain()._guestButton.onClick.Invoke();
            // The guest button closes the login popup rather than leaving it open.
            RunUntil(() => Find<IVLoginPopup>() == null, 5f, "the popup to close");
            var main = IVUtil.GetIVMain();
            Assert.True(Me.Instance.Guest);
            Assert.False(Me.Instance.IsLogin);
            Assert.False(main._creditButton.gameObject.activeSelf);
            Assert.False(main._gameButton.interactable);
            main._myAccountButton.onClick.Invoke();
            Frames.Step(2);
            var page = Find<IVUsersettings>();
            // The section buttons and texts are private arrays, read by reflection. As a guest,
            // every section is locked and every section text shows "-".
            Assert.All(F<CanvasGroup[]>(page, "_sectionButtons"), s => Assert.False(s.interactable));
            Assert.All(F<TMPro.TMP_Text[]>(page, "_sectionTexts"), t => Assert.Equal("-", t.text));
        }

        [Fact]
        public void LogoutEndsTheSessionPostsItAndShowsTheLoginPopupWithTheRememberedId()
        {
            string name = NewUser();
            SignIn(name);
            // The UUID is captured while still signed in, so the logout activity can be matched to
            // this session afterwards.
            string uuid = Me.Instance.Uuid;
            IVUtil.GetIVMain()._logOutButton.onClick.Invoke();
            Opened<IVConfirmPopup>()._rightButton.onClick.Invoke();
            RunUntil(() => !Me.Instance.IsLogin && Find<IVLoginPopup>() != null, 10f, "the logout");
            Frames.Step(2);
            Assert.False(Host.Server.GetUser(name).SignedIn);
            // The login popup reopens with the remembered ID already in its field.
            Assert.Equal(name, Find<IVLoginPopup>()._idInputTPL._inputField.text);
            // The sign-out is posted while the session still stands, with the region that the start chose.
            GameTest.Wait(() => Host.Server.GetActivityPosts().Any(a => a.UserUuid == uuid && a.Activity == "Logout"), "the logout activity");
            // Single requires exactly one Logout post for this UUID. Its JSON content must name
            // one of the three regions.
            Assert.Matches("\"server location\":\"(USA|Europe|Asia)\"", Host.Server.GetActivityPosts().Single(a => a.UserUuid == uuid && a.Activity == "Logout").Content);
        }

        [Fact]
        public void SignupChecksEachFieldAndRegistersAnAccountThatCanSignIn()
        {
            string taken = NewUser();
            var login = OpenMain();
            login._createButton.onClick.Invoke();
            var signup = Opened<IVSignupPopup>();

            Type(signup._idInputTPL, "ab");
            // The length rule is checked locally, so the text is there at once. The taken-ID
            // message that follows needs Checked to wait for the server.
            Assert.Equal("Use 4 to 20 letters and digits.", signup._idInputTPL._description.text);
            Type(signup._idInputTPL, taken);
            Assert.Equal("This ID is already taken.", Checked(signup._idInputTPL));
            Type(signup._pwInputTPL, "short");
            Assert.Equal("Use at least 8 characters.", signup._pwInputTPL._description.text);
            Type(signup._pwInputTPL, Password);
            Type(signup._pwconfirmInputTPL, "password2");
            Assert.Equal("Check the password.", signup._pwconfirmInputTPL._description.text);
            Type(signup._emailInputTPL, "no-address");
            Assert.Equal("Enter a valid e-mail address.", signup._emailInputTPL._description.text);
            Type(signup._emailInputTPL, taken + "@mail.test");
            Assert.Equal("This e-mail is already registered.", Checked(signup._emailInputTPL));
            signup._signupButton.onClick.Invoke();
            Frames.Step(2);
            // Clicking sign-up while a field is wrong marks that field red; here that is the ID
            // field holding a taken ID.
            Assert.True(signup._idInputTPL._filed.color == IVUtil.IV_COLOR_ACCENT_RED);

            // The terms: the agreement toggle enables the button, the terms button opens the terms popup.
            var group = signup._signupButton.GetComponent<CanvasGroup>();
            // The button's CanvasGroup stays non-interactable until the agreement toggle is turned
            // on.
            Assert.False(group.interactable);
            signup._toggle1.isOn = true;
            Assert.True(group.interactable);
            // The terms buttons are indexed by the current language's enum value, so the button
            // for the active language is clicked.
            signup._termsButtons1[(int)IVLocalizationManager.Instance.CurrentLanguage].onClick.Invoke();
            Opened<IVTermsPopup>()._backButton.onClick.Invoke();
            Frames.Step(2);

            // "new" plus 8 hex digits makes an 11-character ID, inside the 4-to-20 rule.
            string name = "new" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Type(signup._idInputTPL, name);
            // The returned text is not needed; the wait only makes sure the server check has
            // finished before sign-up.
            Checked(signup._idInputTPL);
            // Only the confirmation is retyped, because the password field still holds Password
            // from earlier.
            Type(signup._pwconfirmInputTPL, Password);
            Type(signup._emailInputTPL, name + "@mail.test");
            Checked(signup._emailInputTPL);
            signup._signupButton.onClick.Invoke();
            Opened<IVConfirmAndDescriptionPopup>()._leftButton.onClick.Invoke();
            RunUntil(() => Find<IVSignupPopup>() == null, 5f, "the sign-up popup to close");
            Assert.Equal(name + "@mail.test", Host.Server.GetUser(name).Email);
            // After registration the login popup's ID field holds the new account's ID.
            Assert.Equal(name, login._idInputTPL._inputField.text);
            SignIn(name);
            Assert.Equal(name, Me.Instance.UserName);
        }

        [Fact]
        public void SignupRegistersThePasswordThatTheFieldShows()
        {
            var login = OpenMain();
            login._createButton.onClick.Invoke();
            var signup = Opened<IVSignupPopup>();
            signup._toggle1.isOn = true;
            string name = "new" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Type(signup._idInputTPL, name);
            Checked(signup._idInputTPL);
            Type(signup._pwInputTPL, "password7");
            Type(signup._pwconfirmInputTPL, "password7");
            Type(signup._emailInputTPL, name + "@mail.test");
            Checked(signup._emailInputTPL);

            // The password is changed after its confirmation: the sign-up waits for the confirmation again.
            Type(signup._pwInputTPL, Password);
            signup._signupButton.onClick.Invoke();
            Frames.Step(2);
            // The password field turns red when its confirmation no longer matches.
            Assert.True(signup._pwInputTPL._filed.color == IVUtil.IV_COLOR_ACCENT_RED);
            Type(signup._pwconfirmInputTPL, Password);
            signup._signupButton.onClick.Invoke();
            Opened<IVConfirmAndDescriptionPopup>()._leftButton.onClick.Invoke();
            // The stored hash must equal the server's hash of the password now shown in the field,
            // not of the first one typed.
            Assert.Equal(StandIn.Server.WebServer.HashPassword(Password), Host.Server.GetUser(name).PasswordHash);
        }

        [Fact]
        public void FindIdAndPasswordAnswerSentOrTheError()
        {
            string name = NewUser();
            var login = OpenMain();
            login._findIDButton.onClick.Invoke();
            var findId = Opened<IVFindIDPopup>();
            Type(findId._emailInputTPL, "nobody@mail.test");
            findId._findButton.onClick.Invoke();
            RunUntil(() => findId._findButton.interactable, 10f, "the answer");
            // An e-mail with no account gets the error text and no popup. The test waits for the
            // find button to become interactable again before reading it.
            Assert.Equal("No account uses this e-mail.", findId._description.text);
            Type(findId._emailInputTPL, name + "@mail.test");
            findId._findButton.onClick.Invoke();
            var sent = Opened<IVConfirmAndDescriptionPopup>();
            Assert.Equal($"Your ID was sent to {name}@mail.test.", sent._description.text);
            // The server records the sent mail; its body is the user's ID.
            Assert.Contains(Host.Server.GetSentMails(), m => m.Subject == "Your ID" && m.Body == name);
            sent._leftButton.onClick.Invoke();
            RunUntil(() => Find<IVFindIDPopup>() == null && Find<IVConfirmAndDescriptionPopup>() == null, 5f, "the popups to close");

            login._findPWButton.onClick.Invoke();
            var findPw = Opened<IVFindPWPopup>();
            Type(findPw._idInputTPL, name);
            Type(findPw._emailInputTPL, "other@mail.test");
            findPw._findButton.onClick.Invoke();
            RunUntil(() => findPw._findButton.interactable, 10f, "the answer");
            Assert.Equal("No account matches this ID and e-mail.", findPw._description.text);
            Type(findPw._emailInputTPL, name + "@mail.test");
            findPw._findButton.onClick.Invoke();
            Assert.Equal($"A password reset mail was sent to {name}@mail.test.", Opened<IVConfirmAndDescriptionPopup>()._description.text);
        }

        [Fact]
        public void AccountPageChangesPasswordNicknameAndEmail()
        {
            string name = NewUser(), other = NewUser();
            SignIn(name);
            var main = IVUtil.GetIVMain();
            main._myAccountButton.onClick.Invoke();
            Frames.Step(2);
            var page = Find<IVUsersettings>();
            Assert.True(page.isActiveAndEnabled);
            TMPro.TMP_Text Text(string field) => F<TMPro.TMP_Text>(page, field);
            IVInputfieldTemplate Field(object popup, string field) => F<IVInputfieldTemplate>(popup, field);
            UnityEngine.UI.Button Ok(object popup) => F<UnityEngine.UI.Button>(popup, "_okButton");
            // The accounts' nicknames are "N" followed by the ID, and the login history test
            // expects the same.
            Assert.Equal("N" + name, Text("_idText").text);

            // Password: the wrong current password is refused by the server (403), the right one changes it.
            F<UnityEngine.UI.Button>(page, "_passwordButton").onClick.Invoke();
            var pw = Opened<IVChangePasswordPopup>();
            Type(Field(pw, "_currentPWInput"), "password9");
            Type(Field(pw, "_newPWInput"), "password2");
            Type(Field(pw, "_newPWInput2"), "password3");
            Ok(pw).onClick.Invoke();
            // Mismatched new passwords are caught locally, before any request goes out.
            Assert.Equal("Check the password.", Field(pw, "_newPWInput2")._description.text);
            Type(Field(pw, "_newPWInput2"), "password2");
            Ok(pw).onClick.Invoke();
            // The server's 403 shows as a red current-password field, once the waiting popup has
            // closed.
            RunUntil(() => Find<IVWaitingPopup>() == null && Field(pw, "_currentPWInput")._filed.color == IVUtil.IV_COLOR_ACCENT_RED, 10f, "the refusal");
            Assert.Equal("Check the password.", Field(pw, "_currentPWInput")._description.text);
            Type(Field(pw, "_currentPWInput"), Password);
            Ok(pw).onClick.Invoke();
            RunUntil(() => Find<IVChangePasswordPopup>() == null, 10f, "the password change");
            Assert.Equal(StandIn.Server.WebServer.HashPassword("password2"), Host.Server.GetUser(name).PasswordHash);

            // Nickname: the bad-word list and the length rule, a taken name, then a new name everywhere it shows.
            F<UnityEngine.UI.Button>(page, "_editNicknameButton").onClick.Invoke();
            var nick = Opened<IVChangeNicknamePopup>();
            var input = Field(nick, "_input");
            // "theadmin" is rejected by the bad-word list, and "abc" (3 characters) by the length
            // rule.
            Type(input, "theadmin");
            Assert.Equal("This nickname cannot be used.", input._description.text);
            Type(input, "abc");
            Assert.Equal("Use 4 to 12 characters.", input._description.text);
            Type(input, "N" + other);
            Ok(nick).onClick.Invoke();
            // A nickname already held by another account ends with this connection message in the
            // field, and the popup stays open.
            RunUntil(() => Find<IVWaitingPopup>() == null && input._description.text == "Cannot connect to the server.", 10f, "the refusal");
            Type(input, "Birdie77");
            Ok(nick).onClick.Invoke();
            RunUntil(() => Find<IVChangeNicknamePopup>() == null, 10f, "the nickname change");
            Assert.Equal("Birdie77", Me.Instance.Nickname);
            Assert.Equal("Birdie77", Host.Server.GetUser(name).Nickname);
            Assert.Equal("Birdie77", Text("_idText").text);
            // The new nickname reaches Me, the server, the account page and the greeting.
            Assert.Equal("Hello, Birdie77", Find<IVHelloUserUI>().GetComponentInChildren<TMPro.TMP_Text>().text);

            // E-mail: a taken address is refused by the server's check, a new one is kept on the server and in Me.
            F<UnityEngine.UI.Button>(page, "_editEmailButton").onClick.Invoke();
            var email = Opened<IVChangeEmailPopup>();
            // The current password is now "password2", after the change above.
            Type(Field(email, "_currentPWInput"), "password2");
            Type(Field(email, "_currentEmailInput"), name + "@mail.test");
            var newEmail = Field(email, "_newEmailInput");
            Type(newEmail, other + "@mail.test");
            RunUntil(() => newEmail._description.text == "This e-mail is already registered.", 10f, "the server's check");
            Type(newEmail, "birdie@mail.test");
            // The field turns green once the server's check accepts the address.
            RunUntil(() => newEmail._filed.color == IVUtil.IV_COLOR_ACCENT_GREEN, 10f, "the server's check");
            Ok(email).onClick.Invoke();
            RunUntil(() => Find<IVChangeEmailPopup>() == null, 10f, "the e-mail change");
            Assert.Equal("birdie@mail.test", Me.Instance.Email);
            Assert.Equal("birdie@mail.test", Host.Server.GetUser(name).Email);
            Assert.Equal("birdie@mail.test", Text("_emailText").text);
        }

        /// <summary>
        /// These are the same steps as the logout test, and they leave the login popup open for the
        /// next sign-in.
        /// </summary>
        static void SignOut()
        {
            IVUtil.GetIVMain()._logOutButton.onClick.Invoke();
            Opened<IVConfirmPopup>()._rightButton.onClick.Invoke();
            RunUntil(() => !Me.Instance.IsLogin && Find<IVLoginPopup>() != null, 10f, "the logout");
            Frames.Step(2);
        }

        [Fact]
        public void LoginHistoryPutsTheLatestSignInFirstAndKeepsItAcrossARestart()
        {
            string first = NewUser(), second = NewUser();
            SignIn(first);
            SignOut();
            // After the first logout, slot 0 holds that ID with auto-login stored as the string
            // "False".
            Assert.Equal(("False", first), (PlayerPrefs.GetString("MeListAutoLogin0"), PlayerPrefs.GetString("MeListID0")));
            // User.SignIn is called directly, since SignOut has already left the login popup open.
            User.SignIn(second);
            SignOut();
            User.SignIn(first);

            // Resetting frames and starting again on the same data path models a restart that
            // reads the saved prefs.
            Frames.Reset();
            Host.Start(DataPath);
            // The latest sign-in takes slot 0, with auto-login "True" since it was still signed
            // in. The other account moves to slot 1, and with no slot 2 the repeated account is
            // not listed twice.
            Assert.Equal(first, PlayerPrefs.GetString("MeListID0"));
            Assert.Equal("N" + first, PlayerPrefs.GetString("MeListNickname0"));
            Assert.Equal("True", PlayerPrefs.GetString("MeListAutoLogin0"));
            Assert.Equal(second, PlayerPrefs.GetString("MeListID1"));
            Assert.False(PlayerPrefs.HasKey("MeListID2"));
        }

        [Fact]
        public void ASettingChangedWhileSignedInComesBackAtTheNextLogin()
        {
            string name = NewUser();
            SignIn(name);
            // The first login uploads the local settings as the profile has none yet.
            RunUntil(() => Host.Server.GetUser(name).Settings.Contains("\"speedUnit\":0"), 10f, "the first upload");
            // The settings page's configurations: the other option of the speed unit and of the camera.
            int camera = 1 - (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Camera);
            var main = IVUtil.GetIVMain();
            main._settingsButton.onClick.Invoke();
            Frames.Step(2);
            main._settingsContainer.GetComponent<IVSettingPanel>()._configurationsButton.onClick.Invoke();
            Frames.Step(2);
            foreach (var key in new[] { IVGameSetting.GameSettingEnum.Speed_unit, IVGameSetting.GameSettingEnum.Camera })
            {
                UnityEngine.Object.FindObjectsOfType<IVSettingOption>().First(o => o._settingKey == key).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Frames.Step(2);
                // In each option popup the first toggle that is off gets turned on. With two
                // options, that is the other one.
                Find<IVSettingPopup_ver2>()._toggleGroup.GetComponentsInChildren<IVSelectData>().First(o => !o._toggle.isOn)._toggle.isOn = true;
                Frames.Step(3);
            }
            // Both changed values must reach the server's stored settings before the session ends.
            RunUntil(() => Host.Server.GetUser(name).Settings.Contains("\"speedUnit\":1"), 10f, "the profile upload");
            RunUntil(() => Host.Server.GetUser(name).Settings.Contains("\"camera\":" + camera), 10f, "the profile upload");

            // Another machine: a new session and fresh local data.
            Frames.Reset();
            // A new session on a separate data path starts without local settings, so the values
            // checked after sign-in can only come from the server.
            ResetSession();
            Host.Start(Path.Combine(DataPath, "other"));
            SignIn(name);
            Assert.Equal(1, (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Speed_unit));
            Assert.Equal(camera, (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Camera));
        }
    }
}
