/*
 * WPF value converters that turn a bound FileSystemItem into display values for a file list: an
 * icon, a type description, a modified date and a visibility. A fifth converter turns a Boolean
 * into a brush. The item converters handle drives and folders separately and treat every other
 * item type by its file extension, and they return null for a null input. The brush converter
 * instead falls back to its false colour. ConvertBack throws in every converter, so they only suit
 * one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using TorbeRo.Shared;
using GalroLio.FileTransfer;
using GalroLio.FileTransfer.SystemFolders;
using static GalroLio.CommonHelpers.CommonOsObjects.FileSystem;
using GalroLio.Wpf.Properties;

namespace GalroLio.Wpf.Controls.FileTransfer
{
    [System.Reflection.Obfuscation]
    public class FileSystemTypeImageConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // The bound value must be a FileSystemItem; any other non-null type makes this cast
            // throw InvalidCastException.
            var item = (FileSystemItem)value;

            // Drives get one shared drive type, folders are resolved through their KnownFolderId,
            // and any other item type, files included, is resolved from its extension.
            var fileType = item.Type switch
            {
                FileTransferEnums.ItemType.Drive => TypeResolver.ResolveDrive(),
                FileTransferEnums.ItemType.Folder => TypeResolver.ResolveFolder(item.KnownFolderId),
                _ => item.ResolveFileExtension()
            };

            // No type could be resolved; returning null leaves the image empty instead of reading
            // Bitmap from a null type.
            if (fileType == null)
            {
                return null;
            }

            return fileType.Bitmap.ToImageSource();
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [System.Reflection.Obfuscation]
    public class FileSystemTypeTextConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var item = (FileSystemItem)value;
            switch (item.Type)
            {
                case FileTransferEnums.ItemType.Drive:

                    return Resources.strDrive;
                case FileTransferEnums.ItemType.Folder:

                    return Resources.strFolder;
                default:

                    // Every item type other than Drive and Folder is described by the
                    // TypeDescription of its resolved extension.
                    return item.ResolveFileExtension().TypeDescription;
			}
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [System.Reflection.Obfuscation]
		public class FileSystemTypeModifiedDateConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            
            var item = (FileSystemItem) value;
            // Drives and folders show no date; any other type yields the already formatted
            // ModifiedDateFormatted string.
            return item.Type switch
            {
                FileTransferEnums.ItemType.Drive => null,
                FileTransferEnums.ItemType.Folder => null,
                _ => item.ModifiedDateFormatted
            };
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [System.Reflection.Obfuscation]
    public class FileSystemTypePrintVisibilityConverter : IValueConverter
	    {
	        #region Implementation of IValueConverter

	        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
	        {
	            if (value == null)
	            {
	                return null;
	            }
	            
	            var item = (FileSystemItem) value;

	            // Hidden rather than Collapsed, so rows for drives and folders keep the element's
	            // layout space and columns stay aligned.
	            return item.Type == FileTransferEnums.ItemType.File ? Visibility.Visible : Visibility.Hidden;
	        }

	        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
	        {
	            throw new NotImplementedException();
	        }

	        #endregion
	    }

    [System.Reflection.Obfuscation]
    public class UploadDownloadBrushConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Both colour strings are parsed with ColorConverter on every call, and a new
            // SolidColorBrush is created each time.
            var downloadString = "#207BE4";
            var uploadString = "#0CB754";

            if (value == null)
            {
                // A null value gets the same brush as false.
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString(uploadString));
            }
            // True selects downloadString and false selects uploadString; a non-null value that is
            // not a Boolean makes the unboxing cast throw.
            return new SolidColorBrush((Boolean)value ? (Color)ColorConverter.ConvertFromString(downloadString) : (Color)ColorConverter.ConvertFromString(uploadString));
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
