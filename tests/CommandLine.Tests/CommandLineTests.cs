/*
 * Wraps the base reading methods in public members of a test command line with two switches and
 * two flags, then uses xUnit to check how each option form parses, how defaults and repeats
 * resolve, how loose arguments are kept, and which mistakes raise CommandLineException.
 */
using Xunit;

namespace RaldeVia.Tests
{
    internal class TestCommandLine : CommandLine
    {
        /// <summary>
        /// The test data below shows the bracketed spellings accepting --verb, --verbose,
        /// --no-verbose, /verbose and /-verbose, with the no- and - forms giving false.
        /// </summary>
        public static readonly Switch Verbose = new Switch("-v", "--[no-]verb[ose]", "/[-]verbose", "/v");
        public static readonly Switch All = new Switch("-a", "--all");
        public static readonly Flag Output = new Flag(null, "-o", "--output", "/output");
        /// <summary>
        /// Level's "1" is used when -l is followed by nothing or by another option, while Output's
        /// null default makes its argument required.
        /// </summary>
        public static readonly Flag Level = new Flag("1", "-l", "--level");

        public TestCommandLine(params string[] args) :
            base(args, Verbose, All, Output, Level)
        {
        }

        public bool Value(Switch theSwitch, bool? defaultValue = null)
        {
            return defaultValue.HasValue
                ? this.ValueOf(theSwitch, defaultValue.Value)
                : this.ValueOf(theSwitch);
        }

        public string Value(Flag flag)
        {
            return this.ValueOf(flag);
        }

        public string Value(Flag flag, string defaultValue)
        {
            return this.ValueOf(flag, defaultValue);
        }

        public bool Has(IOption option)
        {
            return this.HasValueFor(option);
        }
    }

    public class CommandLineTests
    {
        [Theory]
        [InlineData("-v", true)]
        [InlineData("--verbose", true)]
        [InlineData("--verb", true)]
        [InlineData("/verbose", true)]
        [InlineData("/v", true)]
        [InlineData("--no-verbose", false)]
        [InlineData("/-verbose", false)]
        public void SwitchFormsSetTheirValue(string element, bool expected)
        {
            TestCommandLine line = new TestCommandLine(element);

            Assert.True(line.Has(TestCommandLine.Verbose));
            // Passing the opposite of expected as the default makes the check fail if the default
            // came back in place of the parsed value.
            Assert.Equal(expected, line.Value(TestCommandLine.Verbose, !expected));
        }

        [Fact]
        public void AbsentSwitchGivesDefaultAndLastSwitchWins()
        {
            TestCommandLine absent = new TestCommandLine();
            Assert.False(absent.Value(TestCommandLine.Verbose));
            Assert.True(absent.Value(TestCommandLine.Verbose, true));

            // When a switch is repeated the last form counts, so -v then --no-verbose reads false
            // despite the true default.
            TestCommandLine repeated = new TestCommandLine("-v", "--no-verbose");
            Assert.False(repeated.Value(TestCommandLine.Verbose, true));
        }

        /// <summary>
        /// -o takes its argument from the next element, while the = and : forms carry it in the
        /// same element; no form leaves a loose argument.
        /// </summary>
        [Theory]
        [InlineData("-o", "out.txt")]
        [InlineData("--output=out.txt")]
        [InlineData("/output:out.txt")]
        public void FlagTakesItsArgument(params string[] args)
        {
            TestCommandLine line = new TestCommandLine(args);

            Assert.Equal("out.txt", line.Value(TestCommandLine.Output));
            Assert.Empty(line.Arguments);
        }

        [Fact]
        public void FlagWithDefaultTakesDefaultOnlyWithoutArgument()
        {
            Assert.Equal("1", new TestCommandLine("-l").Value(TestCommandLine.Level));
            Assert.Equal("1", new TestCommandLine("-l", "-v").Value(TestCommandLine.Level));
            Assert.Equal("3", new TestCommandLine("-l", "3").Value(TestCommandLine.Level));

            TestCommandLine absent = new TestCommandLine();
            Assert.Null(absent.Value(TestCommandLine.Output));
            Assert.Equal("x", absent.Value(TestCommandLine.Output, "x"));
        }

        [Fact]
        public void CombinedShortOptionsSetEach()
        {
            // -ao sets both -a and -o, and -o then takes the next element f as its argument.
            TestCommandLine line = new TestCommandLine("-ao", "f");

            Assert.True(line.Value(TestCommandLine.All));
            Assert.Equal("f", line.Value(TestCommandLine.Output));
            Assert.Empty(line.Arguments);
        }

        [Fact]
        public void ArgumentsKeepOrderAndEverythingAfterDoubleDash()
        {
            // -5 stays an argument rather than an unknown option, and after -- every element, even
            // -v and /x, is kept in order as an argument, so Verbose stays unset.
            TestCommandLine line = new TestCommandLine("a", "-5", "-a", "b", "--", "-v", "/x");

            Assert.Equal(new[] { "a", "-5", "b", "-v", "/x" }, line.Arguments);
            Assert.False(line.Has(TestCommandLine.Verbose));
        }

        [Fact]
        public void ParseErrorsAreCommandLineExceptions()
        {
            CommandLineException unknown = Assert.Throws<CommandLineException>(
                () => new TestCommandLine("-x"));
            Assert.StartsWith("Command-line option \"-x\" not recognised", unknown.Message);

            CommandLineException missing = Assert.Throws<CommandLineException>(
                () => new TestCommandLine("-o", "-v"));
            Assert.StartsWith("Required argument missing for command-line flag \"-o\"", missing.Message);
        }

        [Fact]
        public void SwitchGivenAValueFailsWhenRead()
        {
            // The constructor accepts a value on a switch; the error only comes when the switch is
            // read, and it names the switch by its first form -v.
            TestCommandLine line = new TestCommandLine("--verbose=yes");

            CommandLineException error = Assert.Throws<CommandLineException>(
                () => line.Value(TestCommandLine.Verbose));
            Assert.Contains("non-boolean value", error.Message);
            Assert.Contains("Option: \"-v\"", error.Message);
        }

        [Fact]
        public void DefinitionErrorsAreCommandLineExceptions()
        {
            // Bare words such as verbose are refused as option forms when the switch or flag is
            // built.
            Assert.Throws<CommandLineException>(() => new Switch("verbose"));
            Assert.Throws<CommandLineException>(() => new Flag(null, "output"));

            // A default that looks like an option passes when the flag is built and is only
            // refused once a command line is created with it.
            Flag optionLike = new Flag("--x", "--file");
            CommandLineException error = Assert.Throws<CommandLineException>(
                () => new DefaultArgumentLine(optionLike));
            Assert.Contains("\"--x\" is not a valid default argument for flag --file", error.Message);
        }

        private class DefaultArgumentLine : CommandLine
        {
            public DefaultArgumentLine(Flag flag) : base(new string[0], flag)
            {
            }
        }
    }
}
