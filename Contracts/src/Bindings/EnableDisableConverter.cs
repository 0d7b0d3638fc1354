/*
 * Two WPF converters. EnableDisableConverter turns a bound value into a boolean.
 * MultiValueConverterAdapter runs a single-value converter inside a MultiBinding, such as the one
 * ConverterBindableBinding builds. The adapter keeps the parameter and converter from its last
 * Convert call in fields, so ConvertBack works from the state of the most recent Convert and needs
 * one to have run first.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows.Markup;

namespace Contracts.Bindings;

public class EnableDisableConverter : IValueConverter
{
    //check bindings
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // A null parameter gives false whatever the value, so the binding must supply a
        // ConverterParameter before true is possible.
        if (parameter == null)
            return (false);
        if (value is null) return (false);
       
        
        try
        {
            // ToBoolean accepts bools, numbers (nonzero is true) and the strings "True" and
            // "False"; a string like "yes" throws, and the catch turns that into false.
            if (System.Convert.ToBoolean(value))
                return (true);
        }
        catch
        {
            return (false);
        }
        
        return (false);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

[ContentProperty("Converter")]
public class MultiValueConverterAdapter : IMultiValueConverter
{
    public IValueConverter Converter { get; set; }
    private object lastParameter = null;
    private IValueConverter lastConverter = null;

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        lastConverter = Converter;
        // lastParameter is not cleared when only one value arrives, so a parameter from an earlier
        // call carries over.
        if (values.Length > 1) lastParameter = values[1];
        // The third slot sets only the converter that ConvertBack uses; Convert below still calls
        // the Converter property.
        if (values.Length > 2) lastConverter = (IValueConverter)values[2];

        if (Converter == null) return values[0];
        return Converter.Convert(values[0], targetType, lastParameter, culture);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        if (lastConverter == null) return new object[] { value };
        return new object[] { lastConverter.ConvertBack(value, targetTypes[0], lastParameter, culture) };
    }
}
