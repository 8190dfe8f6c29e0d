/*
 * Code-behind for the about page; it only loads the XAML-defined layout.
 */
using AlviVan.Controls;
using System.Windows;
using System.Windows.Controls;

namespace AlviVan.Pages
{
    public partial class PageAbout : Page
    {
        public PageAbout()
        {
            InitializeComponent();
        }
    }
}
