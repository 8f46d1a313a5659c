// Stand-in for the Windows power and screen-saver API. This machine runs no secured screen saver,
// so there is no session to stop it in.
using System;

namespace GalroLio.WinApi
{
    public static class WinApiPowerState
    {
        /// <summary>
        /// Calls stopInSession for each session that shows a secured screen saver: none here.
        /// </summary>
        public static void StopSecuredScreenServerFromService(Action<int> stopInSession)
        {
        }
    }
}
