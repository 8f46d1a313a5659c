/*
 * Lets a dock expand panel raise its changed event for the edge given by a PlacementMode.
 */
using System.Windows.Controls.Primitives;

namespace GalroLio.Wpf.Shared.WPF
{
    public interface IDockExpandPanel
    {
        void CallChangedEventEdgeShow(PlacementMode placementMode);
    }
}
