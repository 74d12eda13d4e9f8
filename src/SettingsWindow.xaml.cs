/*
 * Shows three saved preferences as toggles and writes each change back to Settings.Default right
 * away. The constructor copies the stored values into the toggles, and each Checked or UnChecked
 * handler sets one flag and calls Save, so a change persists without any separate save step.
 * MainWindow reads connect_on_sign_in when it is constructed and hide_app_on_connect when a
 * connected state arrives.
 */
using ValteLio.Model;
using ValteLio.Object;
using ValteLio.Properties;
using ValteLio.Service;
using ValteLio.Util;
using System.Windows;

namespace ValteLio
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
            toggleStart.IsChecked = Settings.Default.sign_in_on_start;
            toggleConnect.IsChecked = Settings.Default.connect_on_sign_in;
            toggleHide.IsChecked = Settings.Default.hide_app_on_connect;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Start_Toggle_Checked(object sender, RoutedEventArgs e)
        {
            Settings.Default.sign_in_on_start = true;
            Settings.Default.Save();
        }

        private void Start_Toggle_UnChecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.sign_in_on_start = false;
            Settings.Default.Save();
        }

        private void Connect_Toggle_Checked(object sender, RoutedEventArgs e)
        {
            Settings.Default.connect_on_sign_in = true;
            Settings.Default.Save();
        }

        private void Connect_Toggle_UnChecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.connect_on_sign_in = false;
            Settings.Default.Save();
        }

        private void Hide_Toggle_Checked(object sender, RoutedEventArgs e)
        {
            Settings.Default.hide_app_on_connect = true;
            Settings.Default.Save();
        }

        private void Hide_Toggle_UnChecked(object sender, RoutedEventArgs e)
        {
            Settings.Default.hide_app_on_connect = false;
            Settings.Default.Save();
        }
    }
}
