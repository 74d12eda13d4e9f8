using System.Windows;

namespace ValteLio
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The resource path of a country's flag image, such as "/Image/Flag/GB.png".
        /// </summary>
        public static string GetFlagName(string countryCode)
        {
            return "/Image/Flag/" + countryCode + ".png";
        }
    }
}
