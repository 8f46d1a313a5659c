/*
 * Builds and runs the options dialog. SetParameters assembles a tree of category nodes, each
 * holding an options page control whose DataContext is a DialogWindowVM with an optional edit
 * proxy, and starts an edit on each top-level page. OnLoaded hands the owner view model to every
 * node and selects the requested page or the first category. OK validates only the selected page,
 * then ends edits and saves every node recursively before writing RaConfig; Cancel rolls back the
 * top-level edits. SetParameters must run before loading, closing or setting OwnerWindow, because
 * OptionsCategory and _parameters stay null until then.
 */
namespace GalroLio.Wpf.ViewModel.Options
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using GalroLio.Common;
    using GalroLio.CommonHelpers;
    using GalroLio.WinApi;
    using TorbeRo.Shared.DynamicProxies;
    using TorbeRo.Shared.WPF;
    using Controls.Options;
    using Log;
    using Res = Properties.Resources;

    [Obfuscation(Feature = "renaming")]
    public class OptionsDialogVM : DialogWindowVM
    {
        /// <summary>
        /// Prefix for log entries, joined with the method name to give
        /// "OptionsDialogVM.ExportConfig" or "OptionsDialogVM.ImportConfig".
        /// </summary>
        private const string ClsName = "OptionsDialogVM";

        private OptionsDialogParameters _parameters;
        private TreeNodeCollection _optionsCategory;
        /// <summary>
        /// Apply validates only the page held by this node. Within this class it is written only
        /// through the public setter; SelectCategoryNode sets the node's IsSelected instead.
        /// </summary>
        private TreeNode _selectedCategory;


        public TreeNodeCollection OptionsCategory
        {
            get => _optionsCategory;
            set
            {
                _optionsCategory = value;
                OnPropertyChanged(nameof(OptionsCategory));
            }
        }

        public TreeNode SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                OnPropertyChanged(nameof(SelectedCategory));
            }
        }

        public ICommand ExportCommand { get; set; }
        public ICommand ImportCommand { get; set; }

        /// <summary>
        /// Reads false until SetParameters supplies parameters. Because the value is computed and
        /// not stored, OnLoaded raises its change notice once the parameters are in place.
        /// </summary>
        public bool MigrationEnabled => _parameters == null ? false : _parameters.MigrationEnabled;

        public override string Title => Res.OptionsDialog_Title;

        public override Visibility BottomPanelVisibility => Visibility.Collapsed;
        public override Visibility OkButtonVisibility => Visibility.Visible;
        public override Visibility CancelButtonVisibility => Visibility.Visible;
        public override Visibility ApplyButtonVisibility => Visibility.Collapsed;

        public override ResizeMode ResizeMode => ResizeMode.CanResize;
        /// <summary>
        /// When shown as its own window, the size is not fitted to content and the window gets the
        /// config name "OptionsWindow". When embedded, it keeps the base sizing and returns a null
        /// name. Both overrides dereference _parameters, so SetParameters must have run first.
        /// </summary>
        public override SizeToContent SizeToContent =>
            _parameters.ShowAsSeparateDialog ? SizeToContent.Manual : base.SizeToContent;
        public override string WindowConfigName => _parameters.ShowAsSeparateDialog ? "OptionsWindow" : null;
        public override int DefaultWidth => 672;
        public override int DefaultHeight => 465;

        /// <summary>
        /// Setting the owner pushes the same window down the whole tree through
        /// SetControlOwnerWindow. This also reaches child nodes such as the Security page.
        /// </summary>
        public override Window OwnerWindow
        {
            get => base.OwnerWindow;
            set
            {
                base.OwnerWindow = value;
                foreach (var category in OptionsCategory)
                    category.SetControlOwnerWindow(value);
            }
        }

        public override bool IsFullScreen => true;

        public override Visibility TitleBarVisibility => Visibility.Collapsed;

        public override Visibility LogoVisibility => Visibility.Visible;

        public OptionsDialogVM()
        {
            ControlMargin = new Thickness(0);

            // The Apply command ignores Apply's result, so a failed validation just leaves the
            // dialog open with its error box shown.
            ApplyButtonCommand = new CustomCommand(parameter => Apply());

            OkButtonCommand = new CustomCommand(parameter =>
            {
                // A false result means the selected page failed validation and an error box was
                // shown. The dialog then stays open and DialogResult is left unset.
                if (!Apply())
                    return;

                DialogResult = true;
                CloseDialog();
            });

            CancelButtonCommand = new CustomCommand(parameter =>
            {
                // Rolls back the edits begun in SetParameters on the same top-level nodes. A node
                // with no control, such as the incoming-connection group, is skipped.
                foreach (var category in OptionsCategory)
                {
                    var c = category.Control;
                    
                    if (c != null)
                    {
                        // Every page's DataContext must be a DialogWindowVM, or this cast throws.
                        // EditObject may be null for a page that keeps no edit proxy.
                        DataErrorInfoProxy edit = ((DialogWindowVM)c.DataContext).EditObject;
                        edit?.CancelEdit();
                    }
                }

                CloseDialog();
            });

            ExportCommand = new CustomCommand(parameter => ExportConfig());
            ImportCommand = new CustomCommand(parameter => ImportConfig());
        }

        /// <summary>
        /// Closes the real window when the dialog is shown separately. Otherwise it only calls the
        /// base OnClosed and leaves any window alone.
        /// </summary>
        private void CloseDialog()
        {
            if (_parameters.ShowAsSeparateDialog)
            {
                OwnerWindow.Close();
            }
            else
            {
                OnClosed();
            }
        }

        /// <summary>
        /// Rebuilds the category tree and replaces OptionsCategory in one assignment. General,
        /// Incoming Connection (with its Security child) and Proxy appear only outside
        /// managed-settings mode or with OverrideManagedLimitations. Outgoing Connections needs an
        /// unmanaged install, a managed config that allows outgoing connections, or the override.
        /// Logging is always added. Example: with ManagedSettingsMode and IsManaged both true,
        /// outgoing connections disallowed and no override, only the Logging node remains.
        /// </summary>
        public void SetParameters(OptionsDialogParameters parameters)
        {
            _parameters = parameters;

            var newOptionCategory = new TreeNodeCollection();

            if (!GalroLioConfig.ManagedSettingsMode || parameters.OverrideManagedLimitations)
            {
                newOptionCategory.Add(new TreeNode
                {
                    DisplayName = Res.strGeneral,
                    Image = BaseDialog.ResourceDictionary["generalOptionsPicture"],
                    Control = new GeneralOptionsControl()
                });
            }

            if (!GalroLioConfig.ManagedSettingsMode || parameters.OverrideManagedLimitations)
            {
                var incomingConnection = new TreeNode
                {
                    DisplayName = Res.strOptionsTitle_IncomingConnection
                };

                var childOptions = new TreeNodeCollection();

                // The Security page receives the caller's connection view model before it is
                // wrapped in a node. The cast requires the control's DataContext to be a
                // SecurityOptionsControlVM.
                SecurityOptionsControl securityOptionsControl = new SecurityOptionsControl();
                ((SecurityOptionsControlVM)securityOptionsControl.DataContext).ConnectionControlVM =
                    _parameters.ConnectionControlVM;
                childOptions.Add(new TreeNode
                {
                    DisplayName = Res.strOptionsTitle_Security,
                    Image = BaseDialog.ResourceDictionary["securePicture"],
                    Control = securityOptionsControl,
                    HasParent = true
                });

                // The group node has no Image or Control of its own. It only holds the Security
                // page, which is marked HasParent.
                incomingConnection.Nodes = childOptions;
                newOptionCategory.Add(incomingConnection);
                // AlwaysExpanded is set after Nodes. Its setter forces IsExpanded to true before
                // locking it, so the group opens expanded and cannot be collapsed.
                incomingConnection.AlwaysExpanded = true;
            }

            if (!GalroLioConfig.IsManaged || RaConfig.Instance.ManagedSystemConfig.AllowOutgoingConnections || parameters.OverrideManagedLimitations)
            {
                newOptionCategory.Add(new TreeNode
                {
                    DisplayName = Res.strOptionsTitle_OutgoingConnections,
                    Image = BaseDialog.ResourceDictionary["miscellaneousPicture"],
                    Control = new OutConnOptionsControl()
                });
            }

            if (!GalroLioConfig.ManagedSettingsMode || parameters.OverrideManagedLimitations)
            {
                newOptionCategory.Add(new TreeNode
                {
                    DisplayName = Res.strOptionsTitle_ProxySetting,
                    Image = BaseDialog.ResourceDictionary["ProxyOptionsPicture"],
                    Control = new ProxySettingsControl()
                });
            }

            // Logging is added unconditionally, so OptionsCategory is never empty when OnLoaded
            // reads element 0.
            newOptionCategory.Add(new TreeNode
            {
                DisplayName = Res.strOptionsTitle_Logging,
                Image = BaseDialog.ResourceDictionary["loggingPicture"],
                Control = new LoggingOptionsControl()
            });

            OptionsCategory = newOptionCategory;

            // Second pass over the new top-level nodes. A page whose view model is an
            // OptionsPageVM receives the override flag, and each page's edit proxy begins an edit
            // that OK commits or Cancel rolls back. Child nodes such as Security are not visited
            // in this loop.
            foreach (var category in OptionsCategory)
            {
                var c = category.Control;
                
                if (c != null)
                {
                    if(c.DataContext is OptionsPageVM optionsCategory)
                    {
                        optionsCategory.OverrideManagedLimitations = parameters.OverrideManagedLimitations;
                    }
                    DataErrorInfoProxy edit = ((DialogWindowVM)c.DataContext).EditObject;
                    edit?.BeginEdit();
                }
            }
        }

        public override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            // Owner view models are assigned after base OnLoaded, recursively for each node and
            // its children.
            foreach (var category in OptionsCategory)
                category.SetControlOwnerWindowVM(OwnerWindowVM);

            // Selects the node whose control type equals DefaultSelectedOptions and falls back to
            // the first category. A null type matches nothing, so the first node is selected.
            SelectCategoryNode(_parameters?.DefaultSelectedOptions, _optionsCategory[0]);
            OnPropertyChanged(nameof(MigrationEnabled));
        }



        /// <summary>
        /// Selects Category in OptionsCategory
        /// </summary>
        private void SelectCategoryNode(Type typeOfControl, TreeNode defaultNode = null)
        {
            // Searches the top-level nodes in order and stops at the first hit, so if two nodes
            // hold the same control type the earlier one wins. This method does not assign
            // SelectedCategory itself.
            TreeNode selectedNode = null;

            foreach (var category in OptionsCategory)
            {
                var node = category.GetNodeWithControlType(typeOfControl);

                if (node != null)
                {
                    selectedNode = node;
                    break;
                }
            }

            // With no match and no default, the method returns without changing any selection.
            if (selectedNode == null)
            {
                if (defaultNode == null)
                    return;

                selectedNode = defaultNode;
            }

            selectedNode.IsSelected = true;
        }

        /// <summary>
        /// Validate runs only on the selected page's edit proxy. If it reports errors, its Error
        /// text is shown and nothing is saved. Otherwise every node, children included, ends its
        /// edit and saves its options object, and then RaConfig is written once.
        /// </summary>
        private bool Apply()
        {
            if (SelectedCategory != null && SelectedCategory.Control != null)
            {
                var edit = ((DialogWindowVM)SelectedCategory.Control.DataContext).EditObject;

                if (edit != null)
                {
                    edit.Validate();

                    if (edit.HasErrors)
                    {
                        ShowMessageBox(new MessageBoxParameters
                        {
                            Caption = Title,
                            MessageText = edit.Error,
                            MessageBoxButton = MessageBoxButton.OK,
                            MessageBoxImage = MessageBoxImage.Error
                        });

                        return false;
                    }
                }
            }

            // EndEditAndSave recurses, so the Security page under the incoming-connection group is
            // saved here too.
            foreach (var category in OptionsCategory)
                category.EndEditAndSave();

            RaConfig.Instance.Save();

            return true;
        }

        private void ExportConfig()
        {
            try
            {
                // The default file name is the migration prefix followed by the computer name,
                // with characters that are invalid in file names replaced.
                string file = Res.strConfigMigrationFilePrefix + FileSystemHelper.ReplaceInvalidFileCharacters(RaConfig.Instance.GetComputerName());
                var parameters = new WinApiDialogs.CommonDialogParameters
                {
                    HWndOwner = Handle,
                    DialogTitle = Res.SaveConfigMigrationFileDialog_Title,
                    DefFileName = file,
                    DefExt = "xml",
                    Filter = ConfigMigrationFileFilter,
                    Flags = WinApiDialogs.SaveFileDialogDefaultFlags(),
                    InitialDir = CommonOsObjects.FileSystem.GetUserKnownFolder(KnownFolder.MyDocuments)
                };

                // A false return from the save dialog ends the export without any message.
                if (!WinApiDialogs.SaveFileDialog(parameters))
                    return;

                string message;
                bool success = RaConfig.Instance.ExportToMigrationFile(parameters.FirstSelectedFullFileName, out message);
                // On success the export's own message is replaced by the fixed saved-file text. On
                // failure the message returned by ExportToMigrationFile is shown as an error.
                if(success)
                    message = Res.strConfigMigrationFileSaved;

                MessageBoxImage img = success ? MessageBoxImage.Information : MessageBoxImage.Error;

                ShowMessageBox(new MessageBoxParameters
                {
                    OwnerWindow = OwnerWindow,
                    MessageText = message,
                    MessageBoxButton = MessageBoxButton.OK,
                    MessageBoxImage = img
                });
            }
            catch (Exception ex)
            {
                // Exceptions from the dialog, the export or the message box are logged and not
                // rethrown, so the command does not throw into the UI.
                Logger.Error(ClsName + ".ExportConfig", ex);
            }
        }

        private void ImportConfig()
        {
            try
            {
                var parameters = new WinApiDialogs.CommonDialogParameters
                {
                    HWndOwner = Handle,
                    DialogTitle = Res.ReadConfigMigrationFileDialog_Title,
                    Filter = ConfigMigrationFileFilter,
                    Flags = WinApiDialogs.OpenFileDialogDefaultFlags(),
                    InitialDir = CommonOsObjects.FileSystem.GetUserKnownFolder(KnownFolder.MyDocuments)
                };

                if (!WinApiDialogs.OpenFileDialog(parameters))
                    return;

                string message;
                bool success = RaConfig.Instance.ImportFromMigrationFile(parameters.FirstSelectedFullFileName, out message);

                // On failure the returned message is shown after an "Import failed: " prefix.
                message = success ? Res.strConfigMigrationFileLoaded : "Import failed: " + message;

                MessageBoxImage img = success ? MessageBoxImage.Information : MessageBoxImage.Error;

                ShowMessageBox(new MessageBoxParameters
                {
                    OwnerWindow = OwnerWindow,
                    MessageText = message,
                    MessageBoxButton = MessageBoxButton.OK,
                    MessageBoxImage = img
                });

                // After a successful import the dialog closes through the cancel path. That path
                // rolls back pending page edits and skips Apply, so RaConfig.Instance.Save is not
                // called from here.
                if (success)
                    // Close Dialog
                    CancelButtonCommand.Execute(null);
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".ImportConfig", ex);
            }
        }

        /// <summary>
        /// The filter resource is a format string whose {0} receives the migration file prefix.
        /// </summary>
        private string ConfigMigrationFileFilter => string.Format(Res.CongifMigrationFileDialog_Filter, Res.strConfigMigrationFilePrefix);
    }

    /// <summary>
    /// Observable list of category nodes. The second constructor copies an existing sequence.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public class TreeNodeCollection : ObservableCollection<TreeNode>
    {
        public TreeNodeCollection()
        {
        }

        public TreeNodeCollection(IEnumerable<TreeNode> collection) : base(collection)
        {
        }
    }

    /// <summary>
    /// One entry in the options tree: a label and image, an optional page control and optional
    /// child nodes. The recursive helpers below visit the children before the node itself.
    /// </summary>
    [Obfuscation(Feature = "renaming, typeindependent")]
    public class TreeNode : INotifyPropertyChanged
    {
        public string Name { get; set; }

        private string _displayName;
        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public object Image { get; set; }
        /// <summary>
        /// Null for pure grouping nodes. When set, its DataContext must be a DialogWindowVM for the
        /// helpers below.
        /// </summary>
        public UserControl Control { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Raises a change only when the value differs, so selecting an already selected
                // node is silent.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        private bool _isExpanded;
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                // While AlwaysExpanded is true every write is ignored, including attempts to
                // collapse.
                if (_alwaysExpanded) return;
                
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded));
                }
            }
        }
        
        private bool _alwaysExpanded;
        public bool AlwaysExpanded
        {
            get => _alwaysExpanded;
            set
            {
                // Expansion is forced before the flag is stored, because once the flag is on the
                // IsExpanded setter drops the write. Setting false only unlocks the node and
                // leaves it expanded; no change is raised for the flag.
                if (value)
                {
                    IsExpanded = true;
                }
                    
                _alwaysExpanded = value;
            }
        }

        private bool _hasParent;
        public bool HasParent
        {
            get => _hasParent;
            set
            {
                _hasParent = value;
                OnPropertyChanged(nameof(HasParent));
            }
        }

        private TreeNode[] _nodes;
        public IEnumerable<TreeNode> Nodes
        {
            get => _nodes;
            // Copies the given sequence into an array, so later changes to the source collection
            // are not seen by the node.
            set => _nodes = value.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets OwnerWindowVM for childrens and controls.
        /// </summary>
        public void SetControlOwnerWindowVM(DialogWindowVM ownerWindowVM)
        {
            // Children first, then this node's own page, if it has one.
            if (Nodes != null)
            {
                foreach (TreeNode node in Nodes)
                    node.SetControlOwnerWindowVM(ownerWindowVM);
            }

            if (Control == null)
                return;

            ((DialogWindowVM)Control.DataContext).OwnerWindowVM = ownerWindowVM;
        }

        /// <summary>
        /// Sets OwnerWindow for childrens and controls.
        /// </summary>
        public void SetControlOwnerWindow(Window ownerWindow)
        {
            if (Nodes != null)
            {
                foreach (TreeNode node in Nodes)
                    node.SetControlOwnerWindow(ownerWindow);
            }

            if (Control == null)
                return;

            ((DialogWindowVM)Control.DataContext).OwnerWindow = ownerWindow;
        }

        /// <summary>
        /// Recursively search within category nodes (and corresponded controls) by specified control type
        /// </summary>
        /// <param name="typeOfControl">For example, to find node with control SecurityOptionsControl pass typeof(SecurityOptionsControl)</param>
        /// <returns>TreeNode that contains control of given type. null if does not find it.</returns>
        public TreeNode GetNodeWithControlType(Type typeOfControl)
        {
            // Depth-first: children are searched before the node itself, and the match compares
            // exact runtime types, so a subclass of typeOfControl does not match. A null
            // typeOfControl never matches.
            if (Nodes != null)
            {
                foreach (TreeNode node in Nodes)
                {
                    var foundNode = node.GetNodeWithControlType(typeOfControl);
                    if (foundNode != null)
                        return foundNode;
                }
            }

            if (Control == null)
                return null;

            if (Control.GetType() != typeOfControl)
                return null;

            return this;
        }

        /// <summary>
        /// Commits children first, then this page: EndEdit on the proxy, then Save on the proxied
        /// object, which must implement IOptionsVM. A node without a control or edit proxy saves
        /// nothing itself.
        /// </summary>
        public void EndEditAndSave()
        {
            if (Nodes != null)
            {
                foreach (TreeNode node in Nodes)
                    node.EndEditAndSave();
            }

            if (Control == null)
                return;

            var edit = ((DialogWindowVM)Control.DataContext).EditObject;

            if (edit == null)
                return;

            edit.EndEdit();
            ((IOptionsVM)((DialogWindowVM)Control.DataContext).EditObject.ProxiedObject).Save();
        }
    }

    /// <summary>
    /// Caller-supplied settings read by SetParameters, the sizing overrides, CloseDialog and
    /// OnLoaded.
    /// </summary>
    public class OptionsDialogParameters
    {
        public ConnectionControlVM ConnectionControlVM { get; set; }
        /// <summary>
        /// When true, the dialog closes its OwnerWindow, uses manual sizing and supplies a window
        /// config name.
        /// </summary>
        public bool ShowAsSeparateDialog = false;
        public bool MigrationEnabled = false;

        private List<Type> _optionsControlTypes = new List<Type>();

        /// <summary>
        /// If this properties is set to true, override ManagedSettings to true.
        /// This property used when settings dialogs are opened from managed option messages.
        /// </summary>
        public bool OverrideManagedLimitations = false;

        public List<Type> OptionsControlTypes
        {
            get { return _optionsControlTypes; }
            set { _optionsControlTypes = value; }
        }

        /// <summary>
        /// Control type of the page to select on load. Null or no match falls back to the first
        /// category.
        /// </summary>
        public Type DefaultSelectedOptions { get; set; }
    }

    /// <summary>
    /// Base view model for option pages. SetParameters sets OverrideManagedLimitations on each
    /// top-level page whose DataContext derives from it.
    /// </summary>
    [Obfuscation(Feature = "renaming")]
    public class OptionsPageVM : DialogWindowVM
    {
        public bool OverrideManagedLimitations
        {
            get => _overrideManagedLimitations;
            set
            {
                _overrideManagedLimitations = value;
                OnPropertyChanged(nameof(OverrideManagedLimitations));
                // ManagedSettingsAreVisible is computed from this flag, so its change is raised
                // here too, or bindings to it would keep the old value.
                OnPropertyChanged(nameof(ManagedSettingsAreVisible));
            }
        }

        bool _overrideManagedLimitations;

        /// <summary>
        /// True outside managed-settings mode, or inside it when the override is set.
        /// </summary>
        public bool ManagedSettingsAreVisible => !GalroLioConfig.ManagedSettingsMode || OverrideManagedLimitations;
    }
}
