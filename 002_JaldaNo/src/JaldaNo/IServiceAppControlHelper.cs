/*
 * Declares the service-control contract: log startup details, wire event handlers, configure the
 * firewall, terminate, and raise events for sleep, power resume, logout, restart and shutdown.
 */
using System;

namespace JaldaNo
{
    public interface IServiceAppControlHelper
    {
        void LogServiceStartDetails();

        void EnsureEventHandlers();

        event EventHandler OnEnterSleepMode;
        event EventHandler OnPowerResume;
        /// <summary>
        /// Handlers set the out flag to answer whether sleep mode is enabled.
        /// </summary>
        event OnEnterSleepModeRequestDelegate OnEnterSleepModeRequest;
        event EventHandler OnLogOut;
        event EventHandler OnRestart;
        event EventHandler OnShutdown;

        void ConfigFirewall();

        void Terminate();
    }
}
