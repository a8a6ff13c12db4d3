/*
 * Runs a login dialog. The user enters a site address, and a worker thread asks the server for its
 * canonical host name. The outcome is passed back to the UI thread through the Dispatcher. On
 * success, an embedded browser expands and loads the authorization page. When that browser
 * navigates to a localhost address, the full address is kept and the dialog closes with a true
 * result. Failures re-enable the input and show one of two error messages.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Navigation;
using GaldeVik.RenteDexResponses;
using Newtonsoft.Json;

namespace GaldeVik.Windows
{
    /// <summary>
    ///     Interaction logic for LoginForm.xaml
    /// </summary>
    public partial class LoginForm : Window
    {
        public string UrlWithAuthenticationInfo { get; set; }

        public string UserUrl { get; set; }

        public LoginForm()
        {
            InitializeComponent();
            // The browser starts collapsed, and the ExpandBrowser storyboard grows it once the
            // address has been validated.
            Browser.Height = 0;
            LoginWindow.Background = SystemColors.ControlBrush;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // Disabling input stops a second lookup from starting while one is running; the two
            // failure handlers turn it back on.
            UrlTextBox.IsEnabled = false;
            OkButton.IsEnabled = false;
            GetValidRenteDexUrl();
        }

        private void GetValidRenteDexUrl()
        {
            if (string.IsNullOrEmpty(UrlTextBox.Text))
            {
                UrlValidationFailed();
                return;
            }

            // The request runs off the UI thread so the window stays responsive, which is why
            // every result below is queued with Dispatcher.BeginInvoke instead of touching
            // controls directly.
            var thread = new Thread(GetCanonicalHostName);
            thread.Start(UrlTextBox.Text.Trim());
        }

        private void GetCanonicalHostName(object url)
        {
            string result;
            if (JsonMessageSender.SendJsonGetRequest(JsonEndpoints.GetHostNameInfoEndpoint((string) url), out result))
            {
                try
                {
                    HostNameResponse response = JsonConvert.DeserializeObject<HostNameResponse>(result);
                    if (response == null || response.CanonicalHostName == null)
                    {
                        Dispatcher.BeginInvoke(new Action(WebsiteUnavailable));
                        return;
                    }
                    // Set before UrlValidated is queued, so the browser navigates to the canonical
                    // name rather than the typed text.
                    UserUrl = response.CanonicalHostName;
                }
                catch (JsonException)
                {
                    // A reply that is empty, not valid JSON or JSON of another shape is reported as an
                    // unreachable site, while a failed request counts as an invalid address.
                    Dispatcher.BeginInvoke(new Action(WebsiteUnavailable));
                    return;
                }
                Dispatcher.BeginInvoke(new Action(UrlValidated));
                return;
            }
            Dispatcher.BeginInvoke(new Action(UrlValidationFailed));
        }

        private void WebsiteUnavailable()
        {
            UrlTextBox.IsEnabled = true;
            OkButton.IsEnabled = true;
            ErrorLabel.Content = Properties.Resources.WEBSITE_UNAVAILABLE;
        }

        private void BrowserNavigating(object sender, NavigatingCancelEventArgs e)
        {
            string uri = e.Uri.ToString();
            if (uri.Contains("login/signup") && e.Uri.IsAbsoluteUri &&
                (e.Uri.Scheme == Uri.UriSchemeHttp || e.Uri.Scheme == Uri.UriSchemeHttps))
            {
                // Sign-up pages open in the default browser, and the embedded browser is sent back
                // to the authorization page.
                System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
                Browser.Navigate(new Uri(JsonEndpoints.GetAuthorizationUrl(UserUrl)));
            }

            // A localhost address is treated as the end of authentication, and the whole URL,
            // including its query, is handed to the caller.
            if (uri.StartsWith("http://localhost"))
            {
                FinishAuthentication(uri);
            }
        }

        private void UrlValidationFailed()
        {
            UrlTextBox.IsEnabled = true;
            OkButton.IsEnabled = true;
            ErrorLabel.Content = Properties.Resources.LOGIN_INVALID_URL;
        }

        private void LoginWindowLoaded(object sender, RoutedEventArgs e)
        {
            UrlTextBox.Focus();
        }

        private void WindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Centers the window in the work area whenever its size changes, such as when the
            // browser expands.
            Top = (SystemParameters.WorkArea.Height - e.NewSize.Height)/2;
            Left = (SystemParameters.WorkArea.Width - e.NewSize.Width)/2;
        }

        private void UrlValidated()
        {
            // Once authorization starts, the dialog can no longer be cancelled from this button.
            CancelButton.IsEnabled = false;
            BeginStoryboard((System.Windows.Media.Animation.Storyboard) Resources["ExpandBrowser"]);
            Browser.Navigate(new Uri(JsonEndpoints.GetAuthorizationUrl(UserUrl)));
        }

        private void FinishAuthentication(string redirectUrl)
        {
            UrlWithAuthenticationInfo = redirectUrl;
            DialogResult = true;
            // Overwrites the authtkt cookie for the canonical host with an empty value before the
            // window closes.
            Application.SetCookie(new Uri("https://" + UserUrl), "authtkt=");
            Close();
        }
    }
}
