/*
 * Changes the desktop's visual effects for a session and restores them afterwards, but only
 * outside secure mode, where every method except Read does nothing. Read must run first, because
 * it creates the effects object the other methods use. Before that, a call outside secure mode
 * fails and the catch logs it. ChangeOnStart turns off aero and the wallpaper as configured,
 * forces composition on, shows file extensions and applies the result. Update re-sets aero and the
 * wallpaper, and Restore reverts the effects.
 */
using System;
using System.Runtime.Versioning;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.CorpServices;

namespace GalroLio.Sd;

public class SystemScreenConfig
{
	private const string ClsName = "SystemScreenConfig";

	/// <summary>
	/// Stays null until Read succeeds.
	/// </summary>
	IUiEffects _uiEffects;

	[SupportedOSPlatform("windows")]
	private readonly LayeredWindowsControl _layeredWindowsControl = new ();

	private readonly bool _isSecureMode;

	public SystemScreenConfig(bool isSecureMode)
	{
		_isSecureMode = isSecureMode;
	}

	public void Read()
	{
		try
		{
			_uiEffects = UiEffects.NewUiEffects();
		}
		catch (Exception e)
		{
			Logger.Error($"{ClsName}.Ctor", e);
		}
	}

	public void ChangeOnStart(SdScreenConfigControl screenConfigControl)
	{
		try
		{
			if (!_isSecureMode)
			{
				if (screenConfigControl.DisableAero)
				{
					_uiEffects.DisableAero();
				}
				_uiEffects.SetCompositionWin7(true);
				if (screenConfigControl.DisableDesktopWallpaper)
				{
					_uiEffects.DisableDesktopWallpaper();
				}
				_uiEffects.ShowFileExt();
				_uiEffects.ApplyChanges();
                // The layered windows control starts only in boot-restore mode on Windows, yet
                // Restore stops it on every Windows call.
                if (HardwareId.IsBootRestoreMode && OperatingSystem.IsWindows())
                {
                    _layeredWindowsControl.Start();
                }
			}
		}
		catch (Exception e)
		{
			Logger.Error($"{ClsName}.ChangeOnStart", e);
		}
	}

	public void Update(SdScreenConfigControl screenConfigControl)
	{
		try
		{
			if (!_isSecureMode)
			{
				_uiEffects.SetAero(!screenConfigControl.DisableAero);
				_uiEffects.SetDesktopWallpaper(!screenConfigControl.DisableDesktopWallpaper);
				_uiEffects.ApplyChanges();
			}
		}
		catch (Exception e)
		{
			Logger.Error($"{ClsName}.Update", e);
		}
	}

	public void Restore(bool logoffContext)
	{
		try
		{
			if (!_isSecureMode)
			{
				_uiEffects.RestoreUiEffects();
				// In a logoff context the effects are restored but not applied.
				if (!logoffContext)
				{
					_uiEffects.ApplyChanges();
				}
                if (OperatingSystem.IsWindows())
                {
                    _layeredWindowsControl.Stop(false);
                }
			}
		}
		catch (Exception e)
		{
			Logger.Error($"{ClsName}.Restore", e);
		}
	}
}
