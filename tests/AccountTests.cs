using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class AccountTests
    {
        const string Phone = "13800000001";

        /// <summary>
        /// Returns null when no Tips clone exists under Canvas, so tests use a null result to show
        /// that no reply from the server produced a tip.
        /// </summary>
        static string Tip() => Play.Find("Canvas/Tips(Clone)")?.GetComponentInChildren<Text>().text;
        /// <summary>
        /// Unlike Tip, this throws if the object is missing, so the object must already be shown.
        /// </summary>
        static string Label(string name) => Play.Find(name).GetComponentInChildren<Text>().text;
        static bool Shown(string name) => Play.Find(name) != null;

        /// <summary>From the login window: registers a phone with the code the server stand-in prints.</summary>
        static void Register(Play play, string phone)
        {
            play.Do("click RegisterButton\ntype PhoneNumInput " + phone + "\nclick SendVerificationCodeButton\nwait 0.2");
            // Last is used so that if the same phone asked for several codes, the newest printed
            // code is the one entered.
            string code = Regex.Matches(play.Log, "code for " + phone + " is (\\d+)").Last().Groups[1].Value;
            play.Do("type VerificationCodeInput " + code + "\ntype PasswordInput secret1\ntype ConfirmPasswordInput secret1\nclick RegisterButton\nwait 0.5");
        }

        /// <summary>Quits; a new session starts on the same saved data and server.</summary>
        static Session Restart(Play play)
        {
            // The old session must be closed before the new one starts so that only one session
            // runs the shared singletons and saved data.
            play.Session.Close();
            // The new session's output goes to a StringWriter that nothing reads, so play.Log does
            // not include anything the restarted session prints.
            Session s = new Session(new StringWriter());
            s.Start();
            return s;
        }

        /// <summary>
        /// Each script line must report success from Execute, and a failing line is passed as the
        /// assertion message so the report shows which command failed.
        /// </summary>
        static void Run(Session s, string commands) => Assert.All(commands.Split('\n'), l => Assert.True(s.Execute(l), l));

        [Fact]
        public void S2_AnOutOfDateVersionAsksToDownload()
        {
            using Play play = new Play(serverVersion: "2.0");
            Assert.True(Shown("CheckVersion(Clone)/Box/Button_yes"));
            // Yes opens the download page but leaves the game running; only No quits, as the Quit
            // flag checks before and after show.
            Assert.Contains("OpenURL http://download.example/", play.Do("click Button_yes"));
            Assert.False(play.Session.Quit);
            Assert.Contains("Application.Quit", play.Do("click Button_no"));
            Assert.True(play.Session.Quit);
        }

        [Fact]
        public void S4_SetupOpensLoginWithoutAnAccountElseTheAccountPage()
        {
            using Play play = new Play();
            Assert.False(Shown("CheckVersion(Clone)"));   // up to date: no prompt
            play.Do("click Setup");
            Assert.True(Shown("LoginWindown"));
            // A visitor login ends on the role window, so Close dismisses it before Setup is
            // clicked again to reach the account page.
            play.Do("click VisitorLoginButton\nwait 0.5\nclick Close\nclick Setup");
            Assert.Equal("Visitor", Label("AccountWindown/Account"));
            play.Do("click ChangeAccountButton");
            Assert.True(Shown("LoginWindown"));
            Assert.False(Shown("AccountWindown"));
        }

        [Fact]
        public void S5_StartLogsASavedAccountInWithoutAsking()
        {
            using Play play = new Play();
            play.Do("click StartPage");
            Assert.True(Shown("LoginWindown"));
            play.Do("click VisitorLoginButton\nwait 0.5\ntype NameInput Amy\nclick PlayGameButton\nwait 0.5");
            // After the restart no scene is loaded yet; clicking StartPage alone must reach Menu
            // with the saved role, with no login window in between.
            Session s = Restart(play);
            Assert.Null(GameSceneManager.Instance.Scene);
            Run(s, "click StartPage\nwait 0.5");
            Assert.Equal("Menu", GameSceneManager.Instance.Scene);
            Assert.Equal("Amy", NetWorkControl.Instance.playerInfo.name);
        }

        [Fact]
        public void A1_LoginChecksThePhoneThenAsksTheServer()
        {
            using Play play = new Play();
            play.Do("click Setup");
            Register(play, Phone);   // logs in: no role yet
            // The phone number starts with 12, so client-side validation rejects it before any
            // request is made.
            play.Do("click BackButton\ntype PhoneNumInput 12800000001\ntype PasswordInput secret1\nclick LoginButton\nwait 0.3");
            Assert.True(Shown("ErroePhoneNumTip"));
            Assert.Null(Tip());   // nothing sent
            play.Do("type PhoneNumInput " + Phone + "\ntype PasswordInput wrong1\nclick LoginButton\nwait 0.3");
            Assert.Equal("密码错误，请确认您的密码。", Tip());
            play.Do("type PasswordInput secret1\nclick LoginButton\nwait 0.3");
            // The right password logs in, and the role window opens because this account has no
            // role yet.
            Assert.True(Shown("GenderWindown"));
            play.Do("type NameInput Tom\nclick PlayGameButton\nwait 0.5");
            // After the restart, Setup opens the account page, so ChangeAccountButton is needed to
            // get back to the login window.
            Run(Restart(play), "click Setup\nclick ChangeAccountButton\ntype PhoneNumInput " + Phone +
                          "\ntype PasswordInput secret1\nclick LoginButton\nwait 0.5");
            Assert.Equal("Menu", GameSceneManager.Instance.Scene);
            Assert.Equal("Tom", NetWorkControl.Instance.playerInfo.name);
        }

        [Fact]
        public void A2_VisitorLogsInWithoutAPhoneAndReportsNothing()
        {
            using Play play = new Play();
            play.Do("click Setup\nclick VisitorLoginButton\nwait 0.5");
            Assert.True(Shown("GenderWindown"));   // the visitor has no role yet
            Assert.Equal("Visitor", NetWorkControl.Instance.playerAccount.mobile);
            play.Do("type NameInput Amy\nclick PlayGameButton\nwait 0.5");
            Assert.Equal("Menu", GameSceneManager.Instance.Scene);
            // A visitor's game message is expected to queue no HTTP request at all.
            NetWorkControl.Instance.SendGameMeg(1, 1, "0", "0", "0");
            Assert.Empty(NetWorkControl.HttpRequestList);
        }

        [Fact]
        public void A3_RegisterSendsACodeLocksTheButtonAndLogsIn()
        {
            using Play play = new Play();
            play.Do("click Setup\nclick RegisterButton\ntype PhoneNumInput 1380000\nclick SendVerificationCodeButton");
            Assert.True(Shown("ErrorPhoneNumTip"));
            Assert.DoesNotContain("GameServer: code", play.Log);
            play.Do("type PhoneNumInput " + Phone + "\nclick SendVerificationCodeButton\nwait 2.1");
            Button send = Play.Find("SendVerificationCodeButton").GetComponent<Button>();
            Assert.False(send.interactable);
            // The send button's countdown starts when the code is sent; after the 2.1-second wait
            // it must read 118s, and after a further 118 seconds it must be enabled again with its
            // original text.
            Assert.Equal("118s", Label("SendVerificationCodeButton"));
            string code = Regex.Match(play.Log, "code for " + Phone + " is (\\d+)").Groups[1].Value;
            // A wrong code still passes the client-side checks and reaches the server, which
            // answers with a tip.
            play.Do("type VerificationCodeInput 0000\ntype PasswordInput secret1\ntype ConfirmPasswordInput secret1\nclick RegisterButton\nwait 0.3");
            Assert.Equal("验证码错误，请输入正确的验证码。", Tip());
            play.Do("type VerificationCodeInput " + code + "\nclick RegisterButton\nwait 0.5");
            Assert.True(Shown("GenderWindown"));
            Assert.Equal(Phone, NetWorkControl.Instance.playerAccount.mobile);
            // This wait is counted from the 2.1-second point, so the countdown has run out by now.
            play.Do("wait 118");
            Assert.True(send.interactable);
            Assert.Equal("发送验证码", Label("SendVerificationCodeButton"));
        }

        [Fact]
        public void A4_CreateRoleTakesGenderNameAndBirthYear()
        {
            using Play play = new Play();
            // BackButton on the role window must return to the login window without creating a
            // role.
            play.Do("click Setup\nclick VisitorLoginButton\nwait 0.5\nclick BackButton");
            Assert.True(Shown("LoginWindown"));
            Assert.False(Shown("GenderWindown"));
            play.Do("click VisitorLoginButton\nwait 0.5\nclick PlayGameButton\nwait 0.3");
            Assert.True(Shown("NameTip"));   // no name: nothing sent
            Assert.DoesNotContain("创建角色成功", play.Log);
            // The Check mark's scale marks the selected gender: one means shown and zero means
            // hidden, and male is selected by default.
            Assert.Equal(Vector3.one, Play.Find("MaleButton/Check").transform.localScale);
            // Eight characters are typed but only six are kept. The drag scrolls the year list so
            // that 2017 sits at the centre, which the y position near zero confirms.
            play.Do("click FemaleButton\ntype NameInput 小明小明小明小明\ndrag FScroll 960,440 960,560\nwait 0.3");
            Assert.Equal(Vector3.zero, Play.Find("MaleButton/Check").transform.localScale);
            Assert.Equal("小明小明小明", Play.Find("NameInput").GetComponent<InputField>().text);   // 12 bytes
            Assert.False(Shown("NameTip"));
            Assert.Equal(0f, Play.Find("FScroll/2017").transform.localPosition.y, 1);
            play.Do("click PlayGameButton\nwait 0.5");
            var role = NetWorkControl.Instance.playerInfo;
            // Female is expected to be stored as sexual 2, together with the chosen year 2017.
            Assert.Equal(("小明小明小明", 2, 2017), (role.name, role.sexual, role.year));
            Assert.Equal("Menu", GameSceneManager.Instance.Scene);
        }

        [Fact]
        public void A5_CloseHidesEveryWindowAndTheAccountIsKept()
        {
            using Play play = new Play();
            play.Do("click Setup");
            Register(play, Phone);
            play.Do("click Close");
            // Close shrinks AccountInfo to zero scale, so the panel itself remains found while
            // every window is gone.
            Assert.Equal(Vector3.zero, Play.Find("AccountInfo").transform.localScale);
            Assert.All(new[] { "AccountWindown", "RegisterWindown", "LoginWindown", "GenderWindown" }, w => Assert.False(Shown(w)));
            // The registered account has no role yet, so logging in again opens the role window,
            // and the role is created there.
            play.Do("click StartPage\ntype PhoneNumInput " + Phone + "\ntype PasswordInput secret1\nclick LoginButton\nwait 0.5\n" +
                    "click FemaleButton\ntype NameInput Amy\nclick PlayGameButton\nwait 0.5");
            Run(Restart(play), "click Setup");
            Assert.Equal(Phone, Label("AccountWindown/Account"));
            Assert.Equal("Amy", Label("AccountWindown/PlayerName"));
            // The expected age is the current year, but never less than 2019, minus 2015; for
            // example, in 2024 the label must read 9.
            Assert.Equal((Math.Max(2019, DateTime.Now.Year) - 2015).ToString(), Label("AccountWindown/Age"));
            Assert.Equal("role_04", Play.Find("AccountWindown/Player").GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void A6_NoNetworkOrAnErrorStatusShowsItsTip()
        {
            using Play play = new Play(start: false);
            // The variable is cleared in finally so that later tests in the same process run
            // online even if Start throws.
            Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
            try { play.Session.Start(); }
            finally { Environment.SetEnvironmentVariable("GAME_OFFLINE", null); }
            Assert.Equal("当前无网络，请连接网络后重试。", Tip());
            // The wait lets the offline tip go away before the login attempt, so the tip checked
            // next comes from the login reply.
            play.Do("wait 3\nclick Setup\ntype PhoneNumInput 13900000000\ntype PasswordInput secret1\nclick LoginButton\nwait 0.3");
            Assert.Equal("手机号错误，请确认您的手机号。", Tip());
        }

        [Fact]
        public void ErrorPage_AReplyThatIsNotJsonIsLoggedAndTheRequestsAfterItStillGoOut()
        {
            using Play play = new Play(start: false);
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once
            // so that the HttpListener can take that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using HttpListener page = new HttpListener();   // answers every request with an error page
            page.Prefixes.Add("http://127.0.0.1:" + port + "/");
            page.Start();
            var asked = new System.Collections.Concurrent.ConcurrentQueue<string>();
            // The background loop answers every request with the same HTML body and records each
            // path in arrival order; it runs until the process ends.
            Task.Run(async () =>
            {
                byte[] html = Encoding.UTF8.GetBytes("<html><body>Bad gateway</body></html>");
                while (true)
                {
                    HttpListenerContext c = await page.GetContextAsync();
                    asked.Enqueue(c.Request.Url.AbsolutePath);
                    c.Response.ContentType = "text/html";
                    c.Response.OutputStream.Write(html);
                    c.Response.Close();
                }
            });
            // GAME_SERVER points the session at this listener, so the version check and the
            // visitor login both get the HTML reply.
            Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
            play.Session.Start();   // the version check
            play.Do("click Setup\nclick VisitorLoginButton\nwait 0.5");
            // Both paths, in this order, show that a failed parse of the version reply does not
            // stop the later login request from being sent.
            Assert.Equal(new[] { "/api/game/version-check", "/api/game/login" }, asked);
            Assert.Contains("Error: Invalid character '<'", play.Log);
            // An unreadable version reply must not be treated as out of date.
            Assert.False(Shown("CheckVersion(Clone)"));
        }

        [Theory]
        [InlineData("13000000000", true), InlineData("19912345678", true), InlineData("17012345678", true)]
        [InlineData("12012345678", false), InlineData("1301234567", false), InlineData("130123456789", false)]
        [InlineData("1301234567a", false), InlineData("", false), InlineData(null, false)]
        public void PhoneRule_ElevenDigitsStartingThirteenToNineteen(string phone, bool ok)
        {
            // Both validators must agree. Valid numbers have exactly 11 digits, a leading 1 and a
            // second digit from 3 to 9. Shorter, longer, non-digit, empty and null input all fail.
            Assert.Equal(ok, LoginUse.ValidateMobile(phone));
            Assert.Equal(ok, RegisterUse.ValidateMobile(phone));
        }

        [Fact]
        public void RegisterFieldChecks_EachEmptyOrBadFieldShowsItsTipAndSendsNothing()
        {
            using Play play = new Play();
            // The second RegisterButton click is the submit on the register window, made with
            // every field empty; the first click only opens the window.
            play.Do("click Setup\nclick RegisterButton\nclick RegisterButton");
            Assert.True(Shown("ErrorPhoneNumTip"));
            play.Do("type PhoneNumInput " + Phone + "\nclick RegisterButton");
            Assert.False(Shown("ErrorPhoneNumTip"));
            Assert.True(Shown("VerificationCodeTip"));
            play.Do("type VerificationCodeInput 1234\nclick RegisterButton");
            Assert.True(Shown("PasswordTip"));
            // The password tip updates while typing, without another submit.
            play.Do("type PasswordInput secret1");
            Assert.False(Shown("PasswordTip"));
            play.Do("type PasswordInput abc");   // under 6 characters
            Assert.True(Shown("PasswordTip"));
            play.Do("type PasswordInput secret1\nclick RegisterButton");
            Assert.True(Shown("ConfirmPasswordTip"));
            // The mismatch tip shows after submit, and retyping the matching value hides it again
            // without a submit.
            play.Do("type ConfirmPasswordInput secret2\nclick RegisterButton\nwait 0.3");   // differs from the password
            Assert.True(Shown("ConfirmPasswordTip"));
            play.Do("type ConfirmPasswordInput secret1\nwait 0.3");
            Assert.False(Shown("ConfirmPasswordTip"));
            Assert.Null(Tip());   // nothing sent: the server would have answered with a tip
        }

        [Fact]
        public void StatusCodes_SuccessIsTrueAnErrorShowsItsTip()
        {
            using Play play = new Play();
            // Every listed success code returns true and shows no tip.
            Assert.All(new[] { 200101, 201101, 201102, 201103, 201501, 204101 }, c => Assert.True(HTTPStatusCode.CheckStatusCode(c)));
            Assert.False(HTTPStatusCode.CheckStatusCode(123));   // unknown: false; no tip for it or a success
            Assert.Null(Tip());
            // Each error code returns false and replaces the tip with its own message, which is
            // read right after each call.
            foreach (var (code, tip) in new[] { (4221004, "帐号已经存在。"), (401104, "手机号或密码错误，请确认后再次登录。"), (4221018, "验证码错误，请输入正确的验证码。") })
            {
                Assert.False(HTTPStatusCode.CheckStatusCode(code));
                Assert.Equal(tip, Tip());
            }
        }
    }
}
