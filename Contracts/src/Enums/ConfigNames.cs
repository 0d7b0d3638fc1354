/*
 * Holds setting key strings, each equal to its property name, so callers can look up configuration
 * values without repeating literals. A stored key must match one of these strings exactly, case
 * included.
 */
namespace Contracts.Enums;
/// <summary>
/// Constants for setting names.
/// </summary>
public static class ConfigNames
{
    public static string CountryCode { get; } = "CountryCode";
    public static string Email { get; } = "Email";
    public static string Firma { get; } = "Firma";
    public static string Kasse { get; } = "Kasse";
    public static string Land { get; } = "Land";
    public static string LicenseKey { get; } = "LicenseKey";
    public static string Strasse { get; } = "Strasse";
    public static string Stadt { get; } = "Stadt";
    public static string Baudrate { get; } = "Baudrate";
    public static string TimeMs { get; } = "TimeMs";
    public static string MaxDelayMs { get; } = "MaxDelayMs";
}
