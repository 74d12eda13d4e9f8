/*
 * Drives the main VPN screen: it shows the selected server's flag and name, a connect shield whose
 * text and image follow OpenVPN state names, and traffic counters, and it opens the menu's other
 * windows and pages. The constructor registers the window with OpenVpnState as an IStateListener,
 * whose UpdateState and UpdateByteCount methods update the display. UpdateState also records the
 * last state string, and ConnectButton_Click reads it to choose between writing a client config
 * and starting OpenVPN through OpenVpnService.shared, or stopping it. A static instance field lets
 * other windows reach this one, and closing only hides it until a sign-out has emptied
 * AppData.username.
 */
using ValteLio.Object;
using ValteLio.Service;
using ValteLio.Util;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using static ValteLio.Service.OpenVpnState;

namespace ValteLio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IStateListener
    {
        /// <summary>
        /// Set in the constructor and read by ServerWindow to refresh the flag and server name
        /// after a new selection; it holds the most recently constructed main window.
        /// </summary>
        public static MainWindow instance;
        /// <summary>
        /// Last state string passed to UpdateState, including names the switch ignores;
        /// ConnectButton_Click decides between connecting and disconnecting from it.
        /// </summary>
        private string state;
        /// <summary>
        /// Starts true so that the constructor's showMenu call flips it to false and the menu
        /// begins collapsed.
        /// </summary>
        private bool isMenuShow = true;

        public MainWindow()
        {
            InitializeComponent();
            instance = this;
            Utils.CurrentWindow = this;
            txtUsername.Text = AppData.username;
            // Needs AppData.selectedServer to be set before this window is built, since its flag
            // and name are read here.
            SetLocationData();
            showMenu();
            // Registered before the optional auto-connect below, so this window is already
            // listening when that connection starts.
            OpenVpnState.AddStateListener(this);
            this.WindowState = WindowState.Normal;
            if (Properties.Settings.Default.connect_on_sign_in)
            {
                // Acts as if the shield were tapped; the handler uses neither its sender nor its
                // event arguments, so null is passed for both.
                ConnectButton_Click(null, null);
            }
        }

        public void SetLocationData()
        {
            // The flag image is resolved against this window's base URI, using the file name
            // App.GetFlagName gives for the country code.
            imgFlag.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(this), App.GetFlagName(AppData.selectedServer.CountryCode)));
            txtCountry.Text = AppData.selectedServer.Name;
        }

        /// <summary>
        /// Signs out without touching the credentials saved in settings, unlike
        /// SignOutButton_Click; emptying AppData.username before Close lets Window_Closing really
        /// close the window instead of hiding it.
        /// </summary>
        public void SignOutProc()
        {
            OpenVpnService.shared.StopOpenVpn();
            AppData.username = "";
            new LoginWindow().Show();
            this.Close();
        }

        /// <summary>
        /// Toggles the menu panel rather than only showing it: each call flips isMenuShow and then
        /// shows or collapses menuView to match.
        /// </summary>
        private void showMenu()
        {
            isMenuShow = !isMenuShow;
            if (isMenuShow)
            {
                menuView.Visibility = Visibility.Visible;
            }
            else
            {
                menuView.Visibility = Visibility.Collapsed;
            }
        }

        void StateDisconnected()
        {
            // Dispatcher.Invoke runs the update synchronously on the UI thread, so this and the
            // other state methods, and UpdateByteCount, can be called from another thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                txtState.Text = "Tap Shield to Connect";
                imgState.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(this), "/Image/img_disconnected.png"));
            }));
        }

        void StateConnecting()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                txtState.Text = "Connecting";
                imgState.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(this), "/Image/img_connecting.png"));

            }));
        }

        void StateConnected()
        {
            Application.Current.Dispatcher.Invoke(new Action(() => {
                txtState.Text = "Tap Shield to Disconnect";
                imgState.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(this), "/Image/img_connected.png"));
                // The setting is read each time a connected state arrives, and it minimizes the
                // application's main window.
                if (Properties.Settings.Default.hide_app_on_connect)
                {
                    Application.Current.MainWindow.WindowState = WindowState.Minimized;
                }
            }));
        }

        void StateDisconnecting()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Only the text changes; the shield keeps whatever image the previous state left.
                txtState.Text = "Disconnecting";
            }));
        }

        void StateError()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // An error looks the same as a disconnect on screen, and ConnectButton_Click also
                // treats ERROR as ready to connect.
                txtState.Text = "Tap Shield to Connect";
                imgState.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.Windows.Navigation.BaseUriHelper.GetBaseUri(this), "/Image/img_disconnected.png"));
            }));
        }

        /// <summary>
        /// Maps an OpenVPN state name to one of four displays: the ten intermediate names show
        /// Connecting, CONNECTED shows connected, DISCONNECTED, EXITING and NOPROCESS show
        /// disconnected, and ERROR shows the error display. Any other name leaves the screen as it
        /// is, but is still stored in state.
        /// </summary>
        public void UpdateState(string state, string logmessage)
        {
            this.state = state;
            switch (state)
            {
                case "CONNECTING":
                case "NONETWORK":
                case "WAIT":
                case "RESOLVE":
                case "TCP_CONNECT":
                case "RECONNECTING":
                case "AUTH":
                case "GET_CONFIG":
                case "ASSIGN_IP":
                case "ADD_ROUTES":
                    StateConnecting();
                    break;
                case "CONNECTED":
                    StateConnected();
                    break;
                case "DISCONNECTED":
                case "EXITING":
                case "NOPROCESS":
                    StateDisconnected();
                    break;
                case "ERROR":
                    StateError();
                    break;
                default:
                    break;
            }
        }

        public void UpdateByteCount(long bytesIn, long bytesOut)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Integer division by 1,000,000 gives whole decimal megabytes, truncated:
                // 2,500,000 bytes shows 2, and anything under 1,000,000 shows 0.
                txtDownloaded.Text = String.Format("{0}", bytesIn / 1000000);
                txtUploaded.Text = String.Format("{0}", bytesOut / 1000000);
            }));
        }

        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            showMenu();
        }
        private void MenuOut_Click(object sender, MouseButtonEventArgs e)
        {
            showMenu();
        }
        private void AccountButton_Click(object sender, RoutedEventArgs e)
        {
            // Every menu action first calls showMenu, which flips the menu back to collapsed when
            // it was open.
            showMenu();
            Process.Start("https://www.vpnservice.example/Account/Login");
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            showMenu();
            SettingsWindow settingsWindow = new SettingsWindow();
            settingsWindow.Show();
        }

        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            showMenu();
            Process.Start("https://www.vpnservice.example/Home/Tour");
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            showMenu();
            SupportWindow supportWindow = new SupportWindow();
            supportWindow.Show();
        }

        private void SignOutButton_Click(object sender, RoutedEventArgs e)
        {
            showMenu();
            // Unlike SignOutProc, this path also clears the saved credentials and saves that
            // change, then follows the same stop, clear and reopen-login steps.
            Properties.Settings.Default.username = "";
            Properties.Settings.Default.password = "";
            Properties.Settings.Default.Save();
            OpenVpnService.shared.StopOpenVpn();
            AppData.username = "";
            new LoginWindow().Show();
            this.Close();
        }

        private void Server_Click(object sender, MouseButtonEventArgs e)
        {
            // Opened with Show rather than ShowDialog, so the main window stays usable while the
            // server list is open.
            ServerWindow serverWindow = new ServerWindow();
            serverWindow.Show();
        }

        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // Only NOPROCESS, EXITING and ERROR start a connection; every other stored state,
            // DISCONNECTED and the connecting states included, takes the stop branch.
            if (state.Equals("NOPROCESS") || state.Equals("EXITING") || state.Equals("ERROR"))
            {
                StateConnecting();
                String config = AppData.ovpnConfig + "\r\nremote " + AppData.selectedServer.IPAddress + " 1194";
                // The comparison is case-sensitive, so only exactly "UDP" selects ovpnConfigUdp;
                // any other value keeps ovpnConfig.
                if (AppData.selectedServer.Protocol.Equals("UDP"))
                {
                    config = AppData.ovpnConfigUdp + "\r\nremote " + AppData.selectedServer.IPAddress + " 1194";
                }
                string clientFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "openvpn", "client.ovpn");
                // Overwrites client.ovpn in the openvpn folder under the application directory on
                // every connect, before StartOpenVpn is called with the stored credentials.
                File.WriteAllText(clientFileName, config);
                OpenVpnService.shared.StartOpenVpn(AppData.username, AppData.password);
            }
            else
            {
                StateDisconnecting();
                // The shield image changes only when UpdateState next receives a state name that
                // sets one.
                OpenVpnService.shared.StopOpenVpn();
            }
        }

        /// <summary>
        /// Sets the wait cursor for the whole application while true; null restores the normal
        /// cursor.
        /// </summary>
        private void showLoading(bool isLoading)
        {
            if (isLoading)
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }
            else
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While AppData.username is non-empty, closing only hides the window and keeps it
            // registered as a state listener. Both sign-out paths empty it first, so their Close
            // closes and the closed window stops listening.
            if (!AppData.username.Equals(""))
            {
                e.Cancel = true;
                Hide();
            }
            else
            {
                OpenVpnState.RemoveStateListener(this);
            }
        }
    }
}
