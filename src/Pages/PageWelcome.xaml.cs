using System.Windows.Controls;

namespace AlviVan.Pages
{
    public partial class PageWelcome : Page
    {
        public PageWelcome()
        {
            InitializeComponent();
        }
    }
}
