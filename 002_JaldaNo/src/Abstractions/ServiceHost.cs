/*
 * Hosts the app as a Windows service and passes the service's start, stop and shutdown events to
 * the AppServiceControl supplied at construction. Shutdown is forwarded to the restart-or-shutdown
 * handler with a null argument.
 */
using System.Runtime.Versioning;
using System.ServiceProcess;
using GalroLio.Common;

namespace Abstractions
{
    [SupportedOSPlatform("windows")]
    public class ServiceHost : ServiceBase
    {
        private readonly AppServiceControl serviceControl;

        private System.ComponentModel.IContainer components;

        public ServiceHost(AppServiceControl control)
        {
            InitializeComponent();
            // The service name is taken from the static config when the host is built.
            base.ServiceName = RaConfigStatic.ServiceName;
            serviceControl = control;
        }

        protected override void OnStart(string[] args)
        {
            serviceControl.OnStart(args);
        }

        protected override void OnStop()
        {
            serviceControl.OnStop();
        }

        protected override void OnShutdown()
        {
            serviceControl.OnRestartOrShutdown(null);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the container created in InitializeComponent, and only on an explicit
            // dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
