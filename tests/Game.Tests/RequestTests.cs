/*
 * These tests check how game-server replies are handled at login and naming, including an
 * achievement shown from a reply and a rejected nickname. They also check how failures are shown
 * when the server stops answering.
 */
using Xunit;

/// <summary>Requests and errors.</summary>
public class RequestTests
{
    [Fact]
    public void GameServerRepliesKeepTheSessionShowFailuresAndAchievements()
    {
        using (GameRun game = new GameRun())
        {
            // Another user is added with the name 张三, so naming the new account 张三 is rejected as
            // taken.
            game.Server.Users["other"] = new StandInServer.User { Key = "other", Uid = "1", NickName = "张三" };
            game.ToLogin();
            game.Run("click UDID", "click NextTime");
            string screen = game.Show();
            Assert.Contains("== SetNickUI", screen);
            Assert.Contains("恭喜您，获得成就:初入江湖", screen);

            game.Run("type Name 张三", "click Start");
            screen = game.Show();
            Assert.Contains("昵称已被使用", screen);
            // After the rejection the name field is empty.
            Assert.Contains("Name [input]: \n", screen);

            game.Run("click Alpha_MsgBox", "type Name 王五", "click Start");
            screen = game.Show();
            Assert.Contains("== MainInterface", screen);
            Assert.Contains("Name: 王五", screen);
        }
    }
}

/// <summary>A burst of network errors.</summary>
public class NetworkErrorTests
{
    [Fact]
    public void FailingGameServerRequestsShowOneBoxAtATime()
    {
        using (GameRun game = new GameRun())
        {
            game.ToMain();
            // With the server stopped, the Store request fails. Only one error box shows, and the
            // same holds for a second failure after the first box is dismissed.
            game.Server.Stop();
            game.Run("click Store");
            string screen = game.Show();
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "== Alpha_MsgBox"));
            Assert.Contains("网络连接失败", screen);
            game.Run("click Alpha_MsgBox", "click Store");
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(game.Show(), "== Alpha_MsgBox"));
        }
    }
}
