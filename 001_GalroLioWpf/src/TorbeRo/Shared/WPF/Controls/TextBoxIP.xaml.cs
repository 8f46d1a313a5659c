/*
 * Edits a dotted four-part address as four int segment properties kept in sync with the string
 * property Value. Setting Value splits it on dots and parses each part into a segment, while
 * changing any segment rebuilds Value from all four. The startParseValue flag stops segment
 * callbacks from rewriting Value while a parse is still in progress. Key presses in the four
 * segment text boxes move focus between them: a digit in a full box with the caret at its end,
 * Right at the end of the text, and Left or Backspace at the start.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorbeRo.Shared.WPF.Controls
{
    [Obfuscation]
    public partial class TextBoxIP : UserControl
    {
        /// <summary>
        /// Only the top-row digit keys are listed, so numpad digits never trigger the move to the
        /// next segment.
        /// </summary>
        private static readonly List<Key> DigitKeys = new()
        {
            Key.D0,
            Key.D1,
            Key.D2,
            Key.D3,
            Key.D4,
            Key.D5,
            Key.D6,
            Key.D7,
            Key.D8,
            Key.D9
        };
        
        private static readonly List<Key> MoveForwardKeys = new()
        {
            Key.Right
        };
        
        private static readonly List<Key> MoveBackwardKeys = new()
        {
            Key.Left
        };
        
        private static readonly List<Key> OtherAllowedKeys = new()
        {
            Key.Tab,
            Key.Delete
        };
        
        public static readonly DependencyProperty SegmentOneProperty = DependencyProperty.Register("SegmentOne", typeof (int), typeof (TextBoxIP), new UIPropertyMetadata(0, SegmentOneChanged));
        public static readonly DependencyProperty SegmentTwoProperty = DependencyProperty.Register("SegmentTwo", typeof (int), typeof (TextBoxIP), new UIPropertyMetadata(0, SegmentTwoChanged));
        public static readonly DependencyProperty SegmentThreeProperty = DependencyProperty.Register("SegmentThree", typeof (int), typeof (TextBoxIP), new UIPropertyMetadata(0, SegmentThreeChanged));
        public static readonly DependencyProperty SegmentFourProperty = DependencyProperty.Register("SegmentFour", typeof (int), typeof (TextBoxIP), new UIPropertyMetadata(0, SegmentFourChanged));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof (string), typeof (TextBoxIP), new UIPropertyMetadata("", ValueChanged));
        
        /// <summary>
        /// True only while ParseToIntIp assigns segments from a four-part Value, so UpdateValue
        /// skips rebuilding Value from half-updated segments.
        /// </summary>
        private bool startParseValue;
        /// <summary>
        /// The text box that raised the latest KeyDown; the Handle methods read it to decide
        /// whether focus should move.
        /// </summary>
        private TextBox _currentSegment;

        public TextBoxIP()
        {
            InitializeComponent();
        }
        [Obfuscation]
        public int SegmentOne
        {
            get { return (int) GetValue(SegmentOneProperty); }
            set { SetValue(SegmentOneProperty, value); }
        }
        [Obfuscation]
        private static void SegmentOneChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as TextBoxIP).UpdateValue();
        }
        [Obfuscation]
        public int SegmentTwo
        {
            get { return (int) GetValue(SegmentTwoProperty); }
            set { SetValue(SegmentTwoProperty, value); }
        }
        [Obfuscation]
        private static void SegmentTwoChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as TextBoxIP).UpdateValue();
        }
        [Obfuscation]
        public int SegmentThree
        {
            get { return (int) GetValue(SegmentThreeProperty); }
            set { SetValue(SegmentThreeProperty, value); }
        }
        [Obfuscation]
        private static void SegmentThreeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as TextBoxIP).UpdateValue();
        }

        public int SegmentFour
        {
            get { return (int) GetValue(SegmentFourProperty); }
            set { SetValue(SegmentFourProperty, value); }
        }
        [Obfuscation]
        private static void SegmentFourChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as TextBoxIP).UpdateValue();
        }
        [Obfuscation]
        public string Value
        {
            get { return (string) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        [Obfuscation]
        private static void ValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var currentIp = obj as TextBoxIP;
            var value = (string)e.NewValue;

            // Each Value change reaches the segments through this call, and segment changes feed
            // back into Value through UpdateValue.
            currentIp.ParseToIntIp(value);
        }

        /// <summary>
        /// Input that does not split into exactly four parts, such as "1.2.3", changes nothing, so
        /// the segments keep their old values while Value keeps the new string.
        /// </summary>
        private void ParseToIntIp(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                string[] addresses = value.Split('.');
                if (addresses.Length == 4)
                {
                    startParseValue = true;
                    // Segments are assigned only when their value differs, which avoids firing
                    // their change callbacks. Value is not rewritten afterwards, so "1.2.3.4567"
                    // gives SegmentFour 456 but Value stays "1.2.3.4567".
                    int val = ParseTonInt(addresses[0]);
                    if (val != SegmentOne)
                        SegmentOne = val;
                    
                    val = ParseTonInt(addresses[1]);
                    if (val != SegmentTwo)
                        SegmentTwo = val;
                    
                    val = ParseTonInt(addresses[2]);
                    if (val != SegmentThree)
                        SegmentThree = val;
                    
                    val = ParseTonInt(addresses[3]);
                    if (val != SegmentFour)
                        SegmentFour = val;
                    startParseValue = false;
                }
            }
            else
            {
                SegmentOne = 0;
                SegmentTwo = 0;
                SegmentThree = 0;
                SegmentFour = 0;
            }
        }

        private void UpdateValue()
        {
            // Skipping here during a parse keeps one Value assignment from changing Value again
            // part-way through.
            if (startParseValue) return;

            var ip = $"{SegmentOne}.{SegmentTwo}.{SegmentThree}.{SegmentFour}";
            // Comparing first avoids a ValueChanged callback, and the re-parse it would cause,
            // when the text is already the same.
            if (Value != ip)
                Value = ip;
        }

        /// <summary>
        /// Keeps only the first three characters and returns 0 when they fail to parse. There is no
        /// range check: "1234" gives 123, "999" gives 999, "-12" gives -12, and "ab" gives 0.
        /// </summary>
        private int ParseTonInt(string str)
        {
            if (!string.IsNullOrEmpty(str) && str.Length > 3)
                str = str.Substring(0, 3);
            int val;
            if (int.TryParse(str, out val))
                return val;
            return 0;
        }

        private void TbxSegment_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        

        private void TbxSegment_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Digit, Left, Right and Backspace keys each go to their own handler; any other key does
        /// nothing here.
        /// </summary>
        private void TbxSegment_KeyDown(object sender, KeyEventArgs e)
        {
            _currentSegment = sender as TextBox;
            
            if (DigitKeys.Contains(e.Key))
            {   
                HandleDigitPress();
                return;
            }
            
            if (MoveBackwardKeys.Contains(e.Key))
            {
                HandleBackwardKeyPress();
                return;
            }

            if (MoveForwardKeys.Contains(e.Key))
            {
                HandleForwardKeyPress();
                return;
            }

            if (e.Key == Key.Back)
            {
                HandleBackspaceKeyPress();
            }
        }

        /// <summary>
        /// This runs on KeyDown, before the new digit is inserted, so it tests the text as it was.
        /// A box already holding three characters, with the caret after them and nothing selected,
        /// hands focus to the next segment.
        /// </summary>
        private void HandleDigitPress()
        {
            if (_currentSegment is not null
                && _currentSegment.Text.Length == 3
                && _currentSegment.CaretIndex == 3
                && _currentSegment.SelectedText.Length == 0)
            {
                MoveFocusToNextSegment(_currentSegment);
            }
        }

        /// <summary>
        /// Backspace at the start of a box with nothing selected has no character left to delete,
        /// so focus moves to the previous segment.
        /// </summary>
        private void HandleBackspaceKeyPress()
        {
            if (_currentSegment is not null
                && _currentSegment.CaretIndex == 0
                && _currentSegment.SelectedText.Length == 0)
            {
                MoveFocusToPreviousSegment(_currentSegment);
            }
        }

        /// <summary>
        /// Unlike Backspace, Left moves back whenever the caret is at index 0, even when text is
        /// selected.
        /// </summary>
        private void HandleBackwardKeyPress()
        {
            if (_currentSegment is not null
                && _currentSegment.CaretIndex == 0)
            {
                MoveFocusToPreviousSegment(_currentSegment);
            }
        }

        /// <summary>
        /// Right moves on only when the caret is after the last character of the box, including an
        /// empty box.
        /// </summary>
        private void HandleForwardKeyPress()
        {
            if (_currentSegment is not null
                && _currentSegment.CaretIndex == _currentSegment.Text.Length)
            {
                MoveFocusToNextSegment(_currentSegment);
            }
        }

        /// <summary>
        /// The first segment never passes focus backward, so Left or Backspace there stays in the
        /// control.
        /// </summary>
        private void MoveFocusToPreviousSegment(TextBox currentTextBox)
        {
            if (currentTextBox == tbxSegmentOne)
            {
                return;
            }

            // Clearing the selection leaves no highlighted text in the box being left.
            currentTextBox.SelectionLength = 0;
            // Previous and Next follow the tab order, so these moves reach the adjacent segment
            // only if the four boxes sit next to each other in that order.
            currentTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
        }

        private void MoveFocusToNextSegment(TextBox currentTextBox)
        {
            // The last segment never passes focus forward, so typing or pressing Right there stays
            // in the control.
            if (currentTextBox == tbxSegmentFour)
            {
                return;
            }

            currentTextBox.SelectionLength = 0;
            currentTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }
}
