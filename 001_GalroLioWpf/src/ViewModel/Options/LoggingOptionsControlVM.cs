using System.ComponentModel;
using System.Linq;
using GalroLio.Common;
using TorbeRo.Shared.DynamicProxies;

namespace GalroLio.Wpf.ViewModel.Options
{
    /// <summary>
    /// Options page "Logging": the log level.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    public class LoggingOptionsControlVM : OptionsPageVM
    {
        public override string Title => Properties.Resources.strLoggingOptions_Title;

        public LoggingOptionsControlVM()
        {
            var editObj = new LoggingOptionsVM();
            editObj.Load();
            EditObject = new DataErrorInfoProxy(editObj);
        }
    }

    /// <summary>
    /// The edited log level (RaConfig.LoggerConfig), applied to the log when saved.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class LoggingOptionsVM : INotifyPropertyChanged, IOptionsVM
    {
        private LogLevelItem _logLevel;

        public event PropertyChangedEventHandler PropertyChanged;

        public LogLevelItem LogLevel
        {
            get => _logLevel;
            set
            {
                _logLevel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LogLevel)));
            }
        }

        public void Load()
        {
            var level = RaConfig.Instance.LoggerConfig.LoggingLevel;
            LogLevel = OptionsVM.Instance.LogLevelsCollection.FirstOrDefault(a => a.LoggingLevel == level)
                       ?? OptionsVM.Instance.LogLevelsCollection.First();
        }

        public void Save()
        {
            RaConfig.Instance.LoggerConfig.LoggingLevel = LogLevel.LoggingLevel;
            RaLoggerConfig.Apply();
        }
    }
}
