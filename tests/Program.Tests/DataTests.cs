/*
 * Checks that a guest's distance-unit setting outlives a restart of the player, and that the
 * intro's asset validator brings the AssetData folder in line with the server. The settings test
 * works only through the UI: guest login, the settings page, the option's popup and its toggle. It
 * then reads the guest's row with SQL, restarts the player on the same data folder and reads the
 * setting back. Validate runs the intro's validator with its shared error channel subscribed. Each
 * validation test first changes the local folder or the server's files.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using VELSALIO;
using Xunit;
using static StandIn.Player.Host;

namespace Program.Tests
{
    /// <summary>The local settings database, and the asset validation that the intro runs.</summary>
    public class DataTests : GameTest
    {
        [Fact]
        public void DatabaseKeepsTheGuestsSettingsAcrossARestart()
        {
            var main = OpenMainMenu();
            // The intro, which OpenMainMenu runs by default, has already written the database file
            // to the data folder.
            Assert.True(File.Exists(Path.Combine(DataPath, "DorvoRixDB.bytes")));
            Find<IVLoginPopup>()._guestButton.onClick.Invoke();
            Frames.Step(2);
            var db = SingletonMonoBehaviour<IVDatabase>.Instance._SQLManager;
            // Single also checks that exactly one row exists for the ID "Guest"; a new guest
            // starts with unit 0.
            Assert.Equal(0, db.Query<DorvoRixDB>("SELECT * FROM DorvoRixDB WHERE ID = ?", "Guest").Single().Distance_unit);

            // The guest picks yards on the settings page; the database row follows.
            main._settingsButton.onClick.Invoke();
            Frames.Step(2);
            main._settingsContainer.GetComponent<IVSettingPanel>()._configurationsButton.onClick.Invoke();
            Frames.Step(2);
            Object.FindObjectsOfType<IVSettingOption>().First(o => o._settingKey == IVGameSetting.GameSettingEnum.Distance_unit).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Frames.Step(2);
            // Turning on the group's second option (index 1) is what moves the guest's row from 0
            // to 1.
            Find<IVSettingPopup_ver2>()._toggleGroup.GetComponentsInChildren<IVSelectData>()[1]._toggle.isOn = true;
            Frames.Step(2);
            Assert.Equal(1, db.Query<DorvoRixDB>("SELECT * FROM DorvoRixDB WHERE ID = ?", "Guest").Single().Distance_unit);

            // Restart: frames and the game's static fields go back to their first-test values,
            // while DataPath keeps the database file from before.
            Frames.Reset();
            ResetSession();
            Start(DataPath);
            OpenMainMenu();
            Find<IVLoginPopup>()._guestButton.onClick.Invoke();
            Frames.Step(2);
            // The value comes from the game's loaded settings, not from the row, so the load path
            // is checked too.
            Assert.Equal(1, (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit));
            // A second guest login must reuse the stored row rather than add a duplicate.
            Assert.Single(SingletonMonoBehaviour<IVDatabase>.Instance._SQLManager.Query<DorvoRixDB>("SELECT * FROM DorvoRixDB WHERE ID = ?", "Guest"));
        }

        /// <summary>Runs the intro's validator (the intro reaches it after the Windows gate): the error channel it shares
        /// with the intro is subscribed while it runs.</summary>
        static (bool? ok, IVErrorCode? error, IVAssetDataValidator validator) Validate()
        {
            Scenes.Load("Intro");
            Frames.Step(2);
            var validator = Find<IVAssetDataValidator>();
            var channel = User.Private<IVErrorEventChannelSO>(validator, "_validatorErrorChannel");
            // These asserts tie the check to the intro's own wiring: the same validator and the
            // same channel.
            Assert.Same(User.Private<IVErrorEventChannelSO>(Find<IVIntro>(), "_validatorErrorChannel"), channel);
            Assert.Same(validator, User.Private<IVAssetDataValidator>(Find<IVIntro>(), "_validator"));
            bool? ok = null;
            IVErrorCode? error = null;
            // Either the result callback or an error code on the channel ends the wait below.
            UnityEngine.Events.UnityAction<IVErrorCode> onError = code => error = code;
            channel.Subscribe(onError);
            validator.StartCoroutine(validator.ValidateAssetData(result => ok = result));
            // Wait runs frames in real time, because the server answers from other threads.
            Wait(() => ok != null || error != null, "the validation");
            channel.Unsubscribe(onError);
            return (ok, error, validator);
        }

        [Fact]
        public void AssetValidationDeletesUnlistedFilesAndDownloadsChangedOnes()
        {
            // The player ships a meta file that lists AssetData/version.txt.
            string root = Path.Combine(DataPath, "AssetData");
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "version.txt"), "1.4\n");
            File.WriteAllText(Path.Combine(root, "stale.txt"), "unlisted");

            var (ok, error, validator) = Validate();
            Assert.True(ok);
            Assert.Null(error);
            // The local "1.4\n" differs from the server's copy, so it is replaced; stale.txt is
            // removed because the meta file doesn't list it.
            Assert.Equal("1.5\n", File.ReadAllText(Path.Combine(root, "version.txt")));
            Assert.False(File.Exists(Path.Combine(root, "stale.txt")));
            // "1/1": version.txt is the only file that needed downloading.
            Assert.Equal("Downloading AssetData 1/1", User.Private<TMPro.TMP_Text>(validator, "_progressMessage").text);

            // Once the files match, nothing is downloaded.
            int downloads = Server.GetRequestLog().Count(r => r.Path == "/live/AssetData/version.txt");
            // A restart without ResetSession; an unchanged request count shows that files which
            // already match aren't fetched again.
            Frames.Reset();
            Start(DataPath);
            Assert.True(Validate().ok);
            Assert.Equal(downloads, Server.GetRequestLog().Count(r => r.Path == "/live/AssetData/version.txt"));
        }

        [Fact]
        public void AssetValidationTriesAFileTheServerLacksThreeTimesThenFailsWithE102()
        {
            Server.RemoveFile("/live/AssetData/version.txt");
            var (ok, error, _) = Validate();
            Assert.False(ok);
            Assert.Equal(IVErrorCode.E102, error);
            // The validator tries the missing file exactly three times before it reports E102.
            Assert.Equal(3, Server.GetRequestLog().Count(r => r.Path == "/live/AssetData/version.txt"));
        }

        [Fact]
        public void AssetValidationWithoutAMetaFileRaisesE101()
        {
            Server.RemoveFile("/live/AssetData/assets_meta_v1.5.json");
            var (ok, error, validator) = Validate();
            Assert.False(ok);
            Assert.Equal(IVErrorCode.E101, error);
            Assert.Equal("Network.AssetData.Validating.Failed", User.Private<TMPro.TMP_Text>(validator, "_progressMessage").GetComponent<IVLocalizedText>().LocalizationKey);
        }
    }
}
