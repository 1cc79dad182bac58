/*
 * These tests reach map 2's maze stage by clearing map 1 and winning map 2's first stage, then
 * check maze play and the maze guide. ToMapTwo performs that setup and returns the user record,
 * which the tests check for room completion, cash, clear state and guide progress. The maze test
 * shows a paid reset: the first reset is free and each later one costs 20 gems until the gems run
 * out. The guide test counts the guide steps shown, first on the map and then inside the maze.
 */
using Xunit;

/// <summary>Maze, tutorials (the maze guide).</summary>
public class MazeTests
{
    /// <summary>Map 1 cleared and the first stage of map 2 won by playing: the maze stage is open.</summary>
    private static StandInServer.User ToMapTwo(GameRun game)
    {
        StandInServer.User user = game.ToMain();
        game.WinChapterOne();
        // ButtonMap002 opens map 2, where the first stage is won on Auto. The last wait lets the
        // unlock notice pass before the caller goes on.
        game.Run("click Alpha_MsgBox", "click Cancel", "click White_Dialog", "click ButtonMap002", "click 00ChapterButton", "click Level0", "click Auto", "wait 60", "click OK", "wait 1.5");
        return user;
    }

    [Fact]
    public void AMazeFloorIsFoughtResetFreeThenForCashAndAutoClearWantsTheMonthlyCard()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = ToMapTwo(game);
            // Two story dialogs play before the maze stage, and a second click on the chapter
            // button opens MazeUI.
            game.Run("click 00ChapterButton", "click White_Dialog", "click White_Dialog", "click 00ChapterButton");
            string screen = game.Show();
            Assert.Contains("== MazeUI", screen);
            Assert.Contains("Floor: 第1层", screen);

            game.Run("click Start", "click White_Dialog", "click White_Dialog");
            Assert.Contains("Floor: 第1层", game.Show());
            // Item0 is the first room. Winning its battle marks Done[0] in maze 2's record.
            game.Run("click Item0", "click White_Dialog", "click White_Dialog", "click White_Dialog", "click Auto", "wait 60");
            Assert.Contains("Result: 战斗胜利", game.Show());
            game.Run("click OK");
            Assert.Contains("monster (done)", game.Show());
            Assert.True(user.Mazes["2"].Done[0]);

            game.Run("click Return", "click Reset");
            Assert.Contains("迷宫已重置", game.Show());
            // The first reset is free. The next one asks for 20, so paying it takes cash from 100
            // to 80 and clears the room again.
            game.Run("click OK", "click Reset");
            Assert.Contains("重置迷宫需要20勾玉", game.Show());
            game.Run("click Agree");
            Assert.Equal(80, user.Cash);
            Assert.False(user.Mazes["2"].Done[0]);
            // Four more paid resets take cash from 80 to 0, so the fifth is refused for lack of
            // gems.
            for (int i = 0; i < 4; i++)
                game.Run("click OK", "click Reset", "click Agree");
            Assert.Equal(0, user.Cash);
            game.Run("click OK", "click Reset", "click Agree");
            Assert.Contains("钻石不足", game.Show());

            game.Run("click Alpha_MsgBox", "click Auto");
            Assert.Contains("月卡用户才能使用自动清除", game.Show());

            // With the monthly card, Auto on the maze clears it at once, pays 450 coins and sets
            // Clear.
            game.Server.MarkPaid(user.Uid, "com.sysalin.cashpackage", 0);
            game.Run("click Alpha_MsgBox", "click Back", "click Back", "click Map", "click ButtonMap002", "click 00ChapterButton", "click Auto");
            Assert.Contains("自动清除获得金币450", game.Show());
            Assert.True(user.Mazes["2"].Clear);
        }
    }

    [Fact]
    public void TheMazeGuideLeadsFromTheMapIntoTheMaze()
    {
        using (GameRun game = new GameRun())
        {
            StandInServer.User user = ToMapTwo(game);
            game.Run("click 00ChapterButton");
            string screen = game.Show();
            // The guide takes up at step 4 on the map, before MazeUI opens, and steps 7 to 9 run
            // inside the maze.
            Assert.Contains("迷宫指引 4", screen);
            Assert.DoesNotContain("== MazeUI", screen);

            game.Run("click White_Dialog");
            Assert.Contains("迷宫指引 5", game.Show());
            game.Run("click White_Dialog");
            Assert.Contains("迷宫指引 6", game.Show());
            game.Run("click 00ChapterButton");
            screen = game.Show();
            Assert.Contains("== MazeUI", screen);
            Assert.Contains("迷宫指引 7", screen);

            game.Run("click Start");
            Assert.Contains("迷宫指引 8", game.Show());
            game.Run("click White_Dialog");
            Assert.Contains("迷宫指引 9", game.Show());
            game.Run("click White_Dialog");
            Assert.DoesNotContain("迷宫指引", game.Show());
            // The last step shown, 9, is recorded in Fresh under key "7" as 7.
            Assert.Equal(7, user.Fresh["7"]);

            game.Run("click Item0");
            // Entering a room starts a second guide, steps 1 to 3, which is recorded under "8" as
            // 3.
            Assert.Contains("迷宫指引 1", game.Show());
            game.Run("click White_Dialog");
            Assert.Contains("迷宫指引 2", game.Show());
            game.Run("click White_Dialog");
            Assert.Contains("迷宫指引 3", game.Show());
            game.Run("click White_Dialog");
            Assert.DoesNotContain("迷宫指引", game.Show());
            Assert.Equal(3, user.Fresh["8"]);
        }
    }
}
