/*
 * Lists AppData.servers as check-marked rows and lets the user pick one, which becomes
 * AppData.selectedServer, refreshes the main window through MainWindow.instance and closes this
 * window. BindServerList builds the rows in the same order as AppData.servers, and the click
 * handler relies on that order to map a row back to its server. A row click also sends an HTTP
 * request to change the account's subscribed country, and it stores the gateway id and country
 * code that come back. The optimal toggles instead select optimalServer without that request.
 */
using ValteLio.Model;
using ValteLio.Object;
using ValteLio.Service;
using ValteLio.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValteLio
{
    /// <summary>
    /// Interaction logic for ServerWindow.xaml
    /// </summary>
    public partial class ServerWindow : Window
    {
        /// <summary>
        /// Stays the current selection unless the list holds a GB entry.
        /// </summary>
        List<ServerData> serverDataList = new List<ServerData>();
        /// <summary>
        /// Takes the selection current when the window is built; if several GB entries exist,
        /// BindServerList leaves the last one in list order here.
        /// </summary>
        Server optimalServer = AppData.selectedServer;

        public ServerWindow()
        {
            InitializeComponent();
            BindServerList();
        }

        /// <summary>
        /// Builds one ServerData row per server, and only the row whose server Equals
        /// AppData.selectedServer gets the checked icon. If AppData.servers is null, the list view
        /// is left without a source.
        /// </summary>
        private void BindServerList()
        {
            if (AppData.servers == null) return;
            for (int i = 0; i < AppData.servers.Count; i++)
            {
                Server item = AppData.servers[i];
                ServerData serverDataItem = new ServerData();
                serverDataItem.CountryCode = item.CountryCode;
                serverDataItem.IPAddress = item.IPAddress;
                serverDataItem.serverName = item.Name;
                serverDataItem.flagName = App.GetFlagName(item.CountryCode);
                serverDataItem.isEnabled = false;
                serverDataItem.serverEnable = "/Image/ic_uncheck.png";
                serverDataItem.Protocol = item.Protocol;
                if (item.Equals(AppData.selectedServer))
                {
                    serverDataItem.isEnabled = true;
                    serverDataItem.serverEnable = "/Image/ic_check.png";
                }

                if (item.CountryCode.Equals("GB"))
                {
                    optimalServer = item;
                }

                serverDataList.Add(serverDataItem);
            }

            ServerListView.ItemsSource = serverDataList;
        }

        /// <summary>
        /// Sends a GET to the change-subscription URL with username, gateway id and the selected
        /// country code as path segments, for example base + "user1/7/DE". On a success status with
        /// a parsed body, a non-null ErrorMessage is shown; otherwise the returned gateway id and
        /// subscribed country replace the AppData values.
        /// </summary>
        private async System.Threading.Tasks.Task ChangeSubscribedCountryAsync()
        {
            try
            {
                HttpResponseMessage response = await HttpCall.Get(AppData.changeSubscriptionCountryURL +
                    AppData.username + "/" + AppData.vpnGatewayId + "/" + AppData.selectedServer.CountryCode);
                LoginResponse loginResponse = JsonConvert.DeserializeObject<LoginResponse>(await response.Content.ReadAsStringAsync(), Utils.jsonSerializerSettings);

                if (response.IsSuccessStatusCode)
                {
                    if (loginResponse != null)
                    {
                        if (loginResponse.ErrorMessage != null)
                        {
                            MessageBox.Show(this, loginResponse.ErrorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        else
                        {
                            AppData.vpnGatewayId = loginResponse.VPNGatewayID;
                            AppData.subscribedCountryCode = loginResponse.SubscribedCountryCode;
                            Logger.Log("Subscription country changed to " + AppData.subscribedCountryCode);
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, "Json parsing error", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                else
                {
                    // A failing status is logged and reported with a generic message, whatever the
                    // body held.
                    Logger.Log("Http Status Code: " + response.StatusCode);
                    MessageBox.Show(this, "Http response failed", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the request or from parsing end here and are shown as their
                // message.
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void ServerListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The row's content is the ServerData object BindServerList built for it.
            ServerData item = (ServerData)(sender as ListViewItem).Content;

            // The rows stand in the order of AppData.servers.
            AppData.selectedServer = AppData.servers[serverDataList.IndexOf(item)];
            // Refreshes the main window's flag and server name from the new selection.
            MainWindow.instance.SetLocationData();

            Close();

            // Runs after Close and is not awaited, so the click returns at once; the request reads
            // the selectedServer set above, so that assignment must come first.
            ChangeSubscribedCountryAsync(); // asynchronously
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Optimal_Checked(object sender, RoutedEventArgs e)
        {
            // Checking and unchecking do the same thing: both select optimalServer and close,
            // without the subscription country request that a row click sends.
            AppData.selectedServer = optimalServer;
            MainWindow.instance.SetLocationData();
            Close();
        }

        private void Optimal_UnChecked(object sender, RoutedEventArgs e)
        {
            AppData.selectedServer = optimalServer;
            MainWindow.instance.SetLocationData();
            Close();
        }
    }
}
