/*
 * Round-trips a CommandLineException through DataContractSerializer in memory and checks that the
 * copy's message keeps both its text and the option it names.
 */
using System.IO;
using System.Runtime.Serialization;
using Xunit;

namespace RaldeVia.Tests
{
    public class CommandLineExceptionTests
    {
        [Fact]
        public void SerializationKeepsMessageAndOption()
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(CommandLineException));
            MemoryStream stream = new MemoryStream();

            serializer.WriteObject(stream, new CommandLineException("lost", TestCommandLine.Output));
            // Writing leaves the stream at its end, so it must be rewound before reading.
            stream.Position = 0;
            CommandLineException copy = (CommandLineException)serializer.ReadObject(stream);

            Assert.Contains("lost", copy.Message);
            Assert.Contains("Option: \"-o\"", copy.Message);
        }
    }
}
