/*
 * WPF value converter that ignores the bound value. It returns a BitmapSource of the
 * System.Drawing.SystemIcons icon whose static property name is passed as the converter parameter,
 * for example "Warning".
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;

namespace IxleRel.WPF.Helpers
{
    [ValueConversion(typeof(String), typeof(BitmapSource))]
    public class SystemIconConverter : IValueConverter
    {
        public object Convert(object value,
        Type type,
        object parameter,
        CultureInfo culture)
        {
            // An unknown or differently cased name makes GetProperty return null and the GetValue
            // call throw; a null parameter throws as well.
            System.Drawing.Icon sysicon = (System.Drawing.Icon)(typeof(System.Drawing.SystemIcons).GetProperty(parameter.ToString(),
                System.Reflection.BindingFlags.Static |
                System.Reflection.BindingFlags.Public).GetValue(null, null));

            BitmapSource bmSrc = Imaging.CreateBitmapSourceFromHIcon(
                sysicon.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            return bmSrc;
        }

        public object ConvertBack(object value,
        Type type,
        object parameter,
        CultureInfo culture)
        {
            // The conversion works one way only.
            throw new NotSupportedException();
        }
    }
}
