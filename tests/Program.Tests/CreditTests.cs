using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VELSALIO.Model;
using Xunit;
using static StandIn.Player.Host;

namespace Program.Tests
{
    /// <summary>Wallet and credit display, coupons, the store through the billing stand-in, the game entrance gate.</summary>
    public class CreditTests : GameTest
    {
        /// <summary>Opens the main menu from the start and signs in a new account with the given wallet.</summary>
        internal static void SignIn(int credit = 0)
        {
            // OpenMainMenu runs the intro first, so the login popup is already up when the account
            // signs in.
            OpenMainMenu();
            User.SignIn(User.NewAccount(credit));
        }

        /// <summary>Pairs the sensor through the pairing popup that follows the sign-in.</summary>
        internal static void ConnectSensor()
        {
            User.SkipTutorialAndPair();
            // The wallets set with SetDeviceWallet in these tests are keyed by "SN0001", so device
            // credit is only read once this serial is connected.
            Wait(() => IVConfig.CONNECTED_DEVICE_SERIALNUMBER == "SN0001", "the sensor's serial");
        }

        /// <summary>Types into an input field as a user does: select it, one character at a time, then leave it.</summary>
        static void Type(TMP_InputField field, string text)
        {
            // Selecting the field first and clearing the selection afterwards gives the field's
            // select and deselect handling a chance to run around the text. Appending one
            // character at a time raises a separate change for each character, so formatting such
            // as the coupon's hyphens is applied as it is for a user.
            EventSystem.current.SetSelectedGameObject(field.gameObject);
            foreach (char c in text) field.text += c;
            EventSystem.current.SetSelectedGameObject(null);
        }

        /// <summary>
        /// Compares localization keys rather than displayed text, so the assertions do not depend
        /// on the wording of the current language.
        /// </summary>
        static string Key(TMP_Text text) => text.GetComponent<IVLocalizedText>().LocalizationKey;

        /// <summary>The activities the server received for the signed-in user, oldest first.</summary>
        static string[] Activities() => Server.GetActivityPosts().Where(a => a.UserUuid == Me.Instance.Uuid).Select(a => a.Activity).ToArray();

        /// <summary>The label on the credit button, as the user sees it.</summary>
        static string CreditLabel => IVUtil.GetIVMain()._creditButton.GetComponentInChildren<TMP_Text>().text;

        /// <summary>The credit button opens the credit page, which loads the product list and starts the store.</summary>
        static IVChargeCreditUI OpenCreditPage()
        {
            IVUtil.GetIVMain()._creditButton.onClick.Invoke();
            Wait(() => StandIn.Billing.Initialized && Find<IVWaitingPopup>() == null, "the store");
            return Find<IVChargeCreditUI>();
        }

