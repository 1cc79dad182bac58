/*
 * These tests script the world map from a fresh account: entering chapter one, fighting a stage,
 * and reading the result, star count, unlock notice and energy. They also cover reading another
 * account's stage record, counter stages, battle speed limits and manual rounds. State carries
 * over inside a test, from one screen to the next, through the server's user record. The tests
 * check that record directly, for example stars per stage, the counter flag and the cards sent in
 * a manual round. Separate accounts come from UseDevice, and the monthly card and recharges are
 * granted with MarkPaid.
 */
using Xunit;

/// <summary>World map, stage and battle, stage records, counters.</summary>
public class MapTests
{
    [Fact]
    public void AStageBattleGivesAStarUnlocksTheNextStageAndCostsEnergy()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = game.ToMain();
            game.Run("click Map");
            string screen = game.Show();
            Assert.Contains("* ButtonMap003", screen);
            Assert.Contains("Stars: 0/13", screen);
            Assert.Contains("Name: 村口", screen);
            Assert.DoesNotContain("Name: 树林", screen);

            // The chapter button first plays a story dialog, and White_Dialog must dismiss it
            // before Level0 can be clicked.
            game.Run("click 00ChapterButton");
            Assert.Contains("村口出现了山贼", game.Show());
            game.Run("click White_Dialog", "click Level0");
            screen = game.Show();
            Assert.Contains("== BattleGround", screen);
            Assert.Contains("BGM: bgm_combat", screen);

            // At level 1 the speed button refuses with a message that names level 10, and the
            // battle stays at its normal speed.
            game.Run("click Accelerate");
            Assert.Contains("到达10级时开启2倍速战斗", game.Show());
            game.Run("click Alpha_MsgBox", "click Auto", "wait 60");
            screen = game.Show();
            Assert.Contains("Result: 战斗胜利", screen);
            Assert.Contains("Coins: 150", screen);
            Assert.Contains("Condition: 首次胜利", screen);

            // The wait lets the unlock notice appear after the result closes. One win takes stars
            // from 0 to 1 of 13, opens the next stage, brings back the map music and leaves energy
            // at 48.
            game.Run("click OK", "wait 1.5");
            screen = game.Show();
            Assert.Contains("Stars: 1/13", screen);
            Assert.Contains("新关卡已开启：树林", screen);
            Assert.Contains("Name: 树林", screen);
            Assert.Contains("BGM: bgm_main", screen);
            Assert.Equal(48, user.Energy);
            Assert.Equal(1, user.Stages["1"].Star);
        }
    }

    [Fact]
    public void OtherPlayersRecordsAreListedAndPlayed()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User first = game.ToMain();
            game.Run("click Map", "click 00ChapterButton", "click White_Dialog", "click Level0", "click Auto", "wait 60", "click OK");

            // UseDevice switches to a new client, so ToMain creates a second account. That account
            // then lists and replays the first account's record for the same stage.
            game.UseDevice("second");
            game.ToMain();
            game.Run("click Map", "click 00ChapterButton", "click White_Dialog", "click Records");
            string screen = game.Show();
            Assert.Contains("Name: " + first.NickName, screen);
            Assert.Contains("Level: LV.1", screen);

            game.Run("click ButtonStageRecord(Clone)", "wait 60");
            screen = game.Show();
            Assert.Contains("Result: 战斗胜利", screen);
            Assert.Contains("Name: " + first.NickName, screen);
        }
    }

    [Fact]
    public void ACounterGoesStraightToBattleForNoEnergyAndAutoClearWantsTheMonthlyCard()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = game.ToMain();
            game.WinChapterOne();
            // The clicks close the boxes and dialogs left by winning chapter one before the map's
            // auto-clear is tried.
            game.Run("click Alpha_MsgBox", "click Cancel", "click White_Dialog", "click Back", "click Map", "click ClearCounter");
            Assert.Contains("月卡用户才能使用自动清除", game.Show());
            Assert.True(user.Stages["1"].Counter);

            // Energy is noted first, so the assert can show that the counter battle cost none of
            // it.
            int energy = user.Energy;
            game.Run("click Alpha_MsgBox", "click 00ChapterButton");
            Assert.Contains("== BattleGround", game.Show());
            game.Run("click Auto", "wait 60", "click OK");
            Assert.Equal(energy, user.Energy);
            Assert.False(user.Stages["1"].Counter);

            game.UseDevice("card user");
            user = game.ToMain();
            // MarkPaid with the package product and an amount of 0 gives this account the monthly
            // card. After that, auto-clear pays its reward and clears the counter flag.
            game.Server.MarkPaid(user.Uid, "com.sysalin.cashpackage", 0);
            game.WinChapterOne();
            game.Run("click Alpha_MsgBox", "click Cancel", "click White_Dialog", "click Back", "click Map", "click ClearCounter");
            Assert.Contains("金币 100 经验 20", game.Show());
            Assert.False(user.Stages["1"].Counter);
        }
    }

    [Fact]
    public void BattleSpeedGoesTo4xOnlyAfterTheFirstRecharge()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = game.ToNickname();
            // Level 10 makes 2x available on the first press. A second press without a recharge
            // falls back to 1x and shows the first-recharge message.
            user.Level = 10;
            game.Run("click Start", "click Map", "click 00ChapterButton", "click White_Dialog", "click Level0", "click Accelerate");
            Assert.Contains("Label: 2x", game.Show());
            game.Run("click Accelerate");
            Assert.Contains("完成首次充值可以开启4倍速战斗", game.Show());
            Assert.Contains("Label: 1x", game.Show());

            game.Server.MarkPaid(user.Uid, "com.sysalin.cash50", 50);
            // After a paid recharge of 50, the next stage's battle starts again at 1x, and two
            // presses reach 4x.
            game.Run("click Alpha_MsgBox", "click Auto", "wait 60", "click OK", "click 00ChapterButton", "click Level1", "click Accelerate", "click Accelerate");
            Assert.Contains("Label: 4x", game.Show());
        }
    }

    [Fact]
    public void AManualRoundSendsTheReadyCardsThePlayerKeeps()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = game.ToMain();
            game.Run("click Map", "click 00ChapterButton", "click White_Dialog", "click Level0");
            // Ready cards start ticked, and clicking one unticks it.
            Assert.Contains("a1 山贼 90/300 wait 0 [x]", game.Show());
            game.Run("click a1");
            Assert.Contains("a1 山贼 90/300 wait 0 [ ]", game.Show());
            // With a1 unticked, the two Manual presses send an empty card list, and a2 is then
            // ready and ticked.
            game.Run("click Manual", "click Manual");
            Assert.Equal(string.Empty, user.ManualCards);
            Assert.Contains("a2 木叶忍者 120/400 wait 0 [x]", game.Show());

            // Unticking a2 before the round leaves a3 as the only card sent.
            game.Run("click a2", "click Manual");
            Assert.Equal("a3", user.ManualCards);
            Assert.Contains("a2 木叶忍者 120/400 wait 0 [ ]", game.Show());
        }
    }
}
