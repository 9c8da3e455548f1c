// Stand-in for StringTable, the hidden string table of the product. The table is not part of
// this build and its strings are not decoded, so every lookup throws.

using System.Collections.Generic;

internal static class StringTable
{
    internal static string cn(int id)
    {
        throw new KeyNotFoundException("Hidden string " + id + " is not in this build.");
    }
}
