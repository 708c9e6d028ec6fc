using System.IO;
using VELSALIO.AssetData;
using Xunit;

namespace Program.Tests
{
    /// <summary>The small jobs that stand on their own: encryption, download counting, sound data, asset-data checks, the frame deque.</summary>
    public class UtilityTests : GameTest
    {
        [Fact]
        public void AesRoundTripsAndDecryptIfPassesPlainText()
        {
            var aes = new IVAES();
            string secret = aes.Encrypt("device-1234");
            Assert.NotEqual("device-1234", secret);
            Assert.Equal("device-1234", aes.Decrypt(secret));
            Assert.Equal("device-1234", aes.DecryptIf(secret + "$"));
            Assert.Equal("plain", aes.DecryptIf("plain"));
        }

        [Fact]
        public void DownloadFlagNeedsEveryDownloadToSucceed()
        {
            var ok = new IVDownloadFlag(2);
            ok.SetDownloadFlag(true);
            Assert.True(ok.Downloading);
            ok.SetDownloadFlag(true);
            Assert.True(ok.DownloadSuccess);

            var failed = new IVDownloadFlag(2);
            failed.SetDownloadFlag(false);
            failed.SetDownloadFlag(true);
            Assert.False(failed.Downloading);
            Assert.False(failed.DownloadSuccess);
        }

        [Fact]
        public void SoundDataLoadsFromTheShippedXml()
        {
            var data = new IVDataManager();
            data.Init();
            Assert.Equal("Sounds/effect_click_menu", data.Sound.effect_click_menu);
        }

        [Fact]
        public void AssetFolderMatchesListedFilesAndHashesThem()
        {
            var dir = Directory.CreateDirectory(Path.Combine(DataPath, "AssetData", "maps"));
            var path = Path.Combine(dir.FullName, "a.bin");
            System.IO.File.WriteAllText(path, "abc");
            var folder = new Folder { files = new System.Collections.Generic.List<VELSALIO.AssetData.File> { new VELSALIO.AssetData.File { location = "AssetData\\maps\\a.bin" } } };
            Assert.True(folder.Contain(new FileInfo(path)));
            Assert.False(folder.Contain(new FileInfo(Path.Combine(dir.FullName, "b.bin"))));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Helper.CalculateMD5Hash(path));
        }

        [Fact]
        public void DequeFillsFramesInOrderAndShiftsOnFrontInsert()
        {
            IVDeque.Init(5);
            for (byte i = 0; i < 5; i++)
            {
                IVDeque.InsertColorAlpha(new[] { i }, new[] { i });
                IVDeque.InsertWater(new[] { i });
                IVDeque.InsertDepth(new[] { i });
            }
            Assert.Equal(2, IVDeque.GetFrontColor()[0]);
            Assert.Equal(4, IVDeque.GetRearDepth()[0]);
            IVDeque.InsertFrontColor(new byte[] { 9 });
            Assert.Equal(1, IVDeque.GetFrontColor()[0]);
        }
    }
}
