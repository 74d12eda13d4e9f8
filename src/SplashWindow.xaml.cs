/*
 * Shows the splash screen for one second, then opens LoginWindow and closes itself.
 */
using ValteLio.Object;
using ValteLio.Service;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace ValteLio
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
            // The task is kept in Initialization; the await inside resumes on the UI thread, so
            // gotoNextWindow can create and show windows.
            Initialization = InitializeAsync();
        }

        public Task Initialization { get; private set; }

        async Task InitializeAsync()
        {
            await Task.Delay(1000); 
            gotoNextWindow();
        }

        private void gotoNextWindow()
        {
            new LoginWindow().Show();
            this.Close();
        }
    }
}
