/*
 * Formats a bound amount for display with group separators and exactly two decimals. A null value
 * shows as zero, an empty string shows as nothing, and converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace DatenImportModule.Converters
{
    public class BetragConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                if (value.ToString() != string.Empty)
                {
                    // Any non-null parameter drops the "EUR " prefix, so 1234.5 gives "EUR
                    // 1,234.50" or "1,234.50". The separators come from the current thread
                    // culture, not from the culture argument, and a non-numeric string throws
                    // here.
                    return parameter != null ? $"{System.Convert.ToDecimal(value):#,##0.00}" : $"EUR {System.Convert.ToDecimal(value):#,##0.00}";
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return parameter != null ? $"{0.00M:#,##0.00}" : $"EUR {0.00M:#,##0.00}";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
