/*
 * Backs a rating dialog that offers five stars, numbered 1 to 5, in a fixed gold colour. Points
 * starts at 0 and is bound to the user's choice. OK and Cancel share one command, which only
 * closes the dialog, so both simply dismiss it. If nothing is chosen, AutoComplete runs that same
 * command when the timeout expires.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    [Obfuscation]
    public class EnterRatingPointsControlVM : DialogWindowVM
    {
        private int _points;
        private ObservableCollection<int> _stars;

        private string _preface = "Rate your experience";

        private Brush _starColor = new SolidColorBrush(Color.FromRgb(255, 205, 1));

        public EnterRatingPointsControlVM()
        {
            OkButtonCommand = new CustomCommand((parameter) =>
            {
                if (OwnerWindowVM != null)
                {
                    OnClosed();
                }
                else
                {
                    OwnerWindow?.Close();
                }
            });

            // Cancel closes the dialog in exactly the same way as OK.
            CancelButtonCommand = OkButtonCommand;

            Stars = new ObservableCollection<int>();
            for(int i=1; i<6; i++)
            {
                Stars.Add(i);
            }
        }

        public string Preface
        {
            get { return _preface; }
            set
            {
                _preface = value;
                OnPropertyChanged("Preface");
            }
        }

        public Brush StarColor
        {
            get { return _starColor; }
            set
            {
                _starColor = value;
                OnPropertyChanged("StarColor");
            }
        }

        public int Points
        {
            get { return _points; }
            set
            {
                _points = value;
                OnPropertyChanged("Points");
            }
        }

        public ObservableCollection<int> Stars
        {
            get { return _stars; }
            set
            {
                _stars = value;
                OnPropertyChanged("Stars");
            }
        }

        public override string DoNotShowInFutureText => Properties.Resources.strDoNotShowDialogInFuture;

        protected override int AutoCompleteMs => 15000;  // close the dialog after 15 seconds

        /// <summary>
        /// Runs the shared close command with no parameter.
        /// </summary>
        protected override void AutoComplete()
        {
            OkButtonCommand.Execute(null);
        }
    }
}
