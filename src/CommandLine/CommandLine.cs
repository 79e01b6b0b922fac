/*
 * Splits an array of command-line elements into recognised options and plain arguments, for
 * subclasses that supply the option definitions and read results through the ValueOf overloads.
 * The constructor first rejects flag definitions whose default argument looks like an option, then
 * walks the elements with a shared index that option handlers may advance to consume a following
 * value. Short, long and DOS spellings are rewritten to a canonical "-x" or "--name" text before
 * each IOption is asked to match it, and the value it yields is stored per option, the last
 * occurrence winning. Anything not shaped like an option, and everything after a lone "--",
 * becomes a positional argument.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RaldeVia
{
    public abstract class CommandLine
    {
        /// <summary>
        /// Short form is a single dash then letters that may be grouped, as in "-abc"; a first
        /// character of dash, whitespace, digit or asterisk is excluded, so "-5" or "-*" stays a
        /// plain argument.
        /// </summary>
        private static Regex shortFormOption = new Regex("^\\-([^-\\s\\d*][^-\\s]*)$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Long form is two dashes, a name, and an optional "=value" whose text may be empty, so
        /// "--name=" gives an empty value.
        /// </summary>
        private static Regex longFormOption = new Regex("^\\-{2}([^-:=\\s][^:=\\s]*)(=(.*))?$", RegexOptions.IgnoreCase);
        /// <summary>
        /// DOS form is a slash, an optional dash marking the negated spelling, a name, and an
        /// optional ":value", as in "/-v" or "/out:file".
        /// </summary>
        private static Regex dosFormOption = new Regex("^/(-)?([^-:=\\s][^:=\\s]*)(:(.*))?$", RegexOptions.IgnoreCase);

        protected List<IOption> options;
        /// <summary>
        /// Holds one value per option that appeared: a bool for a switch matched by its format, and
        /// a string for a flag or for any option given an inline "=" or ":" value.
        /// </summary>
        private Dictionary<IOption, object> optionValues;
        private List<string> arguments;

        public string[] Arguments
        {
            // Returns a new array on each call, so changes to it do not reach the stored list.
            get { return this.arguments.ToArray(); }
        }

        protected CommandLine(string[] commandLineElements, params IOption[] options)
        {
            this.arguments = new List<string>(commandLineElements.Length);

            // Validation runs before the options are stored, so a bad definition throws before any
            // element is parsed.
            this.Validate(options);

            this.options = new List<IOption>(options);
            this.optionValues = new Dictionary<IOption, object>(this.options.Count);

            this.Parse(commandLineElements);
        }

        private void Validate(IOption[] options)
        {
            foreach (IOption option in options)
            {
                Flag flag = option as Flag;
                if (flag != null)
                {
                    string defaultArgument = flag.DefaultArgument;
                    // A default that itself looks like an option is rejected; in new Flag("-o",
                    // "--out") the "-o" lands in the default slot, IsOption accepts it, and this
                    // throws.
                    if (defaultArgument != null && IsOption(defaultArgument))
                    {
                        throw new CommandLineException(string.Format(
                            "\"{1}\" is not a valid default argument for flag {0}\n" +
                            "Is the default argument missing from the flag definition?",
                            flag,
                            defaultArgument));
                    }
                }
            }
        }

        protected bool HasValueFor(IOption option)
        {
            return this.optionValues.ContainsKey(option);
        }

        protected bool ValueOf(Switch theSwitch)
        {
            return this.ValueOf(theSwitch, false);
        }

        /// <summary>
        /// Returns the default when the switch never appeared; otherwise the stored value, which
        /// must be a bool.
        /// </summary>
        protected bool ValueOf(Switch theSwitch, bool defaultValue)
        {
            if (!this.HasValueFor(theSwitch))
            {
                return defaultValue;
            }

            return this.GetValueOfKnownPresent(theSwitch);
        }

        /// <summary>
        /// Yields null for a flag that never appeared.
        /// </summary>
        protected string ValueOf(Flag option)
        {
            if (!this.HasValueFor(option))
            {
                return null;
            }

            return this.GetValueOfKnownPresent(option);
        }

        protected string ValueOf(Flag option, string defaultValue)
        {
            if (!this.HasValueFor(option))
            {
                return defaultValue;
            }

            return this.GetValueOfKnownPresent(option);
        }

        /// <summary>
        /// Also used by Flag to decide whether the element after a flag is its value or the next
        /// option.
        /// </summary>
        internal static bool IsOption(string commandLineElement)
        {
            return CommandLine.shortFormOption.IsMatch(commandLineElement) ||
                CommandLine.longFormOption.IsMatch(commandLineElement) ||
                CommandLine.dosFormOption.IsMatch(commandLineElement);
        }

        private void Parse(string[] commandLineElements)
        {
            // Each handler may move index forward past consumed values, and this loop then steps
            // past the last of them.
            for (int index = 0; index < commandLineElements.Length; ++index)
            {
                this.Parse(commandLineElements, ref index);
            }
        }

        private void Parse(string[] commandLineElements, ref int index)
        {
            string commandLineElement = commandLineElements[index];

            // None of the three patterns accepts a lone "--", so without this check it would be a
            // plain argument; here it ends option parsing and every later element is taken as an
            // argument, even one like "-x".
            if (commandLineElement == "--")
            {
                this.AddArguments(commandLineElements, index + 1);
                // Setting index to the length ends the outer loop after its increment.
                index = commandLineElements.Length;
                return;
            }

            Match match = shortFormOption.Match(commandLineElement);
            if (match.Success)
            {
                string optionNames = match.Groups[1].Value;
                this.MatchShortFormOptions(commandLineElements, ref index, optionNames);
                return;
            }

            match = longFormOption.Match(commandLineElement);
            if (match.Success)
            {
                this.MatchLongFormOption(commandLineElements, ref index, match.Groups);
                return;
            }

            match = dosFormOption.Match(commandLineElement);
            if (match.Success)
            {
                this.MatchDosFormOption(commandLineElements, ref index, match.Groups);
                return;
            }

            this.arguments.Add(commandLineElement);
        }

        private void AddArguments(string[] commandLineElements, int start)
        {
            for (int index = start; index < commandLineElements.Length; ++index)
            {
                this.arguments.Add(commandLineElements[index]);
            }
        }

        private void MatchDosFormOption(string[] commandLineElements, ref int index, GroupCollection groups)
        {
            string prefix = groups[1].Value;
            string name = groups[2].Value;

            // One-letter names map to short form and longer ones to long form, keeping the dash of
            // the negated spelling: "/v" becomes "-v", "/-v" becomes "--v" and "/-verbose" becomes
            // "---verbose", which are the texts Switch builds for "/[-]" definitions.
            string optionText = name.Length == 1
                ? string.Format("-{0}{1}", prefix, name)
                : string.Format("--{0}{1}", prefix, name);

            // Group 3 holds the ":value" part with its colon, so "/out:" counts as having an empty
            // argument.
            bool hasArgument = groups[3].Value.Length > 0;
            if (hasArgument)
            {
                string argumentValue = groups[4].Value;
                this.MatchOption(optionText, argumentValue, commandLineElements[index]);
            }
            else
            {
                this.MatchOption(optionText, commandLineElements, ref index);
            }
        }

        private void MatchShortFormOptions(string[] commandLineElements, ref int index, string optionNames)
        {
            // Each letter is matched separately with the same shared index, so in ["-ab", "x",
            // "y"] with flags a and b, a consumes "x" and b then consumes "y".
            foreach (char optionName in optionNames)
            {
                string optionText = string.Format("-{0}", optionName);
                this.MatchOption(optionText, commandLineElements, ref index);
            }
        }

        private void MatchLongFormOption(string[] commandLineElements, ref int index, GroupCollection groups)
        {
            string name = groups[1].Value;
            string optionText = string.Format("--{0}", name);
            // Group 2 includes the "=" sign, so its length tells a present value from an absent
            // one even when the value is empty.
            bool hasArgument = groups[2].Value.Length > 0;
            if (hasArgument)
            {
                string argumentValue = groups[3].Value;
                this.MatchOption(optionText, argumentValue, commandLineElements[index]);
            }
            else
            {
                this.MatchOption(optionText, commandLineElements, ref index);
            }
        }

        private void MatchOption(string optionText, string[] commandLineElements, ref int index)
        {
            // Options are tried in the order given to the constructor and the first match wins;
            // the matched option may advance index to take a following element.
            foreach (IOption option in this.options)
            {
                object value;
                if (option.IsMatch(optionText, commandLineElements, ref index, out value))
                {
                    this.SetOption(option, value);
                    return;
                }
            }

            // The error quotes the whole element, so for a grouped "-abc" it names "-abc" rather
            // than the letter that failed.
            string commandLineElement = commandLineElements[index];
            throw new CommandLineException(string.Format(
                "Command-line option \"{0}\" not recognised",
                commandLineElement));
        }

        private void MatchOption(string optionText, string argumentValue, string commandLineElement)
        {
            foreach (IOption option in this.options)
            {
                // Only the option's text is matched, and the inline value is stored as a string
                // whatever kind of option it is; reading a switch set this way through ValueOf
                // throws, since its value is not a bool.
                if (option.IsMatch(optionText))
                {
                    this.SetOption(option, argumentValue);
                    return;
                }
            }

            throw new CommandLineException(string.Format(
                "Command-line option \"{0}\" not recognised",
                commandLineElement));
        }

        private void SetOption(IOption option, object value)
        {
            // A repeated option replaces its earlier value, so the last occurrence wins.
            if (this.optionValues.ContainsKey(option))
            {
                this.optionValues.Remove(option);
            }

            this.optionValues.Add(option, value);
        }

        /// <summary>
        /// Both readers check for null first and then for the expected type, so a missing or
        /// wrongly typed stored value surfaces as a CommandLineException naming the option.
        /// </summary>
        private bool GetValueOfKnownPresent(Switch option)
        {
            if (this.optionValues[option] == null)
            {
                throw new CommandLineException(
                    "A command-line switch has a value of \"null\"",
                    option);
            }

            bool? optionValue = this.optionValues[option] as bool?;
            if (!optionValue.HasValue)
            {
                throw new CommandLineException(
                    "A command-line switch has a non-boolean value",
                    option);
            }

            return optionValue.Value;
        }

        private string GetValueOfKnownPresent(Flag option)
        {
            if (this.optionValues[option] == null)
            {
                throw new CommandLineException(
                    "A command-line flag has a value of \"null\"",
                    option);
            }

            string optionValue = this.optionValues[option] as string;
            if (optionValue == null)
            {
                throw new CommandLineException(
                    "A command-line flag has a non-string value",
                    option);
            }

            return optionValue;
        }
    }
}