        static IVCouponCodeRegisterPopup OpenCouponPopup()
        {
            var page = OpenCreditPage();
            ((Button)typeof(IVChargeCreditUI).GetField("RegisterButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page)).onClick.Invoke();
            Frames.Step(2);
            return Find<IVCouponCodeRegisterPopup>();
        }

        [Fact]
        public void WalletAndDeviceCreditShowTheirSum()
        {
            // The label shows the sum of both wallets: 10 on the account alone, then 10 + 15 = 25
            // once the sensor's wallet has loaded.
            Server.SetDeviceWallet("SN0001", 15);
            SignIn(credit: 10);
            Assert.Equal(10, Me.Instance.CreditBalance);
            Assert.Equal("10", CreditLabel);
            ConnectSensor();
            Wait(() => Me.Instance.Device_CreditBalance == 15, "the device wallet");
            Assert.Equal("25", CreditLabel);

            // The sign-in and the sensor's connection reach the activity log and the crash reporter.
            Wait(() => Activities().Contains("Device Connect"), "the device activity");
            Assert.Contains("Login", Activities());
            var crash = Find<Backtrace.Unity.BacktraceClient>().Attributes;
            // The crash reporter's attributes carry the connected sensor's MMI version as the
            // config holds it.
            Assert.Equal(IVConfig.CONNECTED_DEVICE_MMI_VERSION, crash["MMI Version"]);
            Assert.True(crash.ContainsKey("System Language"));
        }

        [Fact]
        public void CouponAddsItsCreditToTheDeviceWalletOnce()
        {
            Server.AddCoupon("ABCD1234EFGH5678", 20);
            Server.SetDeviceWallet("SN0001", 0);
            SignIn(credit: 5);
            ConnectSensor();
            var popup = OpenCouponPopup();
            // Lower-case input comes out upper-case, split by hyphens into groups of four.
            Type(popup._input._inputField, "abcd1234efgh5678");
            Assert.Equal("ABCD-1234-EFGH-5678", popup._input._inputField.text);
            popup._ok.onClick.Invoke();
            Wait(() => Me.Instance.Device_CreditBalance == 20, "the device credit");
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // this checks that the popup closed itself.
            Assert.True(popup == null, "the popup closes");
            // 5 on the account + 20 from the coupon on the device = 25.
            Assert.Equal("25", CreditLabel);
            Wait(() => Activities().Contains("Credit Changed"), "the credit activity");

            popup = OpenCouponPopup();
            Type(popup._input._inputField, "ABCD1234EFGH5678");
            popup._ok.onClick.Invoke();
            // The OK button becomes active again once the server's answer has arrived.
            Wait(() => popup._ok.gameObject.activeSelf, "the answer");
            Assert.Equal("Credit.Coupon.Error.Registered.Number", Key(popup._input._description));
            // The repeated code is refused and the wallet stays at 20, so each coupon is credited
            // once.
            Assert.Equal(20, Server.GetDeviceWallet("SN0001"));
        }

        [Fact]
        public void CouponCodeTypedAgainGetsItsHyphensAgain()
        {
            SignIn();
            var popup = OpenCouponPopup();
            Type(popup._input._inputField, "ABCD1234EFGH5678");
            Assert.Equal("ABCD-1234-EFGH-5678", popup._input._inputField.text);
            // Selecting the field again clears it; the code typed anew is as the first time.
            Type(popup._input._inputField, "ABCD1234EFGH5678");
            Assert.Equal("ABCD-1234-EFGH-5678", popup._input._inputField.text);
        }

        [Fact]
        public void CouponRefusalsShowTheirMessages()
        {
            Server.AddCoupon("BOUND", 10, onlyForDevice: "SN0999");
            Server.SetDeviceWallet("SN0001", 0);
            SignIn();
            // Coupon requests are counted before the popup opens, so the check after closing
            // proves that neither the refusal nor the relabelled button sent one.
            int requests = Server.GetRequestLog().Count(r => r.Path.Contains("coupon"));
            var popup = OpenCouponPopup();
            Type(popup._input._inputField, "BOUND");
            popup._ok.onClick.Invoke();
            // With no sensor connected, the refusal appears right after the click without any
            // wait, and the OK button is relabelled to close.
            Assert.Equal("Credit.Coupon.Error.NotDevice", Key(popup._input._description));
            Assert.Equal("Credit.Coupon.Error.Close", Key(popup._okText));
            // The relabelled button only closes, even once a sensor is connected meanwhile.
            ConnectSensor();
            popup._ok.onClick.Invoke();
            Frames.Step(30);
            Assert.True(popup == null, "the popup closes");
            Assert.Equal(requests, Server.GetRequestLog().Count(r => r.Path.Contains("coupon")));

            // Now that a sensor is connected, the code bound to another device and an unknown code
            // each reach the server and come back with their own key.
            foreach (var (code, key) in new[] { ("BOUND", "Credit.Coupon.Error.Registered.Device"), ("NOPE", "Credit.Coupon.Error.Invaild.Number") })
            {
                popup = OpenCouponPopup();
                Type(popup._input._inputField, code);
                popup._ok.onClick.Invoke();
                Wait(() => popup._ok.gameObject.activeSelf, code);
                Assert.Equal(key, Key(popup._input._description));
                popup._close.onClick.Invoke();
                Frames.Step(30);
            }
            Assert.Equal(0, Me.Instance.Device_CreditBalance);
            // The count of 2 matches the two refusals in the loop, so the first refusal, made
            // without a sensor, adds no failure activity.
            Assert.Equal(2, Activities().Count(a => a == "Fail to Resister Coupon"));
        }

        [Fact]
        public void TestModeSendsNoActivity()
        {
            SignIn();
            Wait(() => Activities().Contains("Login"), "the sign-in activity");
            // The uuid is read before the logout, because the server check at the end runs after
            // the user has signed out.
            string uuid = Me.Instance.Uuid;
            User.TestMode();
            IVUtil.GetIVMain()._logOutButton.onClick.Invoke();
            Frames.Step(2);
            Find<VELSALIO.IVConfirmPopup>()._rightButton.onClick.Invoke();
            Wait(() => !Me.Instance.IsLogin && Find<VELSALIO.IVLoginPopup>() != null, "the logout");
            // One second at real pace gives any activity post made on another thread time to reach
            // the server before the check.
            Frames.Paced = true;
            Frames.RunFor(1);
            Frames.Paced = false;
            Assert.Equal(new[] { "Login" }, Server.GetActivityPosts().Where(a => a.UserUuid == uuid).Select(a => a.Activity));
        }

        static IVPaymentConfirmPopup Buy(string productId)
        {
            // The PC credit page shows no product tiles; a tile's click calls this.
            IVIAPManager.Instance.BuyProductID(productId);
            // A description key shows that the purchase result has been written into the popup,
            // not just that the popup exists.
            Wait(() => Find<IVPaymentConfirmPopup>() != null && Key(Find<IVPaymentConfirmPopup>()._description) != null, "the payment popup");
            return Find<IVPaymentConfirmPopup>();
        }

        [Fact]
        public void UnpaidPurchaseAddsNoCredit()
        {
            SignIn(credit: 5);
            OpenCreditPage();
            var popup = Buy("credit_10");
            // This test leaves NextPurchaseSucceeds unset, so the purchase ends in
            // Credit.Purchase.Fail, nothing is recorded on the server and the balance stays at 5.
            Assert.Equal("Credit.Purchase.Fail", Key(popup._description));
            Assert.DoesNotContain(Server.GetPurchases(), p => p.UserUuid == Me.Instance.Uuid);
            Assert.Equal(5, Me.Instance.CreditBalance);
        }

        [Fact]
        public void PaidPurchaseIsSentAndRefreshesTheBalance()
        {
            SignIn(credit: 5);
            OpenCreditPage();
            StandIn.Billing.NextPurchaseSucceeds = true;
            var popup = Buy("credit_10");
            Wait(() => Key(popup._description) == "Credit.Purchase.Success", "the refreshed profile");
            Assert.True(Server.GetPurchases().Single(p => p.UserUuid == Me.Instance.Uuid).Accepted);
            Assert.Single(StandIn.Billing.ConfirmedTransactions);
            Assert.Equal(15, Me.Instance.CreditBalance);
            Assert.Equal("15", CreditLabel);
        }

        /// <summary>The game panel's play button asks the entrance popup (the game button opens the panel once the catalogue is in).</summary>
        static IVGameSceneEntrancePopup OpenEntrancePopup()
        {
            var main = IVUtil.GetIVMain();
            // The game button only opens the game panel after the course catalogue has downloaded.
            Wait(() => IVUtil.CourseInfoDownloadSucess, "the course catalogue");
            main._homePanel.GetComponent<IVHome>()._gameButton.onClick.Invoke();
            Frames.Step(2);
            main._gamePanel.GetComponent<IVMainMenuPanel>()._graphicModeButton.onClick.Invoke();
            Frames.Step(2);
            return Find<IVGameSceneEntrancePopup>();
        }

        [Fact]
        public void PlayNeedsEighteenCreditsPerPlayer()
        {
            // The player starts at the main menu, without the intro; a user with 3 credits is refused.
            Server.SetDeviceWallet("SN0001", 15);
            // Without the intro, play starts straight at the main menu, where the credit button
            // stays hidden until a user signs in.
            var credit = OpenMainMenu(intro: false)._creditButton.gameObject;
            Assert.False(credit.activeSelf, "no credit button before the sign-in");
            User.SignIn(User.NewAccount(credit: 3));
            Assert.True(credit.activeSelf, "the credit button after the sign-in");
            var popup = OpenEntrancePopup();
            // 3 account credits and no sensor yet are below the 18 a player needs, so Play is
            // disabled and the credit alert shows.
            Assert.Equal("3", popup._yourCreditsText.text);
            Assert.False(popup._playButton.interactable);
            Assert.True(popup._creditAlert.activeSelf);
            popup._cancelButton.onClick.Invoke();
            Frames.Step(30);
            // Cancel leaves the landing page on the game page.
            Assert.Equal(IVConfig.LANDINGPAGE.GAME_PAGE, IVConfig._landingPage);

            ConnectSensor();
            Wait(() => Me.Instance.Device_CreditBalance == 15, "the device wallet");
            popup = OpenEntrancePopup();
            // 3 on the account + 15 on the device = 18, exactly enough, so Play becomes clickable
            // and switches the landing page to the game scene.
            Assert.Equal("18", popup._yourCreditsText.text);
            Assert.True(popup._playButton.interactable);
            popup._playButton.onClick.Invoke();
            Assert.Equal(IVConfig.LANDINGPAGE.GAME_SCENE, IVConfig._landingPage);
        }
    }
}
