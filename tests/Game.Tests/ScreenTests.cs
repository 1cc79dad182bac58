/*
 * These tests check how screen layers and message boxes stack, using Count to count how often a
 * screen header appears in the Show text. Escape pops the top layer, and at the root it asks to
 * quit. Queued boxes show one at a time and block clicks underneath. Notices also queue and
 * replace one another after a wait.
 */
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Screens and boxes.</summary>
public class ScreenTests
{
    private static int Count(string text, string part)
    {
        // Regex.Escape makes the part match as literal text, so signs such as "(" or "*" are not
        // read as pattern syntax.
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    [Fact]
    public void LayersStackGoBackAndTheBackKeyAsksToQuitAtTheRoot()
    {
        using (GameRun game = new GameRun())
        {
            game.ToLogin();
            game.Run("click Account");
            string screen = game.Show();
            Assert.Contains("== AccountLogin", screen);
            Assert.DoesNotContain("== LoginRegisterUI", screen);

            game.Run("key escape");
            screen = game.Show();
            Assert.Contains("== LoginRegisterUI", screen);
            Assert.DoesNotContain("== AccountLogin", screen);

            // At the root layer, escape asks to quit. Cancel leaves Quit false, and Agree sets it.
            game.Run("key escape");
            Assert.Contains("确定要退出游戏吗？", game.Show());
            game.Run("click Cancel");
            Assert.DoesNotContain("确定要退出游戏吗？", game.Show());
            Assert.False(game.Quit);

            game.Run("key escape", "click Agree");
            Assert.True(game.Quit);
        }
    }

    [Fact]
    public void BoxesWaitTheirTurnAndTheBackKeyClosesTheFrontOne()
    {
        using (GameRun game = new GameRun(withServer: false))
        {
            game.ToLogin();
            // Without a server, the register request fails, and the loading screen is taken down.
            game.Run("click Account", "click Register", "type Account player@example.cn", "type Password1 1234", "type Password2 1234", "click Register");

            string screen = game.Show();
            Assert.Equal(1, Count(screen, "== Alpha_MsgBox"));
            Assert.Contains("网络连接失败", screen);
            Assert.DoesNotContain("LoadingUI", screen);
            // While a box is up, clicks on the screen below are refused.
            Assert.Contains("cannot click", game.Run("click Register"));

            // Escape closes the front box and the next queued one takes its place, so one box
            // still shows. Clicking that last box leaves none.
            game.Run("key escape");
            screen = game.Show();
            Assert.Equal(1, Count(screen, "== Alpha_MsgBox"));
            game.Run("click Alpha_MsgBox");
            screen = game.Show();
            Assert.Equal(0, Count(screen, "== Alpha_MsgBox"));
            Assert.Contains("* Register", screen);
        }
    }

    [Fact]
    public void NoticesShowOneAtATime()
    {
        using (GameRun game = new GameRun())
        {
            game.ToMain();
            // Winning two stages in a row queues two unlock notices. Only one shows at a time, and
            // after 2 seconds the second replaces the first.
            game.Run("click Map", "click 00ChapterButton", "click White_Dialog", "click Level0", "click Auto", "wait 60", "click OK", "wait 1.5");
            game.Run("click 01ChapterButton", "click Level0", "click Auto", "wait 60", "click OK", "wait 1.5");
            string screen = game.Show();
            Assert.Equal(1, Count(screen, "== NoticeUI"));
            Assert.Contains("新关卡已开启：河边", screen);
            game.Run("wait 2");
            screen = game.Show();
            Assert.Equal(1, Count(screen, "== NoticeUI"));
            Assert.Contains("新关卡已开启：秘密小径", screen);
        }
    }
}
