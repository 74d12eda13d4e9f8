/*
 * Appends timestamped messages to both the console and a log file next to the executable.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace ValteLio
{
    class Logger
    {
        public static readonly string LOG_FILE_NAME = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"ValteLio.log");

        /// <summary>
        /// Synchronized on the type, so concurrent calls cannot interleave their lines in the file.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Log(string msg)
        {
            msg = string.Format("{0:G}: {1}\r\n", DateTime.Now, msg);
            Console.Write(msg);
            File.AppendAllText(LOG_FILE_NAME, msg);
        }
    }
}
