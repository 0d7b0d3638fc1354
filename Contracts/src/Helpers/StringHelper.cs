/*
 * Reverses a string by UTF-16 code unit, so "abc" becomes "cba".
 */
using System;
using System.Linq;

namespace Contracts.Helpers;

public static class StringHelper
{
    public static string ReverseString(string s)
    {
        char[] charArray = s.ToCharArray();
        Array.Reverse(charArray);
        return new string(charArray);
    }
}
