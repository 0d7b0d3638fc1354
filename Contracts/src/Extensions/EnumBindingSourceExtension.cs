/*
 * A XAML markup extension that supplies all values of an enum, for example as an ItemsSource.
 */
using System;
using System.Windows.Markup;



namespace Contracts.Extensions;
#region EnumBindingSourceExtension class

public class EnumBindingSourceExtension : MarkupExtension
{
    private Type _enumType;
    public Type EnumType
    {
        get => this._enumType;
        set
        {
            // Assigning the same type again does nothing. Null is accepted here and rejected only
            // in ProvideValue. A nullable enum passes because its underlying type is the one
            // tested.
            if (value != this._enumType)
            {
                if (null != value)
                {
                    Type enumType = Nullable.GetUnderlyingType(value) ?? value;
                    if (!enumType.IsEnum)
                        throw new ArgumentException("Type must be for an Enum.");
                }

                this._enumType = value;
            }
        }
    }

    public EnumBindingSourceExtension() { }

    public EnumBindingSourceExtension(Type enumType)
    {
        EnumType = enumType;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        if ((null == this._enumType))
            throw new InvalidOperationException("The EnumType must be specified.");

        Type actualEnumType = Nullable.GetUnderlyingType(this._enumType) ?? this._enumType;
        Array enumValues = Enum.GetValues(actualEnumType);

        if (actualEnumType == this._enumType)
            return enumValues;

        // For a nullable enum the array is one longer and the values start at index 1. Example:
        // Color? with Red and Green gives length 3, and index 0 keeps the enum type's default
        // element, its zero value.
        Array tempArray = Array.CreateInstance(actualEnumType, enumValues.Length + 1);
        enumValues.CopyTo(tempArray, 1);
        return tempArray;
    }
}
#endregion
