/*
 * Shows the 2FA alternative codes held in ServerConfig.TwoFa.AlternativeCodes and lets the user
 * regenerate them or save them to a text file. The view model subscribes to the config's
 * DataChanged event, so each Generate call refreshes Codes, CodesAsString and ClipboardString
 * through OnCodesUpdate. Close removes that subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.WinApi;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.Options
{
   [Obfuscation]
   public class Setup2FaAltCodesControlVM : DialogWindowVM
   {
      const string ClsName = "Setup2FaAltCodesControlVM";

      public Setup2FaAltCodesControlVM()
      {
         _config = RaConfig.Instance.ServerConfig.TwoFa.AlternativeCodes;
         Codes = new ObservableCollection<TwoFactorAuthAlternativeCode>();
         // The first fill is called directly, because the DataChanged subscription does not exist
         // yet.
         OnCodesUpdate(this, EventArgs.Empty);
         CodesChanged = false;

         _config.DataChanged += OnCodesUpdate;

         // With no stored codes, Generate runs after subscribing, so the fresh codes arrive
         // through OnCodesUpdate like any later regeneration.
         if (_config.Codes.Count == 0)
            _config.Generate();

         CancelButtonCommand = new CustomCommand(o => Close());
         RegenerateCommand = new CustomCommand(Generate);
         SaveCommand = new CustomCommand(Save);
      }

      private ObservableCollection<TwoFactorAuthAlternativeCode> _codes;
      public ObservableCollection<TwoFactorAuthAlternativeCode> Codes
      {
         get { return _codes; }
         set
         {
            _codes = value;
            OnPropertyChanged("Codes");
         }
      }

      private string _codesAsString;
      public string CodesAsString
      {
         get { return _codesAsString; }
         set { 
            _codesAsString = value;
            OnPropertyChanged("CodesAsString");
         }
      }

      private string _clipboardString;
      public string ClipboardString
      {
         get { return _clipboardString; }
         set
         {
            _clipboardString = value;
            OnPropertyChanged("ClipboardString");
         }
      }

      /// <summary>
      /// XmlIgnore keeps this flag out of XML serialization.
      /// </summary>
      [System.Xml.Serialization.XmlIgnore]
      public bool CodesChanged { get; private set; }

      public ICommand RegenerateCommand { get; protected set; }

      public ICommand SaveCommand { get; protected set; }

      private readonly TwoFactorAuthAlternativeCodes _config;

      private void Generate(object emptyObject)
      {
         _config.Generate();
      }

      private void OnCodesUpdate(object sender, EventArgs args)
      {
         WpfHelper.InvokeMethod(() =>
         {
            // The existing collection is cleared and refilled in config order rather than
            // replaced, so views bound to Codes keep the same instance.
            Codes.Clear();
            foreach (TwoFactorAuthAlternativeCode code in _config.Codes)
            {
               Codes.Add(code);
            }

            // Both string forms are rebuilt with every update, so the text view and the clipboard
            // copy stay in step with Codes.
            CodesAsString = _config.ToString();
            ClipboardString = _config.ToClipboardString();
            CodesChanged = true;
         }, false);
      }

      private void Save(object emptyObject)
      {
         try
         {
            // This is the default file name; DefExt supplies the "txt" extension.
            string shortPath = @"2Fa-AltCodes";

            var winApiParams = new WinApiDialogs.CommonDialogParameters
            {
               HWndOwner = Handle,
               DialogTitle = Resources.strSaveAltCodesFileDialog_Title,
               DefFileName = shortPath,
               DefExt = "txt",
               Filter = Resources.SaveAltCodesFileDialog_Filter,
               Flags = WinApiDialogs.SaveFileDialogDefaultFlags(),
               InitialDir = CommonOsObjects.FileSystem.GetUserKnownFolder(KnownFolder.Desktop)
            };

            if (WinApiDialogs.SaveFileDialog(winApiParams))
            {
               // The clipboard form is written, and only when the dialog returns true.
               File.WriteAllText(winApiParams.FirstSelectedFullFileName, _config.ToClipboardString());
            }
         }
         catch (Exception ex)
         {
            // Any failure in the dialog or the file write is logged and not rethrown.
            Logger.Error($"{ClsName}.Save", ex);
         }
      }

      private void Close()
      {
         // Unsubscribing first stops config updates from reaching a closed dialog and releases the
         // config's reference to this view model.
         _config.DataChanged -= OnCodesUpdate;

         // Without a window the view is embedded, so OnClosed notifies the owning view model
         // instead.
         if (OwnerWindow == null)
         {
            OnClosed();
         }
         else
         {
            OwnerWindow.Close();
         }

      }

      public override string Title
      {
         get { return Resources.strSetup2FaAltCodesDialog_Title; }
      }
      
      public override System.Windows.Visibility CancelButtonVisibility
      {
         get { return System.Windows.Visibility.Visible; }
      }
   }
}
