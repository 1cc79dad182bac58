/*
 * These tests follow card purchases in the store: a coin summon, a gem summon whose price rises,
 * and a ticket summon. The purchase test tracks coins, cash, tickets and cards in the user record.
 * The pay test checks the web pay link for a normal account and shows that recharge is closed for
 * a platform account.
 */
using Xunit;

/// <summary>Card store.</summary>
public class StoreTests
{
    [Fact]
    public void BuyingChecksTheBalanceDeductsAfterTheServerSkipsRevealsOnceChosenAndRaisesThePrice()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = game.ToMain();
            game.Run("click Store");
            string screen = game.Show();
            Assert.Contains("Name: 金币召唤", screen);
            Assert.Contains("Name: 魔幻召唤", screen);
            Assert.DoesNotContain("十连召唤", screen);

            // The server takes the 1000 coins, from 2000 down to 1000, while the reveal is still
            // on screen, and the card count reads 4 at that point.
            game.Run("click Goods1");
            screen = game.Show();
            Assert.Contains("== TiptopCardDetails", screen);
            Assert.Contains("* Skip", screen);
            Assert.Equal(1000, user.Coins);
            Assert.Equal(4, user.Cards.Count);

            game.Run("click Skip");
            Assert.Contains("Coins: 1000", game.Show());
            // Continuing the purchase spends the last 1000 coins. A third purchase finds 0 coins
            // and is refused.
            game.Run("click ContinueBuy");
            screen = game.Show();
            Assert.DoesNotContain("== TiptopCardDetails", screen);
            Assert.Contains("Coins: 0", screen);
            game.Run("click ContinueBuy");
            Assert.Contains("没有足够的金币", game.Show());

            // A SoftBlogMsgBox may appear after the gem buy, and it is cancelled when it does.
            game.Run("click Alpha_MsgBox", "click Return", "click Goods2", "wait 3");
            if (game.Show().Contains("== SoftBlogMsgBox"))
                game.Run("click Cancel");
            // The gem summon took cash from 100 to 50, and its price rose to 60, which 50 can't
            // meet.
            Assert.Equal(50, user.Cash);
            game.Run("click Return");
            Assert.Contains("Price: 60", game.Show());
            game.Run("click Goods2");
            Assert.Contains("没有足够的游戏币", game.Show());

            // The ticket summon asks for confirmation, then goes on to continue-buy and uses up
            // the tickets.
            game.Run("click Cancel", "click Goods3");
            Assert.Contains("确认购买魔幻卡", game.Show());
            game.Run("click Agree", "wait 1.5");
            Assert.Contains("== UIStoreContinueBuy", game.Show());
            Assert.Equal(0, user.Ticket);
        }
    }
}

/// <summary>Recharge and pay.</summary>
public class PayTests
{
    [Fact]
    public void WebPayOpensThePayCenterForThePlayerAndPlatformsSayPayIsClosed()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = game.ToMain();
            string log = game.Run("click Store", "click Recharge");
            // The pay link carries the uid, the user name, the language and the game-server host.
            Assert.Contains("Webview: " + game.Server.Url + "pay/?uid=" + user.Uid + "&nick=" + user.UserName + "&lang=chs&host=" + game.Server.Url + "gs/", log);
            Assert.False(user.FirstRecharge);
        }
        using (GameRun game = new GameRun())
        {
            game.ToLogin("GameClient.m_eLoginEngry=Master");
            game.Run("send GameClient readFileCallback " + game.ConfigText, "send LoginRegisterUI masterLoginCallback uc-token", "click Start", "click Store", "click Recharge");
            Assert.Contains("充值暂未开放", game.Show());
            // Opening Recharge directly lists the goods, but Buy is still refused.
            game.Run("click Alpha_MsgBox", "open Store/Recharge", "click 1_Goods");
            Assert.Contains("Name: 勾玉 x320", game.Show());
            game.Run("click Buy");
            Assert.Contains("充值暂未开放", game.Show());
        }
    }
}
