/*
 * Backs an optional refusal message whose input starts hidden. ShowRefusalMessageCommand toggles
 * its visibility between Collapsed and Visible. Both properties raise their own change
 * notifications through OnPropertyChanged.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    [Obfuscation]
    public class EnterRefusalMessageVM : INotifyPropertyChanged
    {
        private string _refusalMessage;

        public CustomCommand ShowRefusalMessageCommand { get; private set; }

        public EnterRefusalMessageVM()
        {
            ShowRefusalMessageCommand = new CustomCommand((parameter) =>
            {
                RefusalMessageVisibility = RefusalMessageVisibility == Visibility.Visible
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            });
        }

        private Visibility _refusalMessageVisibility = Visibility.Collapsed;

        public Visibility RefusalMessageVisibility
        {
            get { return _refusalMessageVisibility; }
            set
            {
                _refusalMessageVisibility = value;
                OnPropertyChanged("RefusalMessageVisibility");
            }
        }
    
        public string RefusalMessage
        {
            get { return _refusalMessage; }
            set
            {
                _refusalMessage = value;
                OnPropertyChanged("RefusalMessage");
            }
        }

        #region INotifyPropertyChanged support

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; with no subscribers it does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
