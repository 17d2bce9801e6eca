/*
 * Holds one process-wide string-to-integer map in a static field, which stays null until something
 * assigns it.
 */
using System.Collections.Generic;

internal class SharedLookup
{
    internal static Dictionary<string, int> NameToIndex;
}
