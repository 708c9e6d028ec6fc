/*
 * Checks three standalone helpers, each test on its own: AES encryption round-trips and passes
 * unmarked text through, a download flag combines the results of a set number of downloads, and
 * the sound data is filled in once the intro scene has run.
 */
using Xunit;

namespace Program.Tests
{
    /// <summary>The small parts that stand on their own: encryption, download counting, sound data.</summary>
    public class UtilityTests : GameTest
    {
        [Fact]
        public void AesRoundTripsAndDecryptIfPassesPlainText()
        {
            var aes = new IVAES();
            string secret = aes.Encrypt("device-1234");
            Assert.NotEqual("device-1234", secret);
            Assert.Equal("device-1234", aes.Decrypt(secret));
            // A ciphertext with a trailing "$" is decrypted by DecryptIf, while text without it
            // comes back as it stands.
            Assert.Equal("device-1234", aes.DecryptIf(secret + "$"));
            Assert.Equal("plain", aes.DecryptIf("plain"));
        }

        [Fact]
        public void DownloadFlagNeedsEveryDownloadToSucceed()
        {
            // Expects two results: after the first success it still reports downloading, and after
            // the second it reports success.
            var ok = new IVDownloadFlag(2);
            ok.SetDownloadFlag(true);
            Assert.True(ok.Downloading);
            ok.SetDownloadFlag(true);
            Assert.True(ok.DownloadSuccess);

            // One failure among the two leaves the flag neither downloading nor successful once
            // both results are in.
            var failed = new IVDownloadFlag(2);
            failed.SetDownloadFlag(false);
            failed.SetDownloadFlag(true);
            Assert.False(failed.Downloading);
            Assert.False(failed.DownloadSuccess);
        }

        [Fact]
        public void SoundDataLoadsFromTheShippedXml()
        {
            // The intro starts the managers; their data manager holds the sound data.
            UnityEngine.StandIn.Scenes.Load("Intro");
            UnityEngine.StandIn.Frames.Step(2);
            Assert.Equal("Sounds/effect_click_menu", IVManagers.Data.Sound.effect_click_menu);
        }
    }
}
