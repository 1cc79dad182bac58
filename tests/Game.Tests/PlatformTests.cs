/*
 * These tests run login through platform SDKs by sending the callbacks the native side would send
 * into the client with "send". SdkLogin selects the master login engine, answers the SDK's init
 * with the config, opens the UC login and returns a token. The first test checks that a new token
 * leads to naming and that the same token logs straight back in. SocialLoginTests checks that the
 * Facebook and VK buttons depend on the language and that a refused sign-in shows a failure
 * message.
 */
using Xunit;

/// <summary>Platform ("master") login.</summary>
public class PlatformTests
{
    /// <summary>
    /// This assignment is passed to ToLogin to select the master login engine.
    /// </summary>
    private const string Master = "GameClient.m_eLoginEngry=Master";

    /// <summary>Account opens the UC login once the SDK's init has answered; the SDK then answers
    /// with a token: what the native side sends.</summary>
    private static void SdkLogin(GameRun game, string token)
    {
        game.ToLogin(Master);
        // Newlines become spaces so the whole config goes in one send command. Account reaches the
        // SDK login only after this init answer.
        game.Run("send GameClient readFileCallback " + game.ConfigText.Replace("\n", " "));
        Assert.Contains("UCGameSdk.login", game.Run("click Account"));
        game.Run("send LoginRegisterUI masterLoginCallback " + token);
    }

    [Fact]
    public void ANewPlatformAccountPicksItsServerNamesItselfAndComesBackStraightIn()
    {
        using (GameRun game = new GameRun())
        {
            SdkLogin(game, "uc-token-1");
            Assert.Contains("== SetNickUI", game.Show());
            game.Run("click Start");
            string screen = game.Show();
            Assert.Contains("== MainInterface", screen);
            // A new token lands on naming, and after Start exactly one master account exists.
            Assert.Single(game.Server.MasterAccounts);

            // The same token again skips naming, and no second user is created.
            SdkLogin(game, "uc-token-1");
            Assert.Contains("== MainInterface", game.Show());
            Assert.Single(game.Server.Users);

            game.WinChapterOne();
            // For a platform account, clearing a chapter shows no share text, and the next dialog
            // follows directly.
            game.Run("click Alpha_MsgBox");
            screen = game.Show();
            Assert.DoesNotContain("我通关了", screen);
            Assert.Contains("* White_Dialog", screen);
        }
    }
}

/// <summary>Facebook and VK login.</summary>
public class SocialLoginTests
{
    [Fact]
    public void FacebookAndVkSignInLogThePassportAccountInAndARefusalSaysSo()
    {
        using (GameRun game = new GameRun(language: "en"))
        {
            game.ToLogin("GameClient.m_eLoginEngry=Passport");
            string screen = game.Show();
            Assert.Contains("* Facebook", screen);
            Assert.DoesNotContain("VK", screen);

            // SetStatic turns the SDK's refuse flag on, so the Facebook sign-in fails and says so.
            game.SetStatic("Sdk", "SocialSignIn", "Refuse", true);
            game.Run("click Facebook");
            Assert.Contains("Sign-in failed", game.Show());

            game.SetStatic("Sdk", "SocialSignIn", "Refuse", false);
            game.Run("click Alpha_MsgBox", "click Facebook");
            Assert.Contains("== SetNickUI", game.Show());
            Assert.Single(game.Server.PassportAccounts);
        }
        // With Russian as the language, VK is offered and signs a passport account in.
        using (GameRun game = new GameRun(language: "ru"))
        {
            game.ToLogin("GameClient.m_eLoginEngry=Passport");
            game.Run("click VK");
            Assert.Contains("== SetNickUI", game.Show());
            Assert.Single(game.Server.PassportAccounts);
        }
    }
}
