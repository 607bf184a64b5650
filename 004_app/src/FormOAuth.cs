using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace app
{
    /// <summary>
    /// Signs in with QQ or Weibo: shows the provider's token sign-in page and closes with OK on
    /// the redirect that carries the token, or Cancel when closed.
    /// </summary>
    public class FormOAuth : Form
    {
        private WebBrowser webBrowser;

        public FormOAuth()
        {
            this.webBrowser = new WebBrowser();
            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.Navigating += new WebBrowserNavigatingEventHandler(this.webBrowser_Navigating);
            this.ClientSize = new Size(600, 420);
            this.Controls.Add(this.webBrowser);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Properties.Resources.AppName;
            this.Load += new EventHandler(this.FormOAuth_Load);
        }

        public LoginType LoginType { get; set; }
        public string AccessToken { get; private set; }
        public long ExpiresIn { get; private set; }
        public string UID { get; private set; }

        private static string Setting(string key)
        {
            return Program.Settings[key];
        }

        private void FormOAuth_Load(object sender, EventArgs e)
        {
            bool qq = LoginType == LoginType.QQ;
            string url = Setting(qq ? "QQAuthorizeUrl" : "WeiboAuthorizeUrl")
                + "?response_type=token&client_id=" + HttpUtility.UrlEncode(Setting(qq ? "QQClientId" : "WeiboClientId"))
                + "&redirect_uri=" + HttpUtility.UrlEncode(Setting("OAuthRedirectUrl"));
            webBrowser.Navigate(url);
        }

        private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (CheckRedirect(e.Url))
                e.Cancel = true;
        }

        /// <summary>
        /// On the redirect address, takes access_token, expires_in and uid from the fragment (or
        /// the query) and closes with OK; any other address is left to the browser.
        /// </summary>
        public bool CheckRedirect(Uri url)
        {
            if (url == null || !url.GetLeftPart(UriPartial.Path).Equals(Setting("OAuthRedirectUrl"), StringComparison.OrdinalIgnoreCase))
                return false;
            string data = url.Fragment.Length > 1 ? url.Fragment.Substring(1) : url.Query.TrimStart('?');
            var values = HttpUtility.ParseQueryString(data);
            if (string.IsNullOrEmpty(values["access_token"]))
                return false;
            long expiresIn;
            AccessToken = values["access_token"];
            ExpiresIn = long.TryParse(values["expires_in"], out expiresIn) ? expiresIn : 0;
            UID = values["uid"];
            DialogResult = DialogResult.OK;
            Close();
            return true;
        }
    }
}
