using Xunit;

/// <summary>Account login and registration, server list, account menu.</summary>
public class AccountTests
{
    [Fact]
    public void RegistrationChecksEachFieldThenRegistersAndTheAccountLogsInOnAnotherDevice()
    {
        using (GameRun game = new GameRun())
        {
            game.ToLogin();
            game.Run("click Account", "click Register");
            // Rows run in order and each keeps the fields already typed, so each row fixes the
            // previous row's fault and reaches the next check. For example, "abc" fails on length,
            // "abcd" passes length but is not an email, and the email then lets the password
            // checks run.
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
                // Each error box must be closed before the next row can type and press Register.
                game.Run("click Alpha_MsgBox");
            }
            game.Run("type Password2 1234", "click Register");
            Assert.Contains("== SetNickUI", game.Show());
            foreach (StandInServer.Account account in game.Server.SppAccounts.Values)
                Assert.Equal("player@example.cn", account.UserName);
            game.Run("click Start");

            // A new device folder has no saved login, so this login can only succeed through the
            // account and password just registered.
            game.UseDevice("second");
            game.ToLogin();
            game.Run("click Account", "type Account player@example.cn", "type Password 9999", "click Login");
            Assert.Contains("用户名或密码错误", game.Show());
            game.Run("click Alpha_MsgBox", "type Password 1234", "click Login");
            Assert.Contains("== MainInterface", game.Show());
            // There is still one user: logging the same account in from the second device must not
            // create another.
            Assert.Single(game.Server.Users);

            game.Run("click Logout", "click Account", "type Account player@example.cn", "type Password 1234", "click Login");
            Assert.Contains("== MainInterface", game.Show());
            string login = game.Server.Requests.FindLast(r => r.StartsWith("/pp/spp.php?do=login"));
            // Logging in again after a logout must send no SESSION value from the earlier login.
            Assert.DoesNotContain("SESSION=", login);
        }
    }

    [Fact]
    public void AServerPickedFromTheListIsShownAndRegisteredOn()
    {
        using (GameRun game = new GameRun())
        {
            game.ToLogin();
            game.Run("click Account", "click Register");
            Assert.Contains("Name: Stand-in 1", game.Show());
            game.Run("click Server");
            string screen = game.Show();
            Assert.Contains("== AccountLogin_ServerList", screen);
            Assert.Contains("Name: Stand-in 2", screen);
            game.Run("click ServerElement_1", "click Return");
            Assert.Contains("Name: Stand-in 2", game.Show());

            game.Run("type Account player@example.cn", "type Password1 1234", "type Password2 1234", "click Register");
            foreach (StandInServer.Account account in game.Server.SppAccounts.Values)
                Assert.Equal("2", account.Server);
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

            game.UseDevice("passport");
            game.ToMain("GameClient.m_eLoginEngry=Passport");
            game.Run("click Account", "click BindEmail", "type Account me@example.cn", "type Password 4321", "click OK");
            Assert.Contains("绑定成功", game.Show());
            game.Run("click Alpha_MsgBox", "click ChangePassword", "type OldPassword 1111", "type Password1 5678", "type Password2 5678", "click OK");
            Assert.Contains("密码错误", game.Show());
            game.Run("click Alpha_MsgBox", "type OldPassword 4321", "click OK");
            Assert.Contains("密码已修改", game.Show());

            game.Run("click Alpha_MsgBox", "click Return", "click Logout", "click Account", "type Account me@example.cn", "type Password 5678", "click Login");
            Assert.Contains("== MainInterface", game.Show());
        }
    }
}
