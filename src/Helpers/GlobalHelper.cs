using AlviVan.Properties;
using AlviVan.Services.Models;
using System;
using System.IO;

namespace AlviVan.Helpers
{
    public static class GlobalHelper
    {
        /// <summary>
        /// Writes beside the tunnel's config, in the program's folder.
        /// </summary>
        public static readonly Logger Logger = new Logger(Path.ChangeExtension(Settings.ConfigFile, ".log"));
    }

    public class Logger
    {
        private readonly string LogFile;

        public Logger(string path)
        {
            LogFile = path;
        }

        public void Info(string message) => Write(LogLevel.Info, message);

        public void Warn(string message) => Write(LogLevel.Warn, message);

        private void Write(LogLevel level, string message)
        {
            lock (this)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                File.AppendAllText(LogFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {message}{Environment.NewLine}");
            }
        }
    }
}
