/*
 * Returns the SR resource string for a key in the current UI culture.
 */
using System.Threading;

namespace BookingReceipt.Strings;

public class LocalizedStrings
{
    public string GetLocalizedString(string key)
    {
        return SR.ResourceManager.GetString(key, Thread.CurrentThread.CurrentUICulture);
    }
}
