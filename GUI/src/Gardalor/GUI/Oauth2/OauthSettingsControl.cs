using System.Windows.Forms;

namespace Gardalor.GUI.Oauth2
{
    /// <summary>
    /// Stand-in for the OAuth2 sign-in of a mail account (Google, Yandex) that the monitoring e-mail settings use: the
    /// sign-in service of the mail provider is outside and not rebuilt. The dialog tells so and ends as cancelled, with
    /// no e-mail and no token; the settings keep the account they had.
    /// </summary>
    public class OauthSettingsControl : Form
    {
        public OauthSettingsControl(string smtpServer)
        {
            SmtpServer = smtpServer;
            Text = smtpServer;
            Load += (s, e) =>
            {
                MessageBox.Show(this, "OAuth2 sign-in to " + smtpServer + " is not available.", Text);
                DialogResult = DialogResult.Cancel;
            };
        }

        public string SmtpServer { get; }

        /// <summary>The signed-in account's address (none: the stand-in signs in nobody).</summary>
        public string InputEmail { get; private set; }

        public string RefreshToken { get; private set; }
    }
}
