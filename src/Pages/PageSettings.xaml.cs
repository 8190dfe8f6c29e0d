/*
 * Code-behind for a settings page that holds a token in a rich text box, which callers fill, read
 * back and clear.
 */
using AlviVan.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace AlviVan.Pages
{
    public partial class PageSettings : Page
    {
        public PageSettings()
        {
            InitializeComponent();
        }

        public void Clear() { TextBoxKey.Document.Blocks.Clear(); }

        public void SetToken(string token)
        {
            // Appends a new paragraph, so call Clear first or GetToken returns the old and new
            // tokens joined.
            TextBoxKey.Document.Blocks.Add(new Paragraph(new Run(token)));
        }

        public string GetToken()
        {
            // Each paragraph ends with "\r\n", which is removed, so the paragraph "abc" reads back
            // as "abc".
            string text = new TextRange(TextBoxKey.Document.ContentStart, TextBoxKey.Document.ContentEnd).Text.Replace("\r\n", "");
            return text;
        }

    }
}
