/*
 * A WPF binding converter that shows the value -1 as "Autom." and passes any other value through
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CustomerBaseModule.Converters;

public class NewEntryConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value != null)
		{
			// This compares ToString(), so the int -1 and the string "-1" both become "Autom.".
			if (value.ToString() == "-1")
			{
				return "Autom.";
			}
			return value;
		}
		// A null source comes out as the number -1, not as "Autom.".
		return -1;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value != null)
		{
			if (value.ToString() == "Autom.")
			{
				return -1;
			}
			return value;
		}
		return -1;
	}
}
