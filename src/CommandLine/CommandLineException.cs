/*
 * Exception for errors in option definitions and parsing that can carry an extra line naming the
 * option involved; that text is appended to Message and kept through serialization.
 */
using System;
using System.Runtime.Serialization;

namespace RaldeVia
{
    [Serializable]
    public class CommandLineException : Exception, ISerializable
    {
        private string messageExtension;

        public CommandLineException(string message) : base(message)
        {
            this.messageExtension = null;
        }

        /// <summary>
        /// The option is formatted through its ToString, which for Flag and Switch is the first
        /// format string given.
        /// </summary>
        public CommandLineException(string message, IOption option) :
            base(message)
        {
            this.messageExtension = string.Format(
                "Option: \"{0}\"",
                option);
        }

        public CommandLineException(string message, Exception innerException) :
            base(message, innerException)
        {
            this.messageExtension = null;
        }

        public override string Message
        {
            get
            {
                // Gives the message, a blank line, then the extension; with no extension the
                // message still ends with two line breaks.
                return string.Format(
                    "{1}{0}{0}{2}",
                    Environment.NewLine,
                    base.Message,
                    this.messageExtension);
            }
        }

        protected CommandLineException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
            this.messageExtension =
                info.GetString("messageExtension");
        }

        /// <summary>
        /// Stores the extension under the same key the serialization constructor reads, then adds
        /// the base exception data.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(
                "messageExtension",
                messageExtension);
            base.GetObjectData(info, context);
        }
    }
}
