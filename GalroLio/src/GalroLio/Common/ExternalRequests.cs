using System;
using System.IO;

namespace GalroLio.Common
{
    public enum ExternalRequestType
    {
        ServiceStarted,
        UaRegistrationSuccess,
        MsHealthBreachState,
        Update
    }

    /// <summary>
    /// Requests from one process of the product to the app: a request is a file in the requests
    /// folder named by the target process (or "all") and the request type, which the app picks up.
    /// </summary>
    public class ExternalRequests
    {
        public static string RequestsPath() => Path.Combine(RaFolders.RunPath(), "requests");

        /// <summary>
        /// To every app process.
        /// </summary>
        public static void Generate(ExternalRequestType type) => Write("all", type);

        public static void Generate(int processId, ExternalRequestType type) => Write(processId.ToString(), type);

        public static void GenerateUpdateRequest(int processId) => Generate(processId, ExternalRequestType.Update);

        private static void Write(string target, ExternalRequestType type)
        {
            try
            {
                var path = RequestsPath();
                Directory.CreateDirectory(path);
                File.WriteAllText(Path.Combine(path, $"{target}.{type}.{Guid.NewGuid():N}"), DateTime.UtcNow.ToString("O"));
            }
            catch (Exception e)
            {
                Log.AppLog.Instance.Error("RA_REQ", $"ExternalRequests.Generate({target}, {type})", e);
            }
        }
    }
}
