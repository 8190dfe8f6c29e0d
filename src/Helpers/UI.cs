using System.Windows;

namespace AlviVan.Helpers
{
    /// <summary>
    /// The margins TurnSideBar animates between. Hidden puts the side bar off the window's left
    /// edge; visible slides it in and moves its button along with it.
    /// </summary>
    public static class UI
    {
        public static readonly Thickness BUTTON_SIDEBAR_MARGIN_HIDDEN = new Thickness(10, 10, 0, 0);
        public static readonly Thickness BUTTON_SIDEBAR_MARGIN_VISIBLE = new Thickness(210, 10, 0, 0);
        public static readonly Thickness SIDEBAR_MARGIN_HIDDEN = new Thickness(-200, 50, 0, 0);
        public static readonly Thickness SIDEBAR_MARGIN_VISIBLE = new Thickness(0, 50, 0, 0);
    }
}
