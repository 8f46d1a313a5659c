/*
 * Holds one SdMmfController for the process, created together with the singleton on the first read
 * of Instance. Disposing the service disposes that controller, and only the first Dispose call
 * does so.
 */
using System;
using System.Runtime.Versioning;

namespace JaldaNo
{

    [SupportedOSPlatform("windows")]
    public class SdMmfControllerService : IDisposable
    {
        private const string ClsName = "RaService.RaSd";
        private static SdMmfControllerService _instance;
        private bool _disposed;

        #region - Singleton -

        public static SdMmfControllerService Instance
        {
            get
            {
                if( _instance == null)
                {
                    _instance = new SdMmfControllerService();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Readonly, so every caller of Instance uses the same controller.
        /// </summary>
        public readonly SdMmfController Controller = new SdMmfController();
        private SdMmfControllerService()
        {
        }

        #endregion

        #region - IDisposable -

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so the controller is disposed at most once.
            if (_disposed) return;

            _disposed = true;
            if (!disposing) return;

            //dsipose all objects
            Controller.Dispose();
        }

        #endregion
    }
}
