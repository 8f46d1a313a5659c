namespace GalroLio.Common
{
    public static class TimeUnits
    {
        public enum TimeUnitsEnum
        {
            Minutes,
            Hours,
            Days
        }

        public static int ToMinutes(TimeUnitsEnum units) =>
            units == TimeUnitsEnum.Days ? 24 * 60 : units == TimeUnitsEnum.Hours ? 60 : 1;
    }

    /// <summary>
    /// A span of Value units (minutes when made).
    /// </summary>
    public class TimeInterval
    {
        public int Value { get; set; }
        public TimeUnits.TimeUnitsEnum Units { get; set; } = TimeUnits.TimeUnitsEnum.Minutes;

        public int TotalMinutes => Value * TimeUnits.ToMinutes(Units);

        /// <summary>
        /// Takes the largest unit that holds the span whole: 120 minutes become 2 hours.
        /// </summary>
        public void Optimize()
        {
            var minutes = TotalMinutes;
            foreach (var units in new[] { TimeUnits.TimeUnitsEnum.Days, TimeUnits.TimeUnitsEnum.Hours, TimeUnits.TimeUnitsEnum.Minutes })
            {
                var size = TimeUnits.ToMinutes(units);
                if (minutes % size == 0)
                {
                    Value = minutes / size;
                    Units = units;
                    return;
                }
            }
        }
    }
}
