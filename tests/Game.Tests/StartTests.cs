/*
 * These tests cover the splash screen: its version and music, the gs_url written to the log, and
 * the fade-in that must end before Background opens login. They also check that a volume saved in
 * the device's PlayerPrefs.json is used from the start.
 */
using System.IO;
using Xunit;

/// <summary>Start and splash, sound.</summary>
public class StartTests
{
    [Fact]
    public void SplashShowsVersionAndOpensLoginOnlyAfterTheFadeIn()
    {
        using (GameRun game = new GameRun())
        {
            string log = game.Start();
            Assert.Contains("gs_url: " + game.Server.Url + "gs/", log);
            string screen = game.Show();
            Assert.Contains("Version: ver: 1.2.0", screen);
            Assert.Contains("BGM: bgm_main", screen);
            // Until the fade-in ends, Background refuses clicks, and after 2 seconds it opens
            // login.
            Assert.Contains("cannot click Background", game.Run("click Background"));
            game.Run("wait 2", "click Background");
            screen = game.Show();
            Assert.Contains("== LoginRegisterUI", screen);
            Assert.Contains("* UDID", screen);
            Assert.DoesNotContain("Facebook", screen);
        }
    }

    [Fact]
    public void MusicKeepsTheSavedVolumeAndPlaysOnAcrossScenes()
    {
        using (GameRun game = new GameRun())
        {
            Directory.CreateDirectory(game.Device);
            // The prefs file is written into the device folder before Start, so the first scene
            // already plays at volume 0.5.
            File.WriteAllText(Path.Combine(game.Device, "PlayerPrefs.json"), "{\"BGMVolume\": 0.5}");
            game.Start();
            Assert.Contains("BGM: bgm_main (volume 0.5)", game.Show());
            game.Run("wait 2", "click Background");
            Assert.Contains("BGM: bgm_main (volume 0.5)", game.Show());
        }
    }
}
