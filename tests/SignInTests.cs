/*
 * These tests cover signing in and out from the welcome screen: its picture slides, the panel's
 * own fields, the account dialog, QQ OAuth, sign-out and the expiry of a bad token.
 * Ui.StartSignedOut first signs out any session an earlier test left on the shared engine.
 * Ui.Dialogs runs a timer that answers modal forms and closes message boxes while saving their
 * text. The timer keeps ticking inside modal loops, so a click that opens a message box returns
 * with its text already recorded. Replies from the server arrive later, so the tests wait for them
 * with TestEngine.WaitFor.
 */
using System;
using System.Windows.Forms;
using app;
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Engine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class SignInTests
    {
        [Fact]
        public void WelcomeScreenShowsAndItsPicturesMoveOn()
        {
            using (FormMain form = Ui.StartSignedOut())
            {
                Assert.Null(form.MainPanel);
                NavigationView pictures = Ui.Find<NavigationView>(form.LoginPanel, "navigationView");
                Assert.True(pictures.IsFirst);
                // Waits up to 8 seconds for the pictures to move past the first one by themselves.
                // Btn_prev then brings them back to the first, and btnNext stays visible.
                TestEngine.WaitFor(() => !pictures.IsFirst, 8);
                TestEngine.Pump(1000);
                Ui.Call(form.LoginPanel, "btnPrev_Click", null, EventArgs.Empty);
                Assert.True(pictures.IsFirst);
                Assert.True(Ui.Find<Button>(form.LoginPanel, "btnNext").Visible);
            }
        }

        [Fact]
        public void SignInReachesTheBabyList()
        {
            using (FormMain form = Ui.StartSignedIn())
            {
                Assert.True(Engine.Instance.IsLogin());
                Assert.Equal("Mom", Engine.Instance.User.TitleName);
                // The default account's babies come back in this order, as IDs 2001 and 2002, and
                // the list control shows both.
                Assert.Equal(new long[] { 2001, 2002 }, Engine.Instance.User.BabyList.ConvertAll(b => b.ID));
                Assert.Equal(2, Ui.Field<BabyListControl>(form.MainPanel, "babyListControl").BabyNum);
            }
        }

        [Fact]
        public void EmptyFieldsOrAWrongPasswordStayOnTheWelcomeScreen()
        {
            using (FormMain form = Ui.StartSignedOut())
            using (var dialogs = new Ui.Dialogs())
            {
                // With only the account filled in, the check for an empty name or password shows
                // its message without contacting the server, so Messages[0] can be read right
                // after the click.
                form.LoginPanel.mAccount = Ui.Account;
                Ui.Click(form.LoginPanel, "btn_login");
                Assert.Equal(app.Properties.Resources.ErrorInputNameORPassword, dialogs.Messages[0]);

                // A wrong password is rejected by the server, so its message arrives later. The
                // test waits for a second message, compares it with the exact text given here, and
                // expects the panel back at Idle and no one signed in.
                form.LoginPanel.mPassword = "wrong";
                Ui.Click(form.LoginPanel, "btn_login");
                TestEngine.WaitFor(() => dialogs.Messages.Count == 2);
                Assert.Equal("用户名或密码错误", dialogs.Messages[1]);
                Assert.Equal(ConnectionState.Idle, form.LoginPanel.ConnectState);
                Assert.False(Engine.Instance.IsLogin());
            }
        }

        [Fact]
        public void AccountDialogSignsIn()
        {
            using (FormMain form = Ui.StartSignedOut())
            using (new Ui.Dialogs(dialog =>
            {
                // The Dialogs timer hands this callback each modal form once. It fills in the
                // default account and clicks btnLogin, and pbLoading is visible while that request
                // is still pending.
                var login = (FormLogin)dialog;
                login.UserName = Ui.Account;
                login.Password = Ui.Password;
                Ui.Click(login, "btnLogin");
                Assert.True(Ui.Find<PictureBox>(login, "pbLoading").Visible);
            }))
            {
                Ui.Call(form.LoginPanel, "lnkRALLANORLogin_LinkClicked", null, null);
                TestEngine.WaitFor(() => form.MainPanel != null);
                Assert.Equal(1001, Engine.Instance.User.UserID);
            }
        }

        [Fact]
        public void QQSignInTakesTheTokenFromTheRedirect()
        {
            // The answer hands the OAuth form a redirect whose fragment carries access_token, as
            // if the browser had navigated there.
            using (FormMain form = Ui.StartSignedOut())
            using (new Ui.Dialogs(dialog => ((FormOAuth)dialog).CheckRedirect(new Uri("https://apiuser.cloud.test:8443/oauth/done#access_token=qq-token&expires_in=7200"))))
            {
                // Already authorised, as after a failed sign-in: the button still asks QQ.
                Engine.Instance.DoAuth();
                // Waits until the engine is authorised before clicking btnQQ, so the test covers
                // the case where the QQ button must still ask QQ.
                TestEngine.WaitFor(() => Engine.Instance.IsAuth());
                Ui.Call(form.LoginPanel, "btnQQ_Click", null, EventArgs.Empty);
                TestEngine.WaitFor(() => form.MainPanel != null);
                Assert.Equal(1001, Engine.Instance.User.UserID);
            }
        }

        [Fact]
        public void OAuthFormKeepsTheTokenOfTheRedirectOnly()
        {
            TestEngine.Init();
            using (var oauth = new FormOAuth())
            {
                // A URL that is not the redirect returns false. The redirect returns true, reads
                // access_token, expires_in and uid from its fragment, and sets DialogResult to OK.
                Assert.False(oauth.CheckRedirect(new Uri("https://api.weibo.com/oauth2/authorize?client_id=x")));
                Assert.True(oauth.CheckRedirect(new Uri("https://apiuser.cloud.test:8443/oauth/done#access_token=weibo-token&expires_in=3600&uid=5001")));
                Assert.Equal("weibo-token", oauth.AccessToken);
                Assert.Equal(3600, oauth.ExpiresIn);
                Assert.Equal("5001", oauth.UID);
                Assert.Equal(DialogResult.OK, oauth.DialogResult);
            }
        }

        [Fact]
        public void SignOutReturnsToTheWelcomeScreen()
        {
            using (FormMain form = Ui.StartSignedIn())
            {
                // The private SignOut brings back the login panel, clears authorisation and sets
                // BabyList to null.
                Ui.Call(form, "SignOut");
                Assert.NotNull(form.LoginPanel);
                Assert.False(Engine.Instance.IsAuth());
                Assert.Null(Engine.Instance.User.BabyList);
            }
        }

        [Fact]
        public void AnInvalidTokenSignsOutOnceWithANotice()
        {
            using (FormMain form = Ui.StartSignedIn())
            using (var dialogs = new Ui.Dialogs())
            {
                // With an invalid token, two separate requests both fail. Pumping one more second
                // after the first notice checks that exactly one LoginExpired message appears and
                // that the user is signed out.
                CloudCommand.Token = "not-a-token";
                Engine.Instance.User.RequestBabyList();
                Engine.Instance.UpdateFileConfig();
                TestEngine.WaitFor(() => form.LoginPanel != null && dialogs.Messages.Count > 0);
                TestEngine.Pump(1000);
                Assert.Equal(new[] { app.Properties.Resources.LoginExpired }, dialogs.Messages);
                Assert.False(Engine.Instance.IsAuth());
            }
        }
    }
}
