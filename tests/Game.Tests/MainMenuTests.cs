/*
 * These tests drive the game through GameRun to the main interface and check the header, deck
 * panel, salary box and activity panel against the server's user record. Each test opens its own
 * GameRun inside a using block so the run is disposed afterwards. Run feeds scripted clicks, and
 * Show returns the current screen as text, which the asserts search. Header markers and the
 * activity panel only pick up server changes when the main screen is rebuilt, so the header test
 * leaves to Store and returns after each change.
 */
using Xunit;

/// <summary>Main menu and header, salary awards, deck panel.</summary>
public class MainMenuTests
{
    [Fact]
    public void HeaderAndDeckShowThePlayerAndACardOpensItsDetails()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = game.ToMain();
            string screen = game.Show();
            Assert.Contains("Level: Lv:1", screen);
            Assert.Contains("Name: " + user.NickName, screen);
            Assert.Contains("Gem: 100", screen);
            Assert.Contains("Coin: 2000", screen);
            Assert.Contains("* AwardHint(Clone)", screen);
            Assert.Contains("Name: 木叶忍者", screen);
            Assert.Contains("Attack: 310", screen);
            Assert.Contains("NextLevel: Lv.6", screen);

            // Slot2 is the second deck slot, and its details name a different card from the
            // header's, so the test shows that the click opened the slot it names.
            game.Run("click Slot2");
            screen = game.Show();
            Assert.Contains("== TiptopCardDetails", screen);
            Assert.Contains("Name: 森林斥候", screen);
        }
    }

    [Fact]
    public void SalaryIsListedWithoutHiddenEntriesAndClaimingAddsTheSums()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = game.ToMain();
            game.Run("click AwardHint(Clone)");
            string screen = game.Show();
            Assert.Contains("Value: 500", screen);
            Assert.DoesNotContain("VIP", screen);
            Assert.Contains("Count: 4/50", screen);

            // Claiming the salary takes gems from 100 to 120 and coins from 2000 to 2500, matching
            // the listed value of 500. With nothing left to claim, the award marker leaves the
            // screen.
            game.Run("click Receive");
            Assert.Contains("领取成功", game.Show());
            game.Run("click Alpha_MsgBox");
            screen = game.Show();
            Assert.Contains("Gem: 120", screen);
            Assert.Contains("Coin: 2500", screen);
            Assert.DoesNotContain("AwardHint", screen);
            Assert.Equal(2, user.Ticket);
        }
    }
}

/// <summary>The header's markers and the activity panel.</summary>
public class HeaderTests
{
    [Fact]
    public void MarkersFollowTheCountsAndTheActivityPanelListsLiveEvents()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = game.ToMain();
            // The mail count and the boss flag are changed on the server. Store then Return
            // reloads the main screen so the header reads them.
            user.NewEmail = 2;
            game.Server.BossEvent = true;
            game.Run("click Store", "click Return");
            string screen = game.Show();
            Assert.Contains("LabelSigh(Clone)", screen);
            Assert.Contains("* Events", screen);
            Assert.DoesNotContain("boss_button", screen);

            game.Run("click Events");
            Assert.Contains("* boss_button", game.Show());
            // A second click on Events closes the panel, so the boss entry is hidden again.
            game.Run("click Events");
            Assert.DoesNotContain("boss_button", game.Show());
            // Ending the boss event shows up only after the next reload, so the reopened panel no
            // longer lists it.
            game.Server.BossEvent = false;
            game.Run("click Store", "click Return", "click Events");
            Assert.DoesNotContain("boss_button", game.Show());

            // With the mail count back at zero, the reload drops the marker.
            user.NewEmail = 0;
            game.Run("click Store", "click Return");
            Assert.DoesNotContain("LabelSigh(Clone)", game.Show());
        }
    }
}
