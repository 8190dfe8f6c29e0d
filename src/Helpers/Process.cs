using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace AlviVan.Helpers
{
    public static class Process
    {
        /// <summary>
        /// Opens the address in the user's browser, off the UI thread.
        /// </summary>
        public static Task StartAsync(Uri uri)
        {
            return Task.Run(() => System.Diagnostics.Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true })?.Dispose());
        }
    }
}
