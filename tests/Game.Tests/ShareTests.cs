using Xunit;

/// <summary>J25 share: the map-clear award.</summary>
public class ShareTests
{
    [Fact]
    public void SharingAMapClearClaimsTheClearAward()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = game.ToMain();
            GameRun.Won(user, true, "1", "2", "3");
            game.Run("click Map", "click 03ChapterButton", "click Level0", "click Manual", "wait 60");
            Assert.Contains("Result: 战斗胜利", game.Show());

            game.Run("click OK");
            Assert.Contains("梦魇", game.Show());
            game.Run("click Alpha_MsgBox");
            Assert.Contains("我通关了【木叶村】", game.Show());
            int coins = user.Coins;
            game.Run("click Share");
            Assert.Equal(coins + 300, user.Coins);
        }
    }
}
