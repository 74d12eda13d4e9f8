/*
 * Login screen that fills in saved credentials and can sign in automatically on start. It
 * authenticates against the API, then fetches the server list, opens MainWindow and closes itself.
 * A button click or the Enter key runs the same path: showLoading(true), then login, then
 * fetchServerList on success, then showLoading(false). Results go into AppData and the saved
 * settings. Errors are shown in message boxes, and because login catches its own exceptions, the
 * handlers' outer catches log only what escapes it.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValteLio.Model;
using ValteLio.Util;
using Newtonsoft.Json;
using Window = System.Windows.Window;

namespace ValteLio
{
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            Utils.CurrentWindow = this;

            edtEmail.Text = ValteLio.Properties.Settings.Default.username;
            edtPassword.Password = ValteLio.Properties.Settings.Default.password;

            string email = ValteLio.Properties.Settings.Default.username;
            string password = ValteLio.Properties.Settings.Default.password;
            // Auto sign-in needs the setting on and both saved values non-empty. The handler
            // ignores its arguments, so passing null is harmless.
            if (ValteLio.Properties.Settings.Default.sign_in_on_start && !email.Equals("") && !password.Equals(""))
            {
                this.SignInButton_Click(null, null);
            }
        }

        /// <summary>
        /// An async void handler has no caller to receive its exceptions, so they are caught and
        /// logged here; finally re-enables the inputs even after early returns.
        /// </summary>
        async void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            showLoading(true);
            try
            {
                await login();
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString());
            }
            finally
            {
                showLoading(false);
            }
        }

        void SignUpButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.vpnservice.example/Home/OrderService/0");
        }

        void ForgotPasswordButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.vpnservice.example/Home/ForgotPassword");
        }

        async Task login()
        {
            try
            {
                string username = edtEmail.Text;
                string password = edtPassword.Password;
                // Empty fields return silently with no message.
                if (username.Equals("") || password.Equals(""))
                {
                    showLoading(false);
                    return;
                }

                // The password is escaped so characters such as '/' stay in one path segment, for
                // example "a/b" is sent as "a%2Fb".
                var httpResponse = await HttpCall.Get(AppData.authenticateURL + username + "/" + Uri.EscapeDataString(password));
                string jsonString = await httpResponse.Content.ReadAsStringAsync();
                LoginResponse responseResult = JsonConvert.DeserializeObject<LoginResponse>(jsonString, Utils.jsonSerializerSettings);
                // Inputs are re-enabled before any message box, so the user can retry right away.
                showLoading(false);
                if (httpResponse.IsSuccessStatusCode)
                {
                    if (responseResult != null)
                    {
                        // A non-null ErrorMessage counts as a rejection even with a success
                        // status, and nothing is stored.
                        if (responseResult.ErrorMessage != null)
                        {
                            System.Windows.MessageBox.Show(this, responseResult.ErrorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        AppData.username = username;
                        AppData.password = password;

                        // Saved so the next start can fill in the fields and sign in
                        // automatically.
                        Properties.Settings.Default.username = username;
                        Properties.Settings.Default.password = password;
                        Properties.Settings.Default.Save();
                        
                        AppData.vpnGatewayId = responseResult.VPNGatewayID;
                        AppData.subscribedCountryCode = responseResult.SubscribedCountryCode;

                        // Must come after the assignments above, because the request URL reads
                        // AppData.username and vpnGatewayId.
                        await fetchServerList();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(this, "Json parsing error", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    Logger.Log("Http Status Code: " + httpResponse.StatusCode);
                    System.Windows.MessageBox.Show(this, "Http response failed", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(this, e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        async Task fetchServerList()
        {
            try
            {
                var httpResponse = await HttpCall.Get(AppData.serverListURL + AppData.username + "/" + AppData.vpnGatewayId);

                string jsonString = await httpResponse.Content.ReadAsStringAsync();
                ServerResponse responseResult = JsonConvert.DeserializeObject<ServerResponse>(jsonString, Utils.jsonSerializerSettings);
                showLoading(false);
                if (httpResponse.IsSuccessStatusCode)
                {
                    if (responseResult != null)
                    {
                        if (responseResult.ErrorMessage != null)
                        {
                            System.Windows.MessageBox.Show(this, responseResult.ErrorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        AppData.servers = responseResult.GatewayServers;

                        // There is no break, so the last matching server wins. A null list or a
                        // null CountryCode throws, and the catch below reports it.
                        foreach (Server server in AppData.servers)
                        {
                            if (server.CountryCode.Equals(AppData.subscribedCountryCode))
                            {
                                AppData.selectedServer = server;
                            }
                        }

                        // The new window is shown before this one closes; under WPF's default
                        // shutdown mode, closing the only open window first would end the
                        // application.
                        new MainWindow().Show();
                        this.Close();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(this, "Json parsing error", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    Logger.Log("Http Status Code: " + httpResponse.StatusCode);
                    System.Windows.MessageBox.Show(this, "Http response failed", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(this, e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Mouse.OverrideCursor sets the wait cursor for the whole application, and disabling every
        /// input blocks a second sign-in while one is running.
        /// </summary>
        private void showLoading(bool isLoading)
        {
            if (isLoading)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                edtEmail.IsEnabled = false;
                edtPassword.IsEnabled = false;
                SignInButton.IsEnabled = false;
                SignUpButton.IsEnabled = false;
                ForgotPasswordButton.IsEnabled = false;
            }
            else
            {
                Mouse.OverrideCursor = null;
                edtEmail.IsEnabled = true;
                edtPassword.IsEnabled = true;
                SignInButton.IsEnabled = true;
                SignUpButton.IsEnabled = true;
                ForgotPasswordButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Enter pressed anywhere in the grid behaves like clicking Sign In.
        /// </summary>
        async void Grid_KeyUpAsync(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                showLoading(true);
                try
                {
                    await login();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                }
                finally
                {
                    showLoading(false);
                }
            }
        }
    }
}
