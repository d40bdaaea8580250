/*
 * Static helpers that look up core resource strings and test whether a string contains all of
 * several parts, ignoring case.
 */
namespace Lormezo.Core
{
    public static class Strings
    {
        public static string GetCoreString(string name)
        {
            return resources.CoreStrings.ResourceManager.GetString(name);
        }

        /// <summary>
        /// True only when s contains every entry of parts, ignoring case; an empty array gives
        /// true, and the loop stops at the first miss. For example, "Data Base" with {"data",
        /// "BASE"} gives true.
        /// </summary>
        public static bool Contains(this string s, string[] parts)
        {
            if (parts.Length == 0)
                return true;

            bool result = true;
            foreach (var part in parts)
            {
                result &= s.ToLower().Contains(part.ToLower());
                if (!result) break;
            }
            return result;
        }
    }
}
