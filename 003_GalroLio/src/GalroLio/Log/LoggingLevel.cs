namespace GalroLio.Log
{
    using System.Reflection;
    /// <summary>Logging levels.</summary>
    [Obfuscation]
    public enum LoggingLevel
    {
        /// <summary>Print all details</summary>
        Trace = -1,
        /// <summary>Application debugging insights</summary>
        Debug = 0,
        /// <summary>Information about application operations</summary>
        Info = 1,
        /// <summary>Potential issues, unusual events</summary>
        Warning = 2,
        /// <summary>Failure in application operation</summary>
        Error = 3,
        /// <summary>Critical failure, recovery not possible</summary>
        Fatal = 4,
        /// <summary>Disabled</summary>
        NoLog = 5,
    }
}
