/*
 * This test clears map 1 and checks that sharing the clear claims its award.
 */
using Xunit;

/// <summary>Share: the map-clear award.</summary>
public class ShareTests
{
    [Fact]
    public void SharingAMapClearClaimsTheClearAward()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = game.ToMain();
            game.WinChapterOne();
            Assert.Contains("梦魇", game.Show());
            game.Run("click Alpha_MsgBox");
            Assert.Contains("我通关了【木叶村】", game.Show());
            int coins = user.Coins;
            // Sharing adds the clear award of 300 coins.
            game.Run("click Share");
            Assert.Equal(coins + 300, user.Coins);
        }
    }
}
