/*
 * Builds the anchored, case-insensitive regex an option spelling is matched against.
 */
using System.Text.RegularExpressions;

namespace RaldeVia
{
    internal abstract class Option
    {
        protected Option() { }

        internal static Regex MakeFormat(bool longForm, string optionName)
        {
            string prefix = longForm ? "--" : "-";

            string unescaped = prefix + optionName;

            // Regex.Escape turns "[" into "\[" but leaves "]", so brackets become an optional
            // group: "--verb[ose]" becomes "--verb(ose)?" and matches "--verb" or "--verbose".
            string optionText = Regex.Escape(unescaped);
            optionText = optionText.Replace("\\[", "(");
            optionText = optionText.Replace("]", ")?");

            return new Regex("^" + optionText + "$", RegexOptions.IgnoreCase);
        }
    }
}
