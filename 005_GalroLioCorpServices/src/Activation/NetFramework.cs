/*
 * Detects which .NET Framework versions are installed by reading setup values under
 * HKEY_LOCAL_MACHINE, and combines them into one flags value. GetInstalledFrameworks walks a fixed
 * list of FrameworkState probes, ORs in the Version of each probe that reports installed, and
 * caches the result in a static field. FrameworkState45 reads the Release number of the v4 keys
 * and works out the exact 4.5-or-later version from it. GetInstalledFrameworksReportString turns
 * each set flag into a version string through InstalledFrameworkToString.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace GalroLio.CorpServices.Activation
{
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class NetFramework
    {
        private const string ClsName = nameof(NetFramework);

        [System.Reflection.Obfuscation]
        [System.Flags]
        public enum InstalledFramework
        {
            none = 0,
            v2 = 1 << 0,
            v3 = 1 << 1,
            v35 = 1 << 2,
            v40 = 1 << 3,
            v45 = 1 << 4,
            v451 = 1 << 5,
            v452 = 1 << 6,
            v46 = 1 << 7,
            v461 = 1 << 8,
            v462 = 1 << 9,
            v47 = 1 << 10,
            vNew = 1 << 11,
            v471 = 1 << 12,
            v472 = 1 << 13,
            v48 = 1 << 14
        }

        /// <summary>
        /// Cache of the combined result. It stays none until at least one probe succeeds, so a
        /// machine where nothing is detected is scanned again on every call.
        /// </summary>
        private static InstalledFramework _framework = InstalledFramework.none;

        public static InstalledFramework GetInstalledFrameworks()
        {
            if (_framework != InstalledFramework.none)
                return _framework;

            try
            {
                // Each v4 key can add v40 through its Install flag and, separately, an exact
                // 4.5-or-later version through its Release value. The results are ORed, so the
                // order of the list does not change the outcome.
                var frameworks = new List<FrameworkState>
                {
                    new FrameworkState(@"Software\Microsoft\NET Framework Setup\NDP\v2.0.50727\", "Install",
                        InstalledFramework.v2),
                    new FrameworkState(@"Software\Microsoft\NET Framework Setup\NDP\v3.0\Setup\", "InstallSuccess",
                        InstalledFramework.v3),
                    new FrameworkState(@"Software\Microsoft\NET Framework Setup\NDP\v3.5\", "Install",
                        InstalledFramework.v35),
                    new FrameworkState(@"Software\Microsoft\NET Framework Setup\NDP\v4\Client\", "Install",
                        InstalledFramework.v40),
                    new FrameworkState(@"Software\Microsoft\NET Framework Setup\NDP\v4\Full\", "Install",
                        InstalledFramework.v40),
                    new FrameworkState45(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"),
                    new FrameworkState45(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Client")
                };

                // An exception from a probe ends the loop early. The flags ORed in before it stay
                // in the cache and are returned.
                foreach (var frameworkState in frameworks)
                {
                    if (frameworkState.IsInstalled())
                    {
                        _framework |= frameworkState.Version;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error($"{ClsName}.GetInstalledFrameworks", ex);
            }

            return _framework;
        }
        public class FrameworkState
        {
            private readonly string _keyName;
            private readonly string _valueName;
            /// <summary>
            /// Public and mutable because FrameworkState45 overwrites it with the version it
            /// decodes from the Release value.
            /// </summary>
            public InstalledFramework Version;

            public FrameworkState(string keyName, string valueName, InstalledFramework version)
            {
                _keyName = keyName;
                _valueName = valueName;
                Version = version;
            }

            /// <summary>
            /// Returns null when the key or the value is missing. The key is disposed before the
            /// value is returned.
            /// </summary>
            public object GetRegistryValue()
            {
                object result = null;

                // Read latest .Net framework version info from Windows Registry
                using (var ndpKey = Registry.LocalMachine.OpenSubKey(_keyName))
                {
                    if (ndpKey != null)
                        result = ndpKey.GetValue(_valueName);

                    return result;
                }
            }

            public virtual bool IsInstalled()
            {
                var result = GetRegistryValue();
                // Only a boxed int equal to 1 counts as installed. A missing value, a value of
                // another type, or 0 all give false.
                if (result is int intResult)
                    return intResult == 1;
                return false;
            }
        }

        public class FrameworkState45 : FrameworkState
        {
            /// <summary>
            /// Reads the Release value instead of Install. The v40 passed here is replaced inside
            /// IsInstalled whenever that method returns true.
            /// </summary>
            public FrameworkState45(string keyName) : base(keyName, "Release", InstalledFramework.v40)
            {
            }

            public override bool IsInstalled()
            {
                var result = GetRegistryValue();
                {
                    if (result is int intResult)
                    {
                        // Release values below 378389 return false. Above that threshold, the
                        // checks run from highest to lowest: ranges for 4.7.1 and later, then
                        // exact numbers for 4.5 through 4.7. For example, 461808 fails the >=
                        // 528040 test and passes >= 461808, which gives v472. A value like 400000
                        // matches no case and becomes vNew with a warning.
                        if (intResult >= 378389)
                        {
                            // v4.8
                            if (intResult >= 528040)
                                Version = InstalledFramework.v48;

                            // v4.7.2            
                            else if (intResult >= 461808)
                                Version = InstalledFramework.v472;

                            // v4.7.1            
                            else if (intResult >= 461308)
                                Version = InstalledFramework.v471;

                            // v4.7            
                            else if (intResult == 460798 || intResult == 460805)
                                Version = InstalledFramework.v47;

                            // v4.6.2            
                            else if (intResult == 394802 || intResult == 394806)
                                Version = InstalledFramework.v462;

                            // v4.6.1            
                            else if (intResult == 394254 || intResult == 394271)
                                Version = InstalledFramework.v461;

                            // v4.6            
                            else if (intResult == 393295 || intResult == 393297)
                                Version = InstalledFramework.v46;

                            // v4.5.2            
                            else if (intResult == 379893)
                                Version = InstalledFramework.v452;

                            // v4.5.1            
                            else if (intResult == 378675 || intResult == 378758)
                                Version = InstalledFramework.v451;

                            // v4.5            
                            else if (intResult == 378389)
                                Version = InstalledFramework.v45;
                            else
                            {
                                Logger.Warn($"{ClsName}.IsInstalled: unknown .net version: {intResult}");
                                Version = InstalledFramework.vNew;
                            }

                            // Any Release at or above the threshold reports installed, even when
                            // the exact version is unknown.
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Maps a single flag to its version text. A value made of several flags matches no case
        /// and falls through to the enum's own ToString, which is why the report passes one flag at
        /// a time.
        /// </summary>
        public static string InstalledFrameworkToString(InstalledFramework framework)
        {
            switch (framework)
            {
                case InstalledFramework.none: return "none";
                case InstalledFramework.v2: return "2.0";
                case InstalledFramework.v3: return "3.0";
                case InstalledFramework.v35: return "3.5";
                case InstalledFramework.v40: return "4";
                case InstalledFramework.v45: return "4.5";
                case InstalledFramework.v451: return "4.5.1";
                case InstalledFramework.v452: return "4.5.2";
                case InstalledFramework.v46: return "4.6";
                case InstalledFramework.v461: return "4.6.1";
                case InstalledFramework.v462: return "4.6.2";
                case InstalledFramework.v47: return "4.7";
                case InstalledFramework.v471: return "4.7.1";
                case InstalledFramework.v472: return "4.7.2";
                case InstalledFramework.v48: return "4.8";
                case InstalledFramework.vNew: return "4.8+";
                default: return framework.ToString();
            }
        }

        /// <summary>
        /// Tests each defined flag against the cached combination and joins the matches with
        /// commas. For example, v40|v45|v472 gives "4, 4.5, 4.7.2", and nothing installed gives an
        /// empty string.
        /// </summary>
        public static string GetInstalledFrameworksReportString()
        {
            var installedFramework = GetInstalledFrameworks();
            var report = new List<string>();

            foreach (InstalledFramework value in System.Enum.GetValues(typeof(InstalledFramework)))
            {
                // none is zero, and any value ANDed with zero equals zero, so without this skip
                // "none" would always be reported.
                if (value == InstalledFramework.none)
                    continue;

                if ((installedFramework & value) == value)
                    report.Add(InstalledFrameworkToString(value));
            }

            return string.Join(", ", report);
        }


    }
}
