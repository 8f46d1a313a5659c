/*
 * A file-browser DataGrid whose keyboard, mouse and drag-drop input is turned into calls on the
 * FileSystemItemsControlVM taken from DataContext at Loaded. Keys drive path editing, back, up and
 * forward navigation, opening, deleting and a type-ahead search over item names. Header clicks are
 * re-routed so that Type is always the first sort key, and one direction is shared and flipped on
 * each click. A press on a multi-selection is swallowed so the rows can be dragged; on release the
 * selection collapses to one row and a real click is replayed by a timer, and a flag makes the
 * double-click handler ignore that click. Drag data carries the view model's serialized copy
 * request and the source grid, so drops onto the same grid are ignored.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using GalroLio.FileTransfer;
using static GalroLio.WinApi.WinApiCommon;
using GalroLio.Wpf.ViewModel;
using GalroLio.Wpf.ViewModel.FileTransfer;
using GalroLio.Wpf.Utils;
using GalroLio.WinApi;

namespace GalroLio.Wpf.Controls.FileTransfer
{
    /// <summary>
    /// Interaction logic for FileSystemItemsControl.xaml
    /// </summary>
    [System.Reflection.Obfuscation]
    public partial class FileSystemItemsControl : UserControl
    {
	    #region Fields
        private const String ClsName = "FileSystemItemsControl";
        /// <summary>
        /// Turns Key values into text for the type-ahead search; results longer than one character,
        /// such as the name given for Space, are skipped except for Space itself.
        /// </summary>
        private readonly KeyConverter _keyConverter = new();
        /// <summary>
        /// Assigned only in the Loaded handler, so any handler that reads it before Loaded throws
        /// NullReferenceException.
        /// </summary>
        private FileSystemItemsControlVM _vm;
        /// <summary>
        /// Type-ahead prefix built up across key presses; it is reset only when the whole prefix
        /// finds no match.
        /// </summary>
        private String _keysBuffer = String.Empty;
        /// <summary>
        /// Shared by all columns and flipped on each header click; its default is Ascending, so the
        /// first click sorts Descending.
        /// </summary>
        private ListSortDirection _sortDirection;
        /// <summary>
        /// Position relative to the window root where the left button went down on a row; while
        /// null, moving the mouse cannot start a drag.
        /// </summary>
        private Point? _dragStartPoint;
        /// <summary>
        /// Row pressed while several rows were selected and no Ctrl or Shift was held; releasing on
        /// the same row collapses the selection to it.
        /// </summary>
        private DataGridRow _clickedRow;
        /// <summary>
        /// One-shot timer, due after 100 ms, that replays a click; the flag below makes the
        /// double-click handler skip one event after that click.
        /// </summary>
        private Timer _clickSimulationTimer;
        private Boolean _clickSimulationInProgress;
		#endregion

		#region Constructors and destructors
		
		public FileSystemItemsControl()
		{
			InitializeComponent();
		}
		
		#endregion

        #region Xaml event handlers
        private void FileSystemItemsControl_OnLoaded(Object sender, RoutedEventArgs e)
        {
            // A direct cast, so a DataContext of any other type throws InvalidCastException here.
            _vm = (FileSystemItemsControlVM)DataContext;
            
            dgridFileSystemItems.Focus();
        }
        #endregion

		private void DgridFileSystemItems_OnMouseDoubleClick(Object sender, MouseButtonEventArgs e)
		{
            // Marked handled before the flag check, so even a skipped double-click does not
            // bubble.
            e.Handled = true;

            // The replayed click can combine with the user's own click into a double-click; the
            // flag cancels exactly one such event.
            if (_clickSimulationInProgress)
            {
                _clickSimulationInProgress = false;
                return;
            }

            ProcessItem(e.OriginalSource);

		    dgridFileSystemItems.Focus();
        }

		private void DgridFileSystemItems_OnPreviewKeyDown(Object sender, KeyEventArgs e)
		{
            // While an owner that implements IModalControls has its main control disabled, every
            // key sent to the grid is swallowed.
            if (_vm.OwnerVm is IModalControls {ModalControls.IsMainControlEnabled: false})
            {
                e.Handled = true;
                return;
            }
            
            // While Alt is held WPF reports the pressed key in SystemKey, which is why these
            // checks read SystemKey and not Key.
            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && e.SystemKey == Key.D)
		    {
                _vm.SetDirectoryTextVisibility(true);

                tbxPath.Focus();
                tbxPath.Select(0, tbxPath.Text.Length);
                e.Handled = true;
		        return;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && e.SystemKey == Key.Left)
            {
                _vm.Back();
                e.Handled = true;
                dgridFileSystemItems.Focus();
                return;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && e.SystemKey == Key.Up)
            {
                _vm.Up();
                e.Handled = true;
                dgridFileSystemItems.Focus();
                return;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && e.SystemKey == Key.Right)
            {
                _vm.Forward();
                e.Handled = true;
                dgridFileSystemItems.Focus();
                return;
            }
           
            // Backspace navigates back in the same way as Alt+Left.
            if (e.Key == Key.Back)
            {
                _vm.Back();
                e.Handled = true;
                dgridFileSystemItems.Focus();
                return;
            }

            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                if (e.IsDown)
                {
                    ProcessItem(e.OriginalSource);
                    dgridFileSystemItems.Focus();
                }
            }
            else if (e.Key == Key.Delete)
            {
                e.Handled = true;

                // Delete is always swallowed, but the command runs only when the view model allows
                // deleting.
                if (e.IsDown && _vm.DeleteEnabled)
                {
                    _vm.DeleteCommand.Execute(null);
                }
            }
            else if (Keyboard.Modifiers == ModifierKeys.None
                     && e.Key != Key.Up
                     && e.Key != Key.Down
                     && e.Key != Key.LeftShift
                     && e.Key != Key.RightShift)
            {
                var key = _keyConverter.ConvertToString(e.Key);
                // Keys with no text, or with a multi-letter name, end the handler unhandled and
                // the grid processes them.
                if (key == null || key.Length > 1 && e.Key != Key.Space)
                {
                    return;
                }

                key = e.Key == Key.Space ? " " : key.ToLower();

                _keysBuffer += key;

                var _keysBufferLength = _keysBuffer.Length;
                // The search starts at the selected row itself, so a longer prefix keeps the
                // current row while it still matches; for example, with "beta" selected after
                // typing "b", typing "i" searches "bi" from beta onward and lands on "bin".
                var index = dgridFileSystemItems.SelectedIndex == -1 ? 0 : dgridFileSystemItems.SelectedIndex;

                var items = dgridFileSystemItems.Items.OfType<FileSystemItem>().ToList();
                // A name shorter than the buffer cannot match, which the length check enforces
                // before Substring.
                var foundIndex = items.FindIndex(index, x => x.Name.Length >= _keysBufferLength && x.Name.Substring(0, _keysBufferLength).ToLower().Equals(_keysBuffer));

                // When the full prefix fails, the buffer restarts with only the new key and the
                // search looks from the row after the selection and then from the top; pressing
                // "b" repeatedly therefore cycles through the names that start with b.
                if (foundIndex < 0)
                {
                    _keysBuffer = key;
                    foundIndex = items.FindIndex(dgridFileSystemItems.SelectedIndex + 1, x => x.Name.ToLower()[0].Equals(key[0]));

                    if (foundIndex < 0)
                    {
                        foundIndex = items.FindIndex(x => x.Name.ToLower()[0].Equals(key[0]));
                    }

                    if (foundIndex < 0)
                    {
                        // No name starts with this key, so the next key press begins a fresh
                        // prefix.
                        _keysBuffer = String.Empty;
                    }
                }

                if (foundIndex >= 0)
                {
                    SelectRow(foundIndex);
                }

                // Marked handled even when nothing matched, so letter keys never reach the grid's
                // own handling.
                e.Handled = true;
            }
        }
		
		/// <summary>
		/// Replaces the grid's built-in sorting: every description is cleared and Type is added
		/// first with the clicked column after it, both in the same direction, so the first click
		/// on Name gives Type descending, then Name descending.
		/// </summary>
		private void DgridFileSystemItems_OnSorting(Object sender, DataGridSortingEventArgs e)
		{
            CollectionViewSource.GetDefaultView(dgridFileSystemItems.ItemsSource).SortDescriptions.Clear();

            _sortDirection = _sortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;

            if (e.Column.SortMemberPath != "Type")
            {
                AddSortColumn("Type");
                AddSortColumn(e.Column.SortMemberPath);
            }
            else
            {
                AddSortColumn(e.Column.SortMemberPath);
            }

            e.Handled = true;
		}

        private void DgridFileSystemItems_OnSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
		    _vm.OnSelectionChanged(dgridFileSystemItems.SelectedItems);
        }

		private void AddSortColumn(String sortColumn)
		{
		    // The sort is applied to the default collection view of ItemsSource, so it is the
		    // view's order that the type-ahead search walks.
		    CollectionViewSource.GetDefaultView(dgridFileSystemItems.ItemsSource).SortDescriptions.Add(new SortDescription(sortColumn, _sortDirection));

            // Sets the header arrow on each column bound to this member path.
            foreach (var dataGridColumn in dgridFileSystemItems.Columns.Where(x => x.SortMemberPath == sortColumn))
		    {
		        dataGridColumn.SortDirection = _sortDirection;
            }
		}

		private void SelectRow(Int32 index)
		{
            dgridFileSystemItems.SelectedIndex = index;
            // Also moves the current cell to the first column of the row, so arrow keys continue
            // from it; this needs at least one column.
            dgridFileSystemItems.CurrentCell = new DataGridCellInfo(dgridFileSystemItems.Items[index], dgridFileSystemItems.Columns[0]);
        }

		private void ProcessItem(Object originalSource)
		{
            try
            {
                // The row is found from the event's source element; a click or key outside any row
                // does nothing.
                if (!(ItemsControl.ContainerFromElement(dgridFileSystemItems, originalSource as DependencyObject) is DataGridRow dataGridRow))
                {
                    return;
                }
                var fileSystemItem = (FileSystemItem) dataGridRow.Item;

                // The view model call goes through Task.Run and WpfHelper.InvokeMethod, so this
                // handler returns before the item is processed; errors thrown there are logged
                // inside, since the outer catch never sees them.
                Task.Run
                (
                    () => TorbeRo.Shared.WpfHelper.InvokeMethod
                    (
                        () =>
                        {
                            try
                            {
                                _vm.ProcessItem(fileSystemItem);
                            }
                            catch (Exception e)
                            {
                                Logger.Error($"FileSystemItemsControl.ProcessItem.Invoke", e);
                            }
                        },
                        false
                    )
                );
            }
            catch (Exception e)
            {
                Logger.Error(ClsName + ".ProcessItem", e);
            }
		}

		private void ListBoxHistory_OnSelectionChanged(Object sender, SelectionChangedEventArgs e)
		{
            ((ListDirectoryHistoryItemVM)listBoxHistory.SelectedItem).ApplyCommand.Execute(null);
            // Picking a history entry runs its ApplyCommand at once, and focus then returns to the
            // grid.
            dgridFileSystemItems.Focus();
		}

		private void ListBoxHistory_OnLostFocus(Object sender, RoutedEventArgs e)
		{
		    // Losing focus hides the history list, so a click elsewhere closes it.
		    _vm.HistoryVisible = false;
		}

		private void ListBoxHistory_OnIsVisibleChanged(Object sender, DependencyPropertyChangedEventArgs e)
		{
		    if (listBoxHistory.Visibility == Visibility.Visible)
		    {
		        // Focusing the list when it appears is what allows the LostFocus handler above to
		        // fire later.
		        listBoxHistory.Focus();
            }
		}

		private void ListBoxHistory_OnPreviewKeyDown(Object sender, KeyEventArgs e)
		{
		    if (e.Key == Key.Escape)
		    {
		        _vm.HistoryVisible = false;
		        e.Handled = true;
		    }
        }

		private void TbxPath_OnKeyDown(Object sender, KeyEventArgs e)
		{
		    if (e.Key == Key.Enter)
		    {
                // Enter commits the typed path; moving focus to the grid then fires LostFocus,
                // which resets the text to the view model's current directory.
                _vm.SetCurrentDirectory(tbxPath.Text);
                _vm.SetDirectoryTextVisibility(false);

                dgridFileSystemItems.Focus();
            }

		    if (e.Key == Key.Escape)
		    {
                _vm.SetDirectoryTextVisibility(false);
		        // Escape discards the edit by restoring the view model's directory.
		        tbxPath.Text = _vm.CurrentDirectory;
		        e.Handled = true;
		    }
        }

		private void TbxPath_OnLostFocus(Object sender, RoutedEventArgs e)
		{
            _vm.SetDirectoryTextVisibility(false);
            // Leaving the box for any reason hides it and drops uncommitted text.
            tbxPath.Text = _vm.CurrentDirectory;
        }

		private void ListViewPathFolders_OnSelectionChanged(Object sender, SelectionChangedEventArgs e)
		{
            dgridFileSystemItems.Focus();
        }

		private void ButtonBase_OnClick(Object sender, RoutedEventArgs e)
		{
            dgridFileSystemItems.Focus();
        }

		private void DgridFileSystemItems_OnMouseRightButtonDown(Object sender, MouseButtonEventArgs e)
		{
            try
            {
                var dataGridRow = e.OriginalSource as DependencyObject;
                // Walks up the visual tree from the clicked element: it stops at a row, and
                // returns on a column header so headers get no menu; reaching the root without a
                // row still opens the menu.
                while (dataGridRow != null)
                {
                    if (dataGridRow is DataGridRow)
                    {
                        break;
                    }
                    if (dataGridRow is DataGridColumnHeader)
                    {
                        return;
                    }

                    dataGridRow = VisualTreeHelper.GetParent(dataGridRow);
                }

                // An open menu is closed first, so setting IsOpen to true is a real change.
                if (cmnuToolbar.IsOpen)
                {
                    cmnuToolbar.IsOpen = false;
                }

                cmnuToolbar.Visibility = Visibility.Visible;
                cmnuToolbar.IsOpen = true;
            }
            catch
            {

            }
		}

		private void MnuToolbar_OnClosed(Object sender, RoutedEventArgs e)
		{
		    // The menu stays hidden between uses and is shown only by the right-click handler.
		    cmnuToolbar.Visibility = Visibility.Hidden;
		}

		private void DgridFileSystemItems_OnPreviewMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
		{
            try
            {
                if (ItemsControl.ContainerFromElement(dgridFileSystemItems, e.OriginalSource as DependencyObject) is DataGridRow dataGridRow)
                {
                    // The press is swallowed so the grid does not collapse the multi-selection
                    // before a possible drag of all selected rows.
                    if (dgridFileSystemItems.SelectedItems.Count > 1 && !(Helper.IsCtrlOrShiftDown()))
                    {
                        _clickedRow = dataGridRow;
                        e.Handled = true;
                    }
                    // Every press on a row records a drag start point, whether or not the press
                    // was swallowed.
                    _dragStartPoint = e.GetPosition(null);
                }
            }
            catch
            {
                
            }
		}

		private void DgridFileSystemItems_OnPreviewMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
		{
            try
            {
                if (ItemsControl.ContainerFromElement(dgridFileSystemItems, e.OriginalSource as DependencyObject) is DataGridRow dataGridRow)
                {
                    if (dataGridRow != null && _clickedRow != null)
                    {
                        // Only a release on the same row as the swallowed press counts as a plain
                        // click; the handler collapses the selection itself and schedules the
                        // replayed click at the screen point of the release.
                        if (dataGridRow == _clickedRow)
                        {
                            dgridFileSystemItems.UnselectAll();
                            dataGridRow.IsSelected = true;
                            _clickSimulationTimer = new Timer(ClickSimulationTimerCallback, PointToScreen(e.GetPosition(this)), 100, Timeout.Infinite);
                            e.Handled = true;
                        }
                    }
                }
            }
            catch
            {
                
            }
            // Click and drag state are cleared on every release, including after an exception.
            _clickedRow = null;
            _dragStartPoint = null;
        }

        private void ClickSimulationTimerCallback(Object state)
        {
            // The timer is created with an infinite period, so it is disposed after its single
            // callback.
            _clickSimulationTimer.Dispose();

            TorbeRo.Shared.WpfHelper.InvokeMethod(() =>
            {
                _clickSimulationInProgress = true;
                var point = (Point)state;
                // The flag is set before the click is sent; screen coordinates are truncated to
                // integers for WinApiInput.
                WinApiInput.SendMouseLeftButtonClick(new PointApi{X = (Int32) point.X, Y = (Int32) point.Y});
            },
            false);
        }

        private void DgridFileSystemItems_OnPreviewMouseMove(Object sender, MouseEventArgs e)
        {
            // Moving without the left button pressed drops any pending click or drag.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _clickedRow = null;
                _dragStartPoint = null;
            }

            if(!_dragStartPoint.HasValue)
            {
                return;
            }

            try
            {
                var vector = _dragStartPoint.Value - e.GetPosition(null);

                // A drag starts only when movement from the press point exceeds the system minimum
                // drag distance on either axis.
                if (Math.Abs(vector.X) > SystemParameters.MinimumHorizontalDragDistance
                    || Math.Abs(vector.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // State is cleared before DoDragDrop, which blocks until the drag operation
                    // ends.
                    _clickedRow = null;
                    _dragStartPoint = null;

                    if(_vm.DragEnabled)
                    {
                        var data = new DataObject();
                        data.SetText(_vm.SerializeCopyRequest());
                        // Storing the source grid lets the drop handler reject drops onto the grid
                        // that started the drag.
                        data.SetData("DragSource", dgridFileSystemItems);
                        DragDrop.DoDragDrop(dgridFileSystemItems, data, DragDropEffects.Copy);
                        e.Handled = true;
                    }
                }
            }
            catch
            {
                
            }
		}

        private void DgridFileSystemItems_OnDragOver(Object sender, DragEventArgs e)
		{
            // The cursor shows Copy only when the view model allows drops here.
            e.Effects = _vm.DropEnabled ? DragDropEffects.Copy : DragDropEffects.None;
		}

        private void DgridFileSystemItems_OnDrop(Object sender, DragEventArgs e)
		{
            try
            {
                // Data without a DragSource grid, such as files dragged from outside the
                // application, is ignored.
                if (!(e.Data.GetData("DragSource") is DataGrid sourceDataGrid))
                {
                    return;
                }
            
                if (sourceDataGrid == dgridFileSystemItems)
                {
                    return;
                }

                var serializedCopyRequest = e.Data.GetData(DataFormats.Text);
                if (serializedCopyRequest == null)
                {
                    return;
                }

                var copyRequest = _vm.DeserializeCopyRequest(serializedCopyRequest.ToString());
                // A copy request that fails to deserialize is ignored without marking the event
                // handled.
                if (copyRequest == null)
                {
                    return;
                }

                _vm.OnDrop(copyRequest);
                e.Handled = true;
            }
            catch
            {

            }
        }
    }
}
