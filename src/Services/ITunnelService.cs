/*
 * Contract for controlling a tunnel; every operation is asynchronous except Status, which returns
 * a bool.
 */
using System.Threading.Tasks;

namespace AlviVan.Services
{
    interface ITunnelService
    {
        Task Start(string configPath);

        Task Stop();

        Task Restart();

        Task UnInstall(string name);

        bool Status();
    }
}
