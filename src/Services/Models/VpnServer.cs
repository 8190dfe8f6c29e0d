using System;

namespace AlviVan.Services.Models
{
    public class VpnServer
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// The end of the subscription.
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// The tunnel's config text.
        /// </summary>
        public string Config { get; set; }
    }
}
