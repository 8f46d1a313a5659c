/*
 * Holds an hours/minutes/seconds focus enum and a WPF tooltip subclass. Each time the tooltip
 * opens, it compares its screen position with its target's and may flip a negative horizontal
 * offset to positive.
 */
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

namespace TorbeRo.Shared.WPF.Controls
{
    #region class TimeTypes

    [Obfuscation]
    public class TimeTypes
    {
        [Obfuscation]
        public enum TypeFocus
        {
            Hours,
            Minutes,
            Second
        }

        /// <summary>
        /// These static properties each return the matching enum member.
        /// </summary>
        public static TypeFocus HoursDef
        {
            get { return TypeFocus.Hours; }
        }

        public static TypeFocus MinutesDef
        {
            get { return TypeFocus.Minutes; }
        }

        public static TypeFocus SecondDef
        {
            get { return TypeFocus.Second; }
        }
    }

    #endregion

    [Obfuscation]
    public class ToolTipCustom : ToolTip
    {
        protected override void OnToolTipOpening(ToolTipEventArgs e)
        {
            base.OnToolTipOpening(e);
            // This runs after base handling. Both elements must be loaded, or nothing changes.
            FixedLocation();
        }

        private void FixedLocation()
        {
            var placementTarget = PlacementTarget as FrameworkElement;
            if (placementTarget != null && placementTarget.IsLoaded)
            {
                var location = placementTarget.PointToScreen(new Point(0, 0));
                if (IsLoaded)
                {
                    // Example: tooltip left edge at 80 with offset -30 gives 80+30=110, which is
                    // left of a target at 120, so the offset becomes 30.
                    if (PointToScreen(new Point(0, 0)).X - HorizontalOffset < location.X
                        && HorizontalOffset < 0)
                    {
                        HorizontalOffset *= -1;
                    }
                }
            }
        }
    }
}
