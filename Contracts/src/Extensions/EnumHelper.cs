/*
 * Reads attributes declared on enum members through reflection. GetDescription returns a member's
 * DescriptionAttribute text, or null when the member has none.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Contracts.Extensions;

public static class EnumHelper
{
    private static T GetEnumAttribute<T>(Enum source)
     where T : Attribute
    {
        Type sourceType = source.GetType();
        string sourceName = Enum.GetName(sourceType, source);
        var sourceField = sourceType.GetField(sourceName);
        object[] attribArray =
           sourceField.GetCustomAttributes(typeof(T), false);
        // Only the first attribute is returned, since GetCustomAttributes has already filtered the
        // list to type T.
        foreach (object attrib in attribArray)
        {
            if (attrib is T)
                return (T)attrib;
        }
        return null;
    }

    public static string GetDescription(this Enum source)
    {
        var attrib =
             GetEnumAttribute<DescriptionAttribute>(source);
        return attrib == null ? null : attrib.Description;
    }

}
