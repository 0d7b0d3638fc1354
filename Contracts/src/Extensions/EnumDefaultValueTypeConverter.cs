/*
 * An EnumConverter that, when converting to string, shows the value of a member's
 * DefaultValueAttribute instead of its name. Other target types go to the base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Contracts.Extensions;
public class EnumDefaultValueTypeConverter : EnumConverter
{

    public EnumDefaultValueTypeConverter(Type type) : base(type)
    {
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
                                          object value, Type destinationType)
    {
        if (destinationType == typeof(string))
        {
            if (value != null)
            {
                // The field is looked up by the value's name. A value with no matching member,
                // such as a combined flags value "A, B", gets no field and yields an empty string.
                System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());
                if (fi != null)
                {
                    DefaultValueAttribute[] attributes =
                                 ((DefaultValueAttribute[])(fi.GetCustomAttributes(
                                          typeof(DefaultValueAttribute), false)));
                    return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Value.ToString())))
                               ? attributes[0].Value
                               : value.ToString();
                }
            }
            return string.Empty;
        }
        else
            return base.ConvertTo(context, culture, value, destinationType);
    }
}
