// The "AccountInfo" prefab that the start page opens: account page, login, register and create
// role (with the FScroll list of birth years), and the Close button. The windows start inactive;
// AccountInfoUse opens them.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the account prefab's object tree in code and hands each window's controls to the
    /// fields of that window's script. Every builder here returns a new object and keeps no state
    /// between calls.
    /// </summary>
    static class AccountPrefabs
    {
        /// <summary>
        /// The birth-year list runs from FirstYear to LastYear with one entry per year, 16 in all.
        /// DefaultYear sits at the list's centre and each later year is YearStep lower, so 2005 is
        /// at y 600 and 2020 at y -300.
        /// </summary>
        public const int FirstYear = 2005, LastYear = 2020, DefaultYear = 2015, YearStep = 60;

        /// <summary>
        /// This must run before anything loads "AccountInfo". Session clears the prefab table and
        /// calls this for every new session; calling it again only replaces the entry.
        /// </summary>
        public static void Register()
        {
            Engine.PrefabBuilders["AccountInfo"] = AccountInfo;
        }

        static GameObject AccountInfo()
        {
            // The root covers the whole screen, and its Image lies behind every window.
            GameObject root = Build.UI("AccountInfo", null, 0, 0, Screen.width, Screen.height);
            Build.Image(root);
            AccountInfoUse info = root.Add<AccountInfoUse>();
            info.AccountWindown = AccountWindow(root.transform);
            // Register before login: a login from the register window leaves it open underneath.
            info.RegisterWindown = RegisterWindow(root.transform);
            // Later siblings draw over earlier ones, so the gender window, added last of the four,
            // draws over the others.
            info.LoginWindown = LoginWindow(root.transform);
            info.GenderWindown = GenderWindow(root.transform);
            // The Close button is added after all the windows, so it is the root's last child and
            // draws over whichever window is open. Its click calls AccountInfoUse's Click.
            Build.Labelled("Close", root.transform, "X", 450, 350, 80, 80).onClick.AddPersistentListener(info, "Click");
            return root;
        }

        /// <summary>
        /// This is the shared frame for all four windows: a 1000 by 800 panel with an Image,
        /// inactive until AccountInfoUse shows it.
        /// </summary>
        static GameObject Window(string name, Transform parent)
        {
            GameObject w = Build.UI(name, parent, 0, 0, 1000, 800);
            Build.Image(w);
            w.SetActive(false);
            return w;
        }

        /// <summary>
        /// Hint and error labels start hidden unless shown is true, so the scripts only switch one
        /// on when it applies.
        /// </summary>
        static GameObject Tip(string name, Transform parent, string text, float y, bool shown = false)
        {
            GameObject tip = Build.Text(name, parent, text, 0, y).gameObject;
            tip.SetActive(shown);
            return tip;
        }

        static GameObject AccountWindow(Transform parent)
        {
            GameObject w = Window("AccountWindown", parent);
            AccountUse a = w.Add<AccountUse>();
            a.Player = Build.UI("Player", w.transform, 0, 200, 200, 200);
            Build.Image(a.Player, "Account/role_03");
            // The Age, PlayerName and Account texts start empty, and nothing here fills them.
            a.Age = Build.Text("Age", w.transform, "", 0, 50).gameObject;
            a.PlayerName = Build.Text("PlayerName", w.transform, "", 0, -20).gameObject;
            a.Account = Build.Text("Account", w.transform, "", 0, -90).gameObject;
            a.ChangeAccountButton = Build.Labelled("ChangeAccountButton", w.transform, "Change account", 0, -250, 300).gameObject;
            return w;
        }

        static GameObject LoginWindow(Transform parent)
        {
            GameObject w = Window("LoginWindown", parent);
            LoginUse l = w.Add<LoginUse>();
            Build.Text("Title", w.transform, "Log in", 0, 320);
            // The phone tip sits just under the phone field (at 110 against 180), so it reads as
            // that field's message.
            l.PhoneNumInput = Build.Input("PhoneNumInput", w.transform, 0, 180);
            l.ErroePhoneNumTip = Tip("ErroePhoneNumTip", w.transform, "Enter an 11-digit phone number starting 13-19", 110);
            l.PasswordInput = Build.Input("PasswordInput", w.transform, 0, 30);
            l.LoginButton = Build.Labelled("LoginButton", w.transform, "Log in", 0, -120).gameObject;
            l.VisitorLoginButton = Build.Labelled("VisitorLoginButton", w.transform, "Play as visitor", -250, -270, 300).gameObject;
            l.RegisterButton = Build.Labelled("RegisterButton", w.transform, "Register", 250, -270, 300).gameObject;
            return w;
        }

        static GameObject RegisterWindow(Transform parent)
        {
            GameObject w = Window("RegisterWindown", parent);
            RegisterUse r = w.Add<RegisterUse>();
            // Fields run down the window from y 300 to the two buttons at -320, and each tip sits
            // about 60 below the field it belongs to.
            r.PhoneNumInput = Build.Input("PhoneNumInput", w.transform, 0, 300);
            r.ErrorPhoneNumTip = Tip("ErrorPhoneNumTip", w.transform, "Enter an 11-digit phone number starting 13-19", 240);
            r.VerificationCodeInput = Build.Input("VerificationCodeInput", w.transform, -100, 160);
            // Its label is the one RegisterUse puts back when the countdown ends.
            r.SendVerificationCodeButton = Build.Labelled("SendVerificationCodeButton", w.transform, "发送验证码", 350, 160).gameObject;
            r.VerificationCodeTip = Tip("VerificationCodeTip", w.transform, "Enter the code sent to your phone", 100);
            r.PasswordInput = Build.Input("PasswordInput", w.transform, 0, 20);
            r.PasswordTip = Tip("PasswordTip", w.transform, "At least 6 characters", -40);
            r.ConfirmPasswordInput = Build.Input("ConfirmPasswordInput", w.transform, 0, -120);
            r.ConfirmPasswordTip = Tip("ConfirmPasswordTip", w.transform, "The passwords differ", -180);
            r.RegisterButton = Build.Labelled("RegisterButton", w.transform, "Register", 150, -320).gameObject;
            r.BackButton = Build.Labelled("BackButton", w.transform, "Back", -150, -320).gameObject;
            return w;
        }

        static GameObject GenderWindow(Transform parent)
        {
            GameObject w = Window("GenderWindown", parent);
            GenderSelectUse g = w.Add<GenderSelectUse>();
            g.MaleButton = Build.Labelled("MaleButton", w.transform, "Boy", -200, 300).gameObject;
            g.FemaleButton = Build.Labelled("FemaleButton", w.transform, "Girl", 200, 300).gameObject;
            foreach (GameObject b in new[] { g.MaleButton, g.FemaleButton })
            {
                // Each button gets a 40 by 40 marker placed 80 to the right of its centre.
                GameObject check = Build.UI("Check", b.transform, 80, 0, 40, 40);
                Build.Image(check);
                check.transform.SetAsFirstSibling();   // child 0: the selected marker
            }
            // The limit counts bytes: 12 takes 12 letters or 6 Chinese characters.
            g.NameInput = Build.Input("NameInput", w.transform, 0, 170, 12);
            // Unlike the other tips, NameTip is passed shown = true, so it starts visible.
            g.NameTip = Tip("NameTip", w.transform, "Enter a name", 110, true);
            // Birth years one under another; the one at the list's centre is picked.
            GameObject scroll = Build.UI("FScroll", w.transform, 0, -100, 300, 300);
            Build.Image(scroll);
            // Each year's Text is named by its year and placed at (DefaultYear - year) * YearStep,
            // for example 2016 at -60 and 2014 at 60, so the list opens with 2015 centred.
            for (int year = FirstYear; year <= LastYear; year++)
                Build.Text(year.ToString(), scroll.transform, year.ToString(), 0, (DefaultYear - year) * YearStep);
            // FScrollPage collects its children in its own Start, so the year Texts built above
            // are the items it moves.
            scroll.Add<FScrollPage.FScrollPage>();
            // Play and Back sit side by side below the list, whose 300-high area centred at -100
            // ends at -250.
            g.PlayGameButton = Build.Labelled("PlayGameButton", w.transform, "Play", 150, -330).gameObject;
            g.BackButton = Build.Labelled("BackButton", w.transform, "Back", -150, -330).gameObject;
            return w;
        }
    }
}
