using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using VELSALIO.Model;
using Xunit;
using static StandIn.Player.Host;

namespace Program.Tests
{
    /// <summary>The local settings database, and the asset validation that the intro runs.</summary>
    public class DataTests : SessionTest
    {
        [Fact]
        public void DatabaseKeepsTheGuestsSettings()
        {
            // The intro instantiates the Database prefab, then reads the settings.
            var prefab = Placeholders.MakePrefab("Database", typeof(IVDatabase));
            prefab.tag = "Database";
            Placeholders.MakePrefabChild(prefab, "SimpleSQL", typeof(SimpleSQL.SimpleSQLManager));
            Object.Instantiate(prefab).name = "Database";
            Frames.Step();
            IVGameSetting.Init();
            Assert.True(File.Exists(Path.Combine(DataPath, "DorvoRixDB.bytes")));

            Me.Instance.GuestLogin();
            var db = SingletonMonoBehaviour<IVDatabase>.Instance;
            Assert.Equal("1", db.DBReturnVar("SELECT Camera FROM DorvoRixDB WHERE ID = 'Guest'"));
            IVUtil.SetGameSetting(IVGameSetting.GameSettingEnum.Distance_unit, 1);
            Assert.Equal("1", db.DBReturnVar("SELECT Distance_unit FROM DorvoRixDB WHERE ID = 'Guest'"));

            db.DBCommand("UPDATE DorvoRixDB SET Speed_unit = 1 WHERE ID = 'Guest'");
            IVUtil.DbSettingDataSetup();
            Assert.Equal(1, (int)IVUtil.GetGameSetting(IVGameSetting.GameSettingEnum.Speed_unit));
            Assert.Single(db._SQLManager.Query<DorvoRixDB>("SELECT * FROM DorvoRixDB WHERE ID = 'Guest'"));
        }

        static string Md5(string text) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("X2")));

        /// <summary>Runs the validator as IVIntro does: its error channel subscribed while ValidateAssetData runs.</summary>
        static (bool? ok, IVErrorCode? error, IVAssetDataValidator validator) Validate()
        {
            var validator = Object.Instantiate(Placeholders.MakePrefab("Validator", typeof(IVAssetDataValidator))).GetComponent<IVAssetDataValidator>();
            var channel = (IVErrorEventChannelSO)typeof(IVAssetDataValidator).GetField("_validatorErrorChannel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(validator);
            bool? ok = null;
            IVErrorCode? error = null;
            UnityEngine.Events.UnityAction<IVErrorCode> onError = code => error = code;
            channel.Subscribe(onError);
            validator.StartCoroutine(validator.ValidateAssetData(result => ok = result));
            Wait(() => ok != null || error != null, "the validation");
            channel.Unsubscribe(onError);
            return (ok, error, validator);
        }

        [Fact]
        public void AssetValidationDeletesUnlistedFilesAndDownloadsChangedOnes()
        {
            IVManagers.Init();
            Server.PutFile("/live/AssetData/assets_meta_v1.5.json", "{\"folder\":{\"location\":\"AssetData\",\"files\":[" +
                "{\"location\":\"AssetData\\\\a.txt\",\"hash\":\"" + Md5("new a") + "\"},{\"location\":\"AssetData\\\\b.txt\",\"hash\":\"" + Md5("b") + "\"}]," +
                "\"folders\":[{\"location\":\"AssetData\\\\sub\",\"files\":[{\"location\":\"AssetData\\\\sub\\\\c.txt\",\"hash\":\"" + Md5("c") + "\"}],\"folders\":[]}]}}");
            Server.PutFile("/live/AssetData/a.txt", "new a");
            Server.PutFile("/live/AssetData/b.txt", "b");
            Server.PutFile("/live/AssetData/sub/c.txt", "c");
            string root = Path.Combine(DataPath, "AssetData");
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            File.WriteAllText(Path.Combine(root, "a.txt"), "old a");
            File.WriteAllText(Path.Combine(root, "stale.txt"), "unlisted");
            File.WriteAllText(Path.Combine(root, "sub", "c.txt"), "c");
            int before = Server.GetRequestLog().Count(r => r.Path == "/live/AssetData/sub/c.txt");

            var (ok, error, validator) = Validate();
            Assert.True(ok);
            Assert.Null(error);
            Assert.Equal("new a", File.ReadAllText(Path.Combine(root, "a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(root, "b.txt")));
            Assert.False(File.Exists(Path.Combine(root, "stale.txt")));
            Assert.Equal(before, Server.GetRequestLog().Count(r => r.Path == "/live/AssetData/sub/c.txt"));
            var progress = (TMPro.TMP_Text)typeof(IVAssetDataValidator).GetField("_progressMessage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(validator);
            Assert.Equal("Downloading AssetData 2/2", progress.text);
        }

        [Fact]
        public void AssetValidationWithoutAMetaFileRaisesE101()
        {
            IVManagers.Init();
            Server.RemoveFile("/live/AssetData/assets_meta_v1.5.json");
            var (ok, error, _) = Validate();
            Assert.False(ok);
            Assert.Equal(IVErrorCode.E101, error);
        }
    }
}
