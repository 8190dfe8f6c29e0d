// Stands in for the service's VPN backend: a small HTTP server that installs the keys of a keys
// file and lists their servers.
//   dotnet run --project stubs/Backend -- stubs/keys.json [http://localhost:8080/]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Backend
{
    public class VpnServer
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public DateTime DateTime { get; set; }

        public bool IsActive => DateTime > DateTime.Now;

        public string Config { get; set; }
    }

    public class Server
    {
        private readonly Dictionary<string, List<VpnServer>> Keys;
        private readonly HashSet<string> Installed = new HashSet<string>();
        private readonly HttpListener Listener = new HttpListener();

        /// <param name="keysFile">A JSON object: each key with its servers.</param>
        public Server(string keysFile, string prefix)
        {
            Keys = JsonSerializer.Deserialize<Dictionary<string, List<VpnServer>>>(File.ReadAllText(keysFile));
            Listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            Listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            Listener.Close();
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await Listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context.Request, context.Response);
            }
        }

        /// <summary>
        /// GET / is alive; POST /install?key=K installs a known key once; GET /servers?key=K lists
        /// an installed key's servers.
        /// </summary>
        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string key = request.QueryString["key"] ?? string.Empty;
            Keys.TryGetValue(key, out var servers);
            lock (Installed)
            {
                switch (request.HttpMethod + " " + request.Url.AbsolutePath)
                {
                    case "GET /":
                        response.StatusCode = 200;
                        servers = null;
                        break;
                    case "POST /install":
                        response.StatusCode = servers == null ? 401 : Installed.Add(key) ? 200 : 409;
                        break;
                    case "GET /servers":
                        response.StatusCode = servers != null && Installed.Contains(key) ? 200 : 401;
                        break;
                    default:
                        response.StatusCode = 404;
                        break;
                }
            }

            if (response.StatusCode == 200 && servers != null)
            {
                response.ContentType = "application/json";
                JsonSerializer.Serialize(response.OutputStream, servers);
            }
            response.Close();
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 1 ? args[1] : "http://localhost:8080/";
            new Server(args[0], prefix).Start();
            Console.WriteLine($"Listening on {prefix}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
