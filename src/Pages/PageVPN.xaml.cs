using AlviVan.Services.Models;
using System.Collections.Generic;
using System.Windows.Controls;

namespace AlviVan.Pages
{
    public partial class PageVPN : Page
    {
        public PageVPN()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selects nothing: a selection writes the config and restarts a running tunnel.
        /// </summary>
        public void SetVpnServers(IEnumerable<VpnServer> servers)
        {
            ComboBoxVpnServer.ItemsSource = servers;
        }
    }
}
