/*
 * Extension methods that lower-case a string and then capitalise it with en-US rules, either the
 * first word only or every word; a null string throws at ToLower.
 */
using System;
using System.Globalization;

namespace ZalreRen.Helpers
{
    public static class StringHelper
    {
        static CultureInfo ci = new CultureInfo("en-US");

        public static string ToTitleCase(this string str)
        {
            str = str.ToLower();

            var split = str.Split(' ');
            // With several words only the first is capitalised, e.g. "HELLO WORLD" gives "Hello
            // world", while a single word is title-cased as a whole.
            if (split.Length > 1)
            {
                split[0] = ci.TextInfo.ToTitleCase(split[0]);
                return string.Join(" ", split);
            }
            else
            {
                return ci.TextInfo.ToTitleCase(str);

            }
        }

        public static string ToTitleCase(this string str, TitleCase tcase)
        {
            str = str.ToLower();

            switch (tcase)
            {
                case TitleCase.First:
                    var split = str.Split(' ');
                    if (split.Length > 1)
                    {
                        split[0] = ci.TextInfo.ToTitleCase(split[0]);
                        return string.Join(" ", split);
                    }
                    // TitleCase.First on a one-word string falls through to the full title-casing
                    // below, which gives the same result.
                    break;
                case TitleCase.All:
                    return ci.TextInfo.ToTitleCase(str);
            }

            return ci.TextInfo.ToTitleCase(str);
        }
    }
}
