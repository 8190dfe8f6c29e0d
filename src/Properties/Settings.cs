using AlviVan.Services.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;

namespace AlviVan.Properties
{
    /// <summary>
    /// The installed key and its servers, kept from run to run, and the backend calls that fill
    /// them. Backend holds the backend's base address.
    /// </summary>
    internal sealed partial class Settings
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// The program's name, which also names the tunnel.
        /// </summary>
        public static string TunnelName => Assembly.GetExecutingAssembly().GetName().Name;

        /// <summary>
        /// The tunnel program names the tunnel after this file.
        /// </summary>
        public static string ConfigFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TunnelName, TunnelName + ".conf");

        public bool SetupRequired => string.IsNullOrEmpty(Token);

        /// <summary>
        /// Saved at once, so another process of the program reads it with ReadMessage.
        /// </summary>
        public static void WriteMessage(string message)
        {
            Default.Message = message;
            Default.Save();
        }

        public string ReadMessage()
        {
            Reload();
            return Message;
        }

        public void WriteConfig(VpnServer server)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
            File.WriteAllText(ConfigFile, server.Config);
        }

        public async Task<IResult> CheckConnection()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return new Result<object>(ResponseType.InternetUnreachable, "No network is available");

            return await Request(HttpMethod.Get, "");
        }

        public async Task<IResult> InstallToken(string key)
        {
            var result = await Request(HttpMethod.Post, "install?key=" + Uri.EscapeDataString(key));
            if (result.Succeeded)
            {
                Token = key;
                VpnServers = result.Value;
                Save();
            }
            return result;
        }

        /// <summary>
        /// Refreshes the installed key's servers; on a failure the stored ones stay.
        /// </summary>
        public async Task<IResult> Load()
        {
            if (SetupRequired)
                return new Result<object>(ResponseType.OK, "No key installed");

            var result = await Request(HttpMethod.Get, "servers?key=" + Uri.EscapeDataString(Token));
            if (result.Succeeded)
            {
                VpnServers = result.Value;
                Save();
            }
            return result;
        }

        private async Task<Result<List<VpnServer>>> Request(HttpMethod method, string path)
        {
            try
            {
                using (var response = await Client.SendAsync(new HttpRequestMessage(method, new Uri(new Uri(Backend), path))))
                {
                    var responseType = ToResponseType(response.StatusCode);
                    var servers = responseType == ResponseType.OK
                        ? JsonConvert.DeserializeObject<List<VpnServer>>(await response.Content.ReadAsStringAsync())
                        : null;
                    return new Result<List<VpnServer>>(responseType, $"{(int)response.StatusCode} {response.ReasonPhrase}", servers);
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                return new Result<List<VpnServer>>(ResponseType.BackendUnreachable, ex.Message);
            }
            catch (Exception ex)
            {
                return new Result<List<VpnServer>>(ResponseType.Exception, ex.Message);
            }
        }

        private static ResponseType ToResponseType(HttpStatusCode status)
        {
            switch ((int)status)
            {
                case 200:
                    return ResponseType.OK;
                case 401:
                    return ResponseType.Unauthorized;
                case 409:
                    return ResponseType.TokenUsed;
                case 429:
                case 503:
                    return ResponseType.RetryLater;
                default:
                    return ResponseType.UnExpectedResponse;
            }
        }
    }
}
