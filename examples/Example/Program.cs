/*
 * Parses the process arguments against one switch and two flags, then prints each resolved value
 * and the leftover arguments; a CommandLineException is written to standard error as its message
 * and gives exit code 1, and a successful run returns 0.
 */
using System;

namespace RaldeVia.Example
{
    internal class ExampleCommandLine : CommandLine
    {
        private static readonly Switch Verbose = new Switch("-v", "--[no-]verbose", "/[-]verbose");
        private static readonly Flag Output = new Flag(null, "-o", "--output", "/output");
        /// <summary>
        /// Level's "1" is the value used when -l has no argument after it, while Output's null
        /// leaves -o needing one.
        /// </summary>
        private static readonly Flag Level = new Flag("1", "-l", "--level", "/level");

        public ExampleCommandLine(string[] args) :
            base(args, Verbose, Output, Level)
        {
        }

        public void Print()
        {
            Console.WriteLine("verbose: {0}", this.ValueOf(Verbose));
            Console.WriteLine("output: {0}", this.ValueOf(Output, "(none)"));
            Console.WriteLine("level: {0}", this.ValueOf(Level, "(none)"));
            Console.WriteLine("arguments: {0}", string.Join(" ", this.Arguments));
        }
    }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            try
            {
                new ExampleCommandLine(args).Print();
                return 0;
            }
            catch (CommandLineException exception)
            {
                Console.Error.WriteLine(exception.Message);
                return 1;
            }
        }
    }
}
