using System.Linq;

namespace AlviVan.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// The key without its white space; a blank or null text gives string.Empty.
        /// </summary>
        public static string ParseToken(string text)
        {
            return string.Concat((text ?? string.Empty).Where(c => !char.IsWhiteSpace(c)));
        }
    }
}
