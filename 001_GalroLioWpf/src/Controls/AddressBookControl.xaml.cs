using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using GalroLio.Common;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for AddressBookControl.xaml
	/// </summary>
[System.Reflection.Obfuscation]
	public partial class AddressBookControl
	{
		#region Fields

		/// <summary>
		/// Name of the class for logging purposes.
		/// </summary>
		private const string ClsName = "AddressBookControl";

		/// <summary>
		/// Main ViewModel for AddressBook.
		/// </summary>
		private AddressBookControlVM _dataContext;

		/// <summary>
		/// My own implementation for auto search in data grid.
		/// Cause there are no build in options for this.
		/// </summary>
		private string _searchString = string.Empty;

		/// <summary>
		/// Index of the column to show that is used for search.
		/// </summary>
		private int _searchColumnIndex = -1;

		#endregion Fields

		#region Constructor - Destructors

		public AddressBookControl()
		{
			InitializeComponent();
		}

		#endregion Constructor - Destructors

		#region Private Methods
		/// <summary>
		/// Assigns DataContext for easy access.
		/// </summary>
		private void AddressBookControl_OnLoaded(object sender, RoutedEventArgs e)
		{
			// Set only on Loaded. Every grid handler dereferences _dataContext, so they depend on
			// Loaded having run first.
			_dataContext = (AddressBookControlVM)DataContext;
		}

		/// <summary>
		/// Handles key presses in the data grid.
		/// DELETE deletes the selected contacts, F2 opens editing, ENTER confirms.
		/// Arrow keys reset the auto-search.
		/// </summary>
		private void GridContacts_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// contact deletion
				if (e.Key == Key.Delete)
				{
					DataGrid dataGrid = (DataGrid)sender;
					// Copied first so deleting contacts does not change the SelectedItems being
					// enumerated.
					List<RaClientAddressBookItem> selected = new List<RaClientAddressBookItem>();

					foreach (object obj in dataGrid.SelectedItems)
					{
						selected.Add((RaClientAddressBookItem)obj);
					}

					foreach (RaClientAddressBookItem item in selected)
					{
						_dataContext.DeleteContact(item);
					}

					e.Handled = true;
				}
				// contact editing
				else if (e.Key == Key.F2)
				{
					// With an empty list, F2 does nothing but is still marked handled.
					if (_dataContext.ContactsCollection.Count > 0)
					{
						_dataContext.EditContactCommand.Execute(_dataContext.SelectedContact);
					}

					e.Handled = true;
				}
				// OK
				else if (e.Key == Key.Enter)
				{
					// Marked handled so the grid does not also move to the next row. Arrow keys
					// below are left unhandled, so the grid still navigates and only the search
					// restarts.
					_dataContext.OkButtonCommand.Execute(null);
					e.Handled = true;
				}
				else if (e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Down)
				{
					// navigation starts a new search
					ResetSearch();
				}
			}
			catch (Exception ex)
			{
				Logger.Error($"{ClsName}.GridContacts.PreviewKeyDown({e.Key})", ex);
			}
		}

		/// <summary>
		/// Makes OK button pressed if user double clicked item in the contact grid.
		/// </summary>
		private void GridContacts_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			_dataContext.OkButtonCommand.Execute(null);
		}

		/// <summary>
		/// Remembers the fact that user sorted the grid manually, so no reset will be done on filter changes.
		/// </summary>
		private void GridContacts_OnSorting(object sender, DataGridSortingEventArgs e)
		{
			// Once set, this flag is only ever set here.
			_dataContext.ContactsSortedManually = true;
		}

		/// <summary>
		/// Is used for proper item selection in the contact grid.
		/// </summary>
		private void GridContacts_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (_dataContext.SelectedContact != null)
				{
					gridContacts.CurrentItem = _dataContext.SelectedContact;
				}

				// Moving to another column drops the typed search text.
				if (_searchColumnIndex >= 0 && _searchColumnIndex != gridContacts.CurrentColumn.DisplayIndex)
				{
					ResetSearch();
				}
			}
			catch (Exception ex)
			{
				Logger.Error("AddressBookControl.GridContacts.OnSelectionChanged", ex);
			}
		}

		/// <summary>
		/// Handles auto-searching for contacts in the data grid.
		/// It's own implementation because no build-in options for this.
		/// </summary>
		private void GridContacts_OnTextInput(object sender, TextCompositionEventArgs e)
		{
			try
			{
				string inputText = e.Text;
				if (string.IsNullOrEmpty(inputText))
				{
					return;
				}

				// A new column starts a new search tied to that column's display index.
				if (_searchColumnIndex != gridContacts.CurrentColumn.DisplayIndex)
				{
					ResetSearch();
					_searchColumnIndex = gridContacts.CurrentColumn.DisplayIndex;
				}

				// Keys accumulate. Typing "a" then "b" searches for "ab" anywhere in the value,
				// ignoring case.
				_searchString += inputText;

				RaClientAddressBookItem found = null;
				// The first match is taken in ContactsCollection order, which can differ from the
				// grid's sort order. Contacts with an empty name or comment are skipped.
				if (gridContacts.CurrentColumn == columnComputerId)
				{
					found = _dataContext.ContactsCollection.FirstOrDefault((RaClientAddressBookItem item) => item.Id.Contains(_searchString, StringComparison.CurrentCultureIgnoreCase));
				}
				else if (gridContacts.CurrentColumn == columnContactName)
				{
					found = _dataContext.ContactsCollection.FirstOrDefault((RaClientAddressBookItem item) => !string.IsNullOrEmpty(item.ContactName) && item.ContactName.Contains(_searchString, StringComparison.CurrentCultureIgnoreCase));
				}
				else if (gridContacts.CurrentColumn == columnComment)
				{
					found = _dataContext.ContactsCollection.FirstOrDefault((RaClientAddressBookItem item) => !string.IsNullOrEmpty(item.Comment) && item.Comment.Contains(_searchString, StringComparison.CurrentCultureIgnoreCase));
				}

				if (found == null)
				{
					// No match clears the text so the next key starts fresh, and the selection
					// stays where it was.
					ResetSearch();
				}
				else
				{
					_dataContext.SelectedContact = found;
					gridContacts.CurrentItem = found;
				}
			}
			catch (Exception ex)
			{
				Logger.Error("AddressBookControl.GridContacts.OnTextInput", ex);
			}
		}

		/// <summary>
		/// Clears search string that was pressed by the user in the inputs.
		/// </summary>
		private void ResetSearch()
		{
			_searchString = string.Empty;
		}
		#endregion Private Methods
	}
}
