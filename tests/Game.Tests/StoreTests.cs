using Xunit;

/// <summary>J18 card store.</summary>
public class StoreTests
{
    [Fact]
    public void BuyingChecksTheBalanceDeductsAfterTheServerAndRevealsTheCards()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = game.ToMain();
            game.Run("click Store");
            string screen = game.Show();
            Assert.Contains("Name: 金币召唤", screen);
            Assert.Contains("Name: 魔幻召唤", screen);
            Assert.DoesNotContain("十连召唤", screen);

            game.Run("click Goods1");
            screen = game.Show();
            Assert.Contains("== TiptopCardDetails", screen);
            Assert.Equal(1000, user.Coins);
            Assert.Equal(4, user.Cards.Count);

            game.Run("click Button0");
            screen = game.Show();
            Assert.Contains("== UIStoreContinueBuy", screen);
            Assert.Contains("Coins: 1000", screen);
            game.Run("click ContinueBuy", "click Button0", "click ContinueBuy");
            Assert.Contains("没有足够的金币", game.Show());
            Assert.Equal(0, user.Coins);

            game.Run("click Alpha_MsgBox", "click Return", "click Goods3");
            Assert.Contains("确认购买魔幻卡", game.Show());
            game.Run("click Agree", "wait 1.5");
            Assert.Contains("== TiptopCardDetails", game.Show());
            Assert.Equal(0, user.Ticket);
        }
    }
}
