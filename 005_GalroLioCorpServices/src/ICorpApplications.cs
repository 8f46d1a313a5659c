using System.Collections.Generic;

namespace GalroLio.CorpServices
{
    /// <summary>
    /// Interface to invoke application specific functionality.
    /// CorpUI would provide the implementation.
    /// </summary>
    public interface ICorpApplications
    {
        /// <summary>
        /// Will get the base logs folder to zip
        /// </summary>
        /// <param name="errorMessage">out param, when not null ops has failed</param>
        /// <returns>folder path</returns>
        public string GetBackupLogsFolder(out string errorMessage);

        /// <summary>
        /// Asks CorpUI to initiate managed backup, if any.  CorpUI will figure out which application is this
        /// and will initiate backup for that application.
        /// </summary>
        /// <param name="adminId">adminId under which corp ui will make backup call.</param>
        /// <param name="errorMessage">out param, when not null ops has failed</param>
        /// <returns>true when application is managed backup and backup has been initiated.</returns>
        public bool RunManagedBackup(string adminId, out string errorMessage);

        /// <summary>
        /// Asks CorpUI for a list of app Ids for the installed managed applications.
        /// </summary>
        /// <returns>null when not in any knowm application or no managed apps are detected.</returns>
        public List<string> GetInstalledManagedApps();
    }
}
