using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace AlviVan.Services
{
    /// <summary>
    /// Runs the tunnel program, which installs the tunnel as a service named after the config
    /// file, and waits for it off the UI thread.
    /// </summary>
    class ProcessTunnel : ITunnelService
    {
        private readonly string Exe;
        private string ConfigPath;
        private bool Running;

        public ProcessTunnel(string exe)
        {
            Exe = exe;
        }

        public async Task Start(string configPath)
        {
            await Run($"/installtunnelservice \"{configPath}\"");
            ConfigPath = configPath;
            Running = true;
        }

        public async Task Stop()
        {
            if (!Running)
                return;

            await UnInstall(Path.GetFileNameWithoutExtension(ConfigPath));
            Running = false;
        }

        public async Task Restart()
        {
            await Stop();
            await Start(ConfigPath);
        }

        public Task UnInstall(string name)
        {
            return Run($"/uninstalltunnelservice {name}");
        }

        public bool Status()
        {
            return Running;
        }

        /// <summary>
        /// Throws with what the program wrote to its error output when it exits non-zero.
        /// </summary>
        private Task Run(string arguments)
        {
            return Task.Run(() =>
            {
                var info = new ProcessStartInfo(Exe, arguments) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardError = true };
                using (var process = Process.Start(info))
                {
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        throw new InvalidOperationException(error.Trim());
                }
            });
        }
    }
}
