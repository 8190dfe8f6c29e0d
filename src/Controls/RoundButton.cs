using System.Windows.Controls;

namespace AlviVan.Controls
{
    public class RoundButton : Button
    {
    }
}
