/*
 * Defines an option that takes a value, written in one or more spellings such as "-o", "--output"
 * or "/out". Each spelling is turned by Option.MakeFormat into a case-insensitive regex on the
 * canonical "-x" or "--name" text that CommandLine produces, and a match is reported if any of
 * them fits. On a match the flag takes the next element as its value and advances the shared
 * index, falling back to its default argument when no usable next element exists.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RaldeVia
{
    public class Flag : IOption
    {
        /// <summary>
        /// Accepted definition shapes: one character other than a dash, colon or equals sign after
        /// a dash, a name of at least two characters after two dashes, or a name after a slash.
        /// </summary>
        private static Regex shortFormFormat = new Regex("^\\-([^\\-:=])$", RegexOptions.IgnoreCase);
        private static Regex longFormFormat = new Regex("^\\-{2}([^\\-:=\\s][^:=\\s]+)$", RegexOptions.IgnoreCase);
        private static Regex dosFormFormat = new Regex("^/([^\\-:=\\s][^:=\\s]*)$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Null means the flag must be followed by a value; otherwise this value is used when none
        /// follows.
        /// </summary>
        public readonly string DefaultArgument;

        private string name;
        private List<Regex> formats;

        public Flag(string defaultArgument, string firstFormat, params string[] formats)
        {
            this.DefaultArgument = defaultArgument;

            // The first format is kept verbatim as the name shown in error messages.
            this.name = firstFormat;

            this.formats = new List<Regex>(formats.Length + 1);

            this.AddFormat(firstFormat);
            foreach (string format in formats)
            {
                this.AddFormat(format);
            }
        }

        public bool IsMatch(string flagText)
        {
            foreach (Regex regex in this.formats)
            {
                if (regex.IsMatch(flagText))
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsMatch(string flagText,
            string[] commandLineElements, ref int index, out object value)
        {
            if (!this.IsMatch(flagText))
            {
                value = null;
                return false;
            }

            value = this.GetValue(commandLineElements, ref index);
            return true;
        }

        public bool ArgumentRequired
        {
            get { return this.DefaultArgument == null; }
        }

        public override string ToString()
        {
            return this.name;
        }

        private void AddFormat(string format)
        {
            Match match = Flag.shortFormFormat.Match(format);
            if (match.Success)
            {
                string name = match.Groups[1].Value;
                this.AddShortFormat(name);
                return;
            }

            match = Flag.longFormFormat.Match(format);
            if (match.Success)
            {
                string name = match.Groups[1].Value;
                this.AddLongFormat(name);
                return;
            }

            match = Flag.dosFormFormat.Match(format);
            if (match.Success)
            {
                string name = match.Groups[1].Value;
                this.AddDosFormat(name);
                return;
            }

            // Throws during construction, so a mistyped format fails before any parsing.
            throw new CommandLineException(string.Format(
                "Format \"{0}\" was not recognised as a valid flag.",
                format));
        }

        private void AddShortFormat(string flagName)
        {
            Regex regex = Option.MakeFormat(false, flagName);
            this.formats.Add(regex);
        }

        private void AddLongFormat(string flagName)
        {
            Regex regex = Option.MakeFormat(true, flagName);
            this.formats.Add(regex);
        }

        private void AddDosFormat(string flagName)
        {
            // One-letter DOS names are matched against the short form, since CommandLine rewrites
            // "/o" as "-o".
            bool longForm = flagName.Length != 1;
            Regex regex = Option.MakeFormat(longForm, flagName);
            this.formats.Add(regex);
        }

        /// <summary>
        /// In ["-o", "out.txt"] at index 0 the value is "out.txt" and index becomes 1; in ["-o",
        /// "-v"] the "-v" looks like an option, so the default is used, or an exception is thrown
        /// if there is none.
        /// </summary>
        private object GetValue(string[] commandLineElements, ref int index)
        {
            // First try getting the next element.

            object argument = this.GetArgument(commandLineElements, index + 1);

            if (argument != null)
            {
                index = index + 1;
                return argument;
            }

            // If that fails, see if we have a default.

            if (this.DefaultArgument != null)
            {
                return this.DefaultArgument;
            }

            // If that fails, bomb out.

            throw new CommandLineException(string.Format(
                "Required argument missing for command-line flag \"{0}\"",
                this));
        }

        private object GetArgument(string[] commandLineElements, int index)
        {
            if (index >= commandLineElements.Length)
            {
                return null;
            }

            string argument = commandLineElements[index];
            // Option-shaped elements are never taken as values, but "-5" is, since the short-form
            // pattern excludes a leading digit.
            if (CommandLine.IsOption(argument))
            {
                return null;
            }

            return argument;
        }
    }
}
