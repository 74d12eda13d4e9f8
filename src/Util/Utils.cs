/*
 * Holds two static values shared across the program: a current window and JSON serializer
 * settings.
 */
using Newtonsoft.Json;
using System.Windows;

namespace ValteLio.Util
{
    public class Utils
    {
        public static Window CurrentWindow;

        public static JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
    }
}
