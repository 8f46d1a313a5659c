namespace GalroLio.Server
{
    public static class CoreServerFactory
    {
        /// <summary>
        /// With the service running, a client of its engine over srv-s; else the engine in this
        /// process.
        /// </summary>
        public static ICoreServerControl Create(bool serviceIsRunning) =>
            serviceIsRunning ? new RaServerClient() : new CoreServer();
    }
}
