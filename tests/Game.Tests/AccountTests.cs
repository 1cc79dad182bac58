using Xunit;

/// <summary>J5 account registration, J6 server list, J7 account menu.</summary>
public class AccountTests
{
    [Fact]
    public void RegistrationChecksEachFieldThenRegistersAndLogsIn()
    {
        using (GameRun game = new GameRun())
        {
            game.ToLogin();
            game.Run("click Account");
            string[][] checks =
            {
                new string[] { "type Account ", "请输入账号" },
                new string[] { "type Account abc", "用户名长度至少4位" },
                new string[] { "type Account abcd", "请输入合法的邮箱地址" },
                new string[] { "type Account player@example.cn", "请输入密码" },
                new string[] { "type Password1 12", "密码长度至少4位" },
                new string[] { "type Password1 1234", "请再次输入密码" },
                new string[] { "type Password2 1235", "两次输入的密码不一致" },
            };
            foreach (string[] check in checks)
            {
                game.Run(check[0], "click Register");
                Assert.Contains(check[1], game.Show());
                game.Run("click Alpha_MsgBox");
            }
            game.Run("type Password2 1234", "click Register");
            Assert.Contains("== SetNickUI", game.Show());
            foreach (StandInServer.Account account in game.Server.SppAccounts.Values)
                Assert.Equal("player@example.cn", account.UserName);
        }
    }

    [Fact]
    public void ServerListMarksTheSelectedServer()
    {
        using (GameRun game = new GameRun())
        {
            game.ToLogin();
            game.Run("click Account", "click Server");
            string screen = game.Show();
            Assert.Contains("== AccountLogin_ServerList", screen);
            Assert.Contains("Name: Stand-in 1", screen);
            game.Run("click Return");
            Assert.Contains("Name: Stand-in 1", game.Show());
        }
    }

    [Fact]
    public void AccountMenuHidesWhatSppLacksAndFindsPasswords()
    {
        using (GameRun game = new GameRun())
        {
            game.ToMain();
            game.Run("click Account");
            string screen = game.Show();
            Assert.Contains("* FindPassword", screen);
            Assert.DoesNotContain("BindEmail", screen);
            game.Run("click FindPassword", "click OK");
            Assert.Contains("请输入账号", game.Show());
            game.Run("click Alpha_MsgBox", "type Account nobody@example.cn", "click OK");
            Assert.Contains("账号不存在", game.Show());
        }
    }
}
