using System.Windows;

namespace GalroLio.Wpf
{
    /// <summary>
    /// The borderless window beside DialogWindow that holds its promo panel.
    /// </summary>
    public class WindowPromo : Window
    {
        /// <summary>
        /// The dialog window the promo panel accompanies.
        /// </summary>
        public Window ParentWindow { get; set; }
    }
}
