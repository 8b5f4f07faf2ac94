// The part's string table: its strings are hidden text and are not shipped, so every lookup gives nothing (null).
namespace Strings
{
    internal static class StringTable
    {
        internal static string HT28L575L(int index)
        {
            return null;
        }
    }
}
