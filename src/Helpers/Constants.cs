using System;

namespace AlviVan.Helpers
{
    /// <summary>
    /// The service's addresses. These are placeholders: put the service's own addresses here.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The service's Telegram bot.
        /// </summary>
        public static readonly Uri Fntg = new Uri("https://example.com/bot");

        public static readonly Uri FntgSupport = new Uri("https://example.com/support");

        public static readonly Uri Privacy = new Uri("https://example.com/privacy");

        public static readonly Uri Tos = new Uri("https://example.com/tos");
    }
}
