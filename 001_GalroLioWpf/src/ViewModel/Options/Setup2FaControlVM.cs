/*
 * Drives the 2FA setup dialog. It works on a private RaTwoFactorAuthParameters filled from the
 * configured TwoFa parameters, and about 250 ms after construction it generates a QR code through
 * GoogleAuthenticator. The raw image bytes are kept for the Apply button, which saves them to a
 * file. They are also decoded into a BitmapImage, and assigning that image sets QrCodeIsVisible.
 * OK reports true only when a QR code is shown; Cancel reports false.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.WinApi;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.Options
{
    [Obfuscation]
    public class Setup2FaControlVM : DialogWindowVM
   {
       const string ClsName = "Setup2FaControlVM";

       private BitmapImage _qrCodeImage;
       private byte[] _qrCodeImageBytes;
       private string _manualSetupCode;
       private bool _qrCodeIsVisible;

       /// <summary>
       /// This is the working parameter set that PrepareForSetup and the generator operate on;
       /// Parameters exposes it to callers.
       /// </summary>
       readonly RaTwoFactorAuthParameters _parameters;

       public BitmapImage QrCodeImage
       {
           get { return _qrCodeImage; }
           set
           {
               _qrCodeImage = value;
               OnPropertyChanged("QrCodeImage");
               // Visibility follows the image, so a null image hides it, makes Save a no-op and
               // turns OK into a false result.
               QrCodeIsVisible = value != null;
           }
       }

       public string ManualSetupCode
       {
           get { return _manualSetupCode; }
           set
           {
               _manualSetupCode = value;
               OnPropertyChanged("ManualSetupCode");
           }
       }

       public bool QrCodeIsVisible
       {
           get { return _qrCodeIsVisible; }
           set
           {
               _qrCodeIsVisible = value;
               OnPropertyChanged("QrCodeIsVisible");
           }
       }

      public RaTwoFactorAuthParameters Parameters
      {
         get { return _parameters; }
      }

      public Setup2FaControlVM()
      {
         _parameters = new RaTwoFactorAuthParameters();
         RaConfig.Instance.ServerConfig.TwoFa.GetParameters().Copy(_parameters);

         ApplyButtonCommand = new CustomCommand(SaveQrCode);
         OkButtonCommand = new CustomCommand(o => CloseCommand(true));
         CancelButtonCommand = new CustomCommand(o => CloseCommand(false));

         // The delay lets construction finish and the dialog come up first. Because the
         // continuation may not run on the UI thread, GenerateQrCode is run through
         // WpfHelper.InvokeMethod.
         Task.Delay(250).ContinueWith(t => WpfHelper.InvokeMethod(GenerateQrCode, false));
      }
       
       private void GenerateQrCode()
       {
           try
           {
              _parameters.PrepareForSetup();
               
              GoogleAuthenticator ga = new GoogleAuthenticator(_parameters);

               Window owner = OwnerWindow;

               // When this view model is hosted inside another one implementing IModalControls,
               // the wait cursor goes on that host's window.
               if (owner == null && OwnerWindowVM is IModalControls)
                  owner = OwnerWindowVM.OwnerWindow;

               if (owner != null)
                  owner.Cursor = System.Windows.Input.Cursors.Wait;

               // The wait cursor is held only around generation. The manual code is assigned even
               // when no image bytes come back.
               _qrCodeImageBytes = ga.GenerateQrCode(out var manualCode);

               ManualSetupCode = manualCode;

               if (owner != null)
                  owner.Cursor = System.Windows.Input.Cursors.Arrow;

               // Null bytes mean generation failed: the generator's last error is shown, and
               // QrCodeImage stays null, so QrCodeIsVisible stays false.
               if (_qrCodeImageBytes == null)
               {
                  ShowMessageBox(new MessageBoxParameters
                  {
                     MessageText = ga.GetLastError(),
                     MessageBoxImage = System.Windows.MessageBoxImage.Error,
                     OwnerWindow = OwnerWindow
                  });

                  return;
               }

               BitmapImage bitmap = new BitmapImage();
               bitmap.BeginInit();
               // The stream wraps the byte array and is rewound to its start before EndInit reads
               // it as StreamSource.
               MemoryStream memoryStream = new MemoryStream(_qrCodeImageBytes);
               memoryStream.Seek(0, SeekOrigin.Begin);
               bitmap.StreamSource = memoryStream;
               bitmap.EndInit();

               QrCodeImage = bitmap;
           }
           catch (Exception ex)
           {
               Logger.Error($"{ClsName}.GenerateQrCode", ex);
           }
       }

       private void SaveQrCode(object emptyObject)
       {
           try
           {
               // There is nothing to save until a QR code has been shown.
               if (!QrCodeIsVisible)
                   return;

               string shortPath = @"2Fa-QrCode";

               var winApiParams = new WinApiDialogs.CommonDialogParameters
               {
                   HWndOwner = Handle,
                   DialogTitle = Resources.strSaveQrCodeFileDialog_Title,
                   DefFileName = shortPath,
                   DefExt = "png",
                   Filter = Resources.SaveQrCodeFileDialog_Filter,
                   Flags = WinApiDialogs.SaveFileDialogDefaultFlags(),
                   InitialDir = CommonOsObjects.FileSystem.GetUserKnownFolder(KnownFolder.Desktop)
               };

               if (WinApiDialogs.SaveFileDialog(winApiParams))
               {
                   // The generator's raw bytes are written as they are, not a re-encoding of the
                   // displayed bitmap.
                   File.WriteAllBytes(winApiParams.FirstSelectedFullFileName, _qrCodeImageBytes);
               }
           }
           catch (Exception ex)
           {
               Logger.Error($"{ClsName}.SaveQrCode", ex);
           }
       }
       
       private void CloseCommand(bool dialogResult)
       {
          // Pressing OK without a visible QR code, for example after a failed generation, still
          // yields a DialogResult of false.
          DialogResult = dialogResult && QrCodeIsVisible;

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
         get { return Resources.strSetup2FaDialog_Title; }
      }
       
      public override System.Windows.Visibility BottomPanelVisibility
      {
         get { return System.Windows.Visibility.Visible; }
      }

      public override System.Windows.Visibility OkButtonVisibility
      {
         get { return System.Windows.Visibility.Visible; }
      }

      /// <summary>
      /// OK is the default button, so Enter activates it.
      /// </summary>
      public override bool OkButtonIsDefault { get { return true; } }

      public override System.Windows.Visibility ApplyButtonVisibility
      {
         get { return System.Windows.Visibility.Visible; }
      }

      /// <summary>
      /// The Apply button is repurposed as "save to file", which runs SaveQrCode.
      /// </summary>
      public override string ApplyButtonText
      {
         get { return Resources.btnSaveToFile_Text; }
      }

       public override System.Windows.Visibility CancelButtonVisibility
       {
           get { return System.Windows.Visibility.Visible; }
       }
   }
}
