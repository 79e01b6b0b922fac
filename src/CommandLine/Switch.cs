/*
 * Defines an on/off option that never consumes a following element. Each accepted spelling becomes
 * a regex mapped to the value it sets: true for the plain spelling and false for a negated one
 * declared as "--[no-]name" or "/[-]name". Matching scans those regexes for the canonical text
 * CommandLine passes in and reports the value tied to the first one that fits.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RaldeVia
{
    public class Switch : IOption
    {
        private static Regex shortFormFormat = new Regex("^\\-([^\\-:=])$", RegexOptions.IgnoreCase);
        /// <summary>
        /// A leading "[no-]" in a long definition asks for a "--no-name" spelling that sets false;
        /// in a DOS definition "[-]" does the same for "/-name".
        /// </summary>
        private static Regex longFormFormat = new Regex("^\\-{2}(\\[no\\-])?([^\\-:=\\s][^:=\\s]+)$", RegexOptions.IgnoreCase);
        private static Regex dosFormFormat = new Regex("^/(\\[\\-])?([^\\-:=\\s][^:=\\s]*)$", RegexOptions.IgnoreCase);

        private string name;
        /// <summary>
        /// Keys are the matching regexes; values are what the switch stores when that regex
        /// matches.
        /// </summary>
        private Dictionary<Regex, bool> valuesByFormat;

        public Switch(string firstFormat, params string[] formats)
        {
            this.name = firstFormat;

            this.valuesByFormat = new Dictionary<Regex, bool>(formats.Length + 1);

            this.AddFormat(firstFormat);
            foreach (string format in formats)
            {
                this.AddFormat(format);
            }
        }

        public bool IsMatch(string switchText)
        {
            Regex format = this.GetMatchingFormat(switchText);
            if (format == null)
            {
                return false;
            }

            return true;
        }

        public bool IsMatch(string switchText,
            string[] commandLineElements, ref int index, out object value)
        {
            Regex format = this.GetMatchingFormat(switchText);
            if (format == null)
            {
                value = null;
                return false;
            }

            // Index is left unchanged, so the next element is parsed on its own.
            value = this.valuesByFormat[format];
            return true;
        }

        public override string ToString()
        {
            return this.name;
        }

        private void AddFormat(string format)
        {
            Match match = Switch.shortFormFormat.Match(format);
            if (match.Success)
            {
                string name = match.Groups[1].Value;
                this.AddShortFormat(name);
                return;
            }

            match = Switch.longFormFormat.Match(format);
            if (match.Success)
            {
                // Group 1 is the bracketed marker, so its length shows whether an off spelling was
                // requested.
                bool addOffSwitch = match.Groups[1].Length > 0;
                string name = match.Groups[2].Value;
                this.AddLongFormat(addOffSwitch, name);
                return;
            }

            match = Switch.dosFormFormat.Match(format);
            if (match.Success)
            {
                bool addOffSwitch = match.Groups[1].Length > 0;
                string name = match.Groups[2].Value;
                this.AddDosFormat(addOffSwitch, name);
                return;
            }

            throw new CommandLineException(string.Format(
                "Format \"{0}\" was not recognised as a valid switch.",
                format));
        }

        /// <summary>
        /// Short forms get no off spelling.
        /// </summary>
        private void AddShortFormat(string switchName)
        {
            Regex regex = Option.MakeFormat(false, switchName);
            this.valuesByFormat.Add(regex, true);
        }

        private void AddLongFormat(bool withOffSwitch, string switchName)
        {
            Regex regex = Option.MakeFormat(true, switchName);
            this.valuesByFormat.Add(regex, true);

            if (withOffSwitch)
            {
                // From "--[no-]verbose", "--verbose" maps to true and "--no-verbose" to false.
                regex = Option.MakeFormat(true, "no-" + switchName);
                this.valuesByFormat.Add(regex, false);
            }
        }

        private void AddDosFormat(bool withOffSwitch, string switchName)
        {
            bool longForm = switchName.Length != 1;

            Regex regex = Option.MakeFormat(longForm, switchName);
            this.valuesByFormat.Add(regex, true);

            if (withOffSwitch)
            {
                // The extra dash matches how CommandLine rewrites "/-x": "/[-]v" adds "--v" as
                // false and "/[-]verbose" adds "---verbose" as false.
                regex = Option.MakeFormat(longForm, "-" + switchName);
                this.valuesByFormat.Add(regex, false);
            }
        }

        private Regex GetMatchingFormat(string switchText)
        {
            foreach (Regex format in this.valuesByFormat.Keys)
            {
                if (format.IsMatch(switchText))
                {
                    return format;
                }
            }

            return null;
        }
    }
}
