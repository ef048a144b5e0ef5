/*
 * Turns a file path string into a WPF BitmapImage icon for display. The lowercased extension
 * selects a packed resource: a PDF icon, a spreadsheet icon for .xls and .xlsx, or a fallback icon
 * for everything else. A non-string or empty value also gets the fallback icon. Conversion back is
 * not supported, so bindings must be one-way.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.Converters
{
    public class FileTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null, non-string or empty value skips extension matching and goes straight to the
            // else branch.
            if (value is string filePath && !string.IsNullOrEmpty(filePath))
            {
                // relative path handle
                string normalizedPath = filePath.Replace('\\', '/');

                // Lowercasing lets ".PDF" or ".XLSX" match the cases below; a path with no
                // extension yields an empty string and lands in default.
                var ext = Path.GetExtension(normalizedPath).ToLower();

                string imagePath;

                switch (ext)
                {
                    case ".pdf":
                        imagePath = "pack://application:,,,/LiftingGear_Windows;component/Assets/pdf.png";
                        break;
                    case ".xls":
                    case ".xlsx":
                        imagePath = "pack://application:,,,/LiftingGear_Windows;component/Assets/excel.png";
                        break;
                    default:
                        imagePath = "pack://application:,,,/LiftingGear_Windows;component/Assets/trash.png";
                        break;
                }

                // If creating the image from the chosen URI throws, the fallback icon is tried
                // instead; that second attempt has no guard of its own.
                try
                {
                    return new BitmapImage(new Uri(imagePath, UriKind.Absolute));
                }
                catch
                {
                    return new BitmapImage(new Uri("pack://application:,,,/LiftingGear_Windows;component/Assets/trash.png", UriKind.Absolute));
                }
            }
            else
            {
                // Unlike the other URIs, this one names no assembly component, so it resolves
                // against the application's own resources.
                return new BitmapImage(new Uri("pack://application:,,,/Assets/trash.png", UriKind.Absolute));
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }

}
