using System.ComponentModel;
using Contracts.Extensions;

namespace SettingsModule.Enums;

/// <summary>
/// Each member's Description holds a culture-style tag and its DefaultValue holds the display name.
/// nnNN with "-" marks the unset choice.
/// </summary>
[TypeConverter(typeof(EnumDefaultValueTypeConverter))]
public enum RequestTypeValue
{
    /// <summary>
    /// Nicht gesetzt
    /// </summary>
    [Description("-")]
    [DefaultValue("-")]
    nnNN = 0,

    /// <summary>
    /// English
    /// </summary>
    [Description("en-US")]
    [DefaultValue("English")]
    enUS = 1,

    /// <summary>
    /// German
    /// </summary>
    [Description("de-De")]
    [DefaultValue("German")]
    deDE = 2,

    /// <summary>
    /// French
    /// </summary>
    [Description("fr-Ch")]
    [DefaultValue("French")]
    frCh = 3,

}
