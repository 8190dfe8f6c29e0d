using System.Windows.Controls;

namespace AlviVan.Controls
{
    public class RoundTextBox : RichTextBox
    {
    }
}
