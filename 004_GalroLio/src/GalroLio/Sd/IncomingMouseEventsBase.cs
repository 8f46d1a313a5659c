/*
 * Keeps, for one chosen monitor, the pixel offset and the scale factors that other code uses to
 * turn incoming mouse positions into screen coordinates. The constructor computes these values
 * once and subscribes to display-settings changes, so every change recomputes them. Terminate must
 * be called to remove that subscription. If anything fails during the computation, the offsets
 * fall back to 0 and the factors to 1.
 */
using System;
using GalroLio.CommonHelpers;

namespace GalroLio.Sd;

public abstract class IncomingMouseEventsBase
{
	protected readonly string ClsName;

	protected int _monitorIndex;

	protected int _screenDeltaX;
	protected int _screenDeltaY;

	protected double _screenCoeffX;
	protected double _screenCoeffY;

	/// <summary>
	/// The same delegate instance is kept so that Terminate can unsubscribe exactly what the
	/// constructor subscribed.
	/// </summary>
	private EventHandler _onDisplaySettingsChanged;

	protected IncomingMouseEventsBase(int monitorIndex, string clsName)
	{
		_monitorIndex = monitorIndex;
		ClsName = clsName;
		Init();
		_onDisplaySettingsChanged = SystemEventsOnDisplaySettingsChanged;
		CommonOsObjects.Monitors.SubscribeToDisplaySettingsChanged(_onDisplaySettingsChanged);
	}

	private void Init()
	{
		try
		{
			var monitorsInfo = new CommonHelpers.SystemInfo.MonitorsInfo();
			if (!monitorsInfo.IndexExists(_monitorIndex))
			{
                // An index that does not exist falls back to monitor 0, and later code reads that
                // corrected value.
                _monitorIndex = 0;
			}
            var monitorInfo = monitorsInfo.MonitorInfoByIndex(_monitorIndex);
            if (monitorInfo.IsPrimary)
			{
                _screenDeltaX = 0;
                _screenDeltaY = 0;
            }
			else
			{
                _screenDeltaX = monitorInfo.ScreenRect.Left;
                _screenDeltaY = monitorInfo.ScreenRect.Top;
            }
			var primaryMonitorInfo = monitorsInfo.PrimaryMonitorInfo();
			// The scale is always taken from the primary monitor's size, even when another monitor
			// is selected. For example, a 1920-pixel-wide primary gives 65536 / 1920 ≈ 34.13 units
			// per pixel.
			_screenCoeffX = 65536.0 / (primaryMonitorInfo.ScreenRect.Right - primaryMonitorInfo.ScreenRect.Left);
			_screenCoeffY = 65536.0 / (primaryMonitorInfo.ScreenRect.Bottom - primaryMonitorInfo.ScreenRect.Top);
		}
		catch (Exception e)
		{
			Logger.Error(ClsName + ".EvalCoeff", e);
			_screenDeltaX = 0;
			_screenDeltaY = 0;
			_screenCoeffX = 1;
			_screenCoeffY = 1;
		}
	}

	private void SystemEventsOnDisplaySettingsChanged(object sender, EventArgs eventArgs)
	{
		Init();
	}

	public void Terminate()
	{
		CommonOsObjects.Monitors.UnsubscribeFromDisplaySettingsChanged(_onDisplaySettingsChanged);
	}
}
