using System.IO;
using Xunit;

/// <summary>Device login, nickname, update step, logout.</summary>
public class LoginTests
{
    /// <summary>
    /// Returns the raw JSON of the current device's saved prefs, so tests can assert on fragments
    /// such as "PatchVersion":1.
    /// </summary>
    private static string Prefs(GameRun game)
    {
        return File.ReadAllText(Path.Combine(game.Device, "PlayerPrefs.json"));
    }

    [Theory]
    [InlineData("GameClient.m_eLoginEngry=Spp")]
    [InlineData("GameClient.m_eLoginEngry=Passport")]
    public void DeviceLoginMakesANewPlayerThenLogsTheSameDeviceStraightIn(string entry)
    {
        using (GameRun game = new GameRun())
        {
            game.ToLogin(entry);
            game.Run("click UDID");
            Assert.Contains("本游戏正在测试", game.Show());
            game.Run("click NextTime");
            Assert.Contains("== SetNickUI", game.Show());
            game.Run("click Start");
            Assert.Contains("== MainInterface", game.Show());

            // Restarting on the same device goes from UDID straight to the main menu, and the
            // server still holds a single user.
            game.ToLogin(entry);
            game.Run("click UDID");
            string screen = game.Show();
            Assert.Contains("== MainInterface", screen);
            Assert.Single(game.Server.Users);
            game.Run("click Map");
            Assert.Contains("== MapUI", game.Show());
        }
    }

    [Fact]
    public void ARefusedOrUnreachableLoginShowsWhy()
    {
        using (GameRun game = new GameRun())
        {
            game.ToLogin();
            game.Run("click UDID", "click NextTime", "click Start");
            foreach (StandInServer.Account account in game.Server.SppAccounts.Values)
                account.Banned = true;
            game.Run("click Logout", "click UDID");
            Assert.Contains("该账号已被封停", game.Show());
            // With the server stopped, the same login reaches nothing, so the network failure
            // message shows instead of the ban.
            game.Server.Stop();
            game.Run("click Alpha_MsgBox", "click UDID");
            Assert.Contains("网络连接失败", game.Show());
        }
    }

    [Fact]
    public void NicknameIsRandomBySexCheckedAndSaved()
    {
        using (GameRun game = new GameRun())
        {
            game.ToLogin();
            game.Run("click UDID", "click NextTime", "click Woman");
            string screen = game.Show();
            // Takes the rest of the line after the input label; everything after the name's first
            // character must occur within the listed characters.
            string name = screen.Substring(screen.IndexOf("Name [input]: ") + "Name [input]: ".Length).Split('\n')[0];
            Assert.Contains(name.Substring(1), "雪婷月琳霞燕");

            game.Run("type Name 我是管理员", "click Start");
            Assert.Contains("昵称不合法", game.Show());
            // Typing with no text empties the field, so an empty name is refused too.
            game.Run("click Alpha_MsgBox", "type Name", "click Start");
            Assert.Contains("昵称不合法", game.Show());

            game.Run("click Alpha_MsgBox", "type Name 小燕子", "click Start");
            Assert.Contains("Name: 小燕子", game.Show());
            foreach (StandInServer.User user in game.Server.Users.Values)
            {
                Assert.Equal("小燕子", user.NickName);
                Assert.Equal(1, user.Sex);
                Assert.Equal(2, user.LostPoint);
            }
        }
    }

    [Fact]
    public void UpdateStepRecordsThePatchAndANewerVersionGoesBackThroughIt()
    {
        using (GameRun game = new GameRun())
        {
            game.ToLogin();
            game.Run("click UDID", "click NextTime", "click Start");
            Assert.Contains("\"PatchVersion\":1", Prefs(game));

            game.Server.PatchVersion = 2;
            // The server's higher patch version must bring the game back through the update step
            // and on to the main menu, saving version 2.
            game.Run("wait 61", "key escape");
            Assert.Contains("== MainInterface", game.Show());
            Assert.Contains("\"PatchVersion\":2", Prefs(game));
        }
    }

    [Fact]
    public void LogoutForgetsTheLoginAndReturnsToTheLoginScreen()
    {
        using (GameRun game = new GameRun())
        {
            game.ToLogin();
            game.Run("click UDID", "click NextTime", "click Start");
            Assert.Contains("\"SPP\"", Prefs(game));
            game.Run("click Logout");
            Assert.Contains("== LoginRegisterUI", game.Show());
            // Logout must delete the SPP entry saved at login.
            Assert.DoesNotContain("\"SPP\"", Prefs(game));
        }
    }
}
