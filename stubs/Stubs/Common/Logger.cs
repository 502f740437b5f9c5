// Stand-in for the maker's TorviTroCommon logging library: appends timestamped lines to a daily
// file under Log/ beside the program.
using System;
using System.IO;

namespace TorviTroCommon.Common.Log
{
    public static class Logger
    {
        private static readonly object Lock = new object();

        public static void LogInfo(string key, string msg) => Write("INFO", key, msg);

        public static void LogError(string key, string msg) => Write("ERROR", key, msg);

        public static void LogDebug(string key, string msg) => Write("DEBUG", key, msg);

        private static void Write(string level, string key, string msg)
        {
            var now = DateTime.Now;
            var dir = Path.Combine(AppContext.BaseDirectory, "Log");
            var line = $"{now:yyyy-MM-dd HH:mm:ss.fff} [{level}] [{key}] {msg}{Environment.NewLine}";
            lock (Lock)
            {
                try
                {
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, now.ToString("yyyy-MM-dd") + ".log"), line);
                }
                catch (IOException)
                {
                    // A log line that cannot be written is dropped; logging never stops the caller.
                }
            }
        }
    }
}
