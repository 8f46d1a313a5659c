using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalroLio.CommonHelpers.SystemInfo;

namespace GalroLio.Common
{
    /// <summary>
    /// One item of the viewer's screen resolution menu for a remote monitor. CommandParameter is the pair
    /// (monitor index, resolution index) that the menu's command takes.
    /// </summary>
    public class ScreenResolutionUi
    {
        public int MonitorIndex;
        public int Index;
        public ScreenResolution Resolution;
        /// <summary>The monitor's current resolution.</summary>
        public bool IsActive { get; set; }
        /// <summary>The monitor's default resolution (marked with "*").</summary>
        public bool IsDefault { get; set; }

        public string Dsc => IsDefault ? Resolution + " *" : Resolution.ToString();

        public object[] CommandParameter => new object[] { MonitorIndex, Index };

        public static ObservableCollection<ScreenResolutionUi> GetCollection(int monitorIndex, List<ScreenResolution> resolutions,
            ScreenResolution current, ScreenResolution defaultResolution)
        {
            var result = new ObservableCollection<ScreenResolutionUi>();
            for (var i = 0; i < resolutions.Count; i++)
            {
                result.Add(new ScreenResolutionUi
                {
                    MonitorIndex = monitorIndex,
                    Index = i,
                    Resolution = resolutions[i],
                    IsActive = resolutions[i].CompareTo(current) == 0,
                    IsDefault = resolutions[i].CompareTo(defaultResolution) == 0
                });
            }
            return result;
        }
    }
}
