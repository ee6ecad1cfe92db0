/*
 * Carries a Result code alongside the normal exception message, so callers can tell failures apart
 * by code instead of by text. Every constructor is internal, so only the kit creates these
 * exceptions. Each constructor stores the code after the base Exception has been set up with a
 * message, formatted text, an inner exception or serialized data.
 */
using System;
using Calrefen.EPass.Types;
using System.Runtime.Serialization;

namespace Calrefen.EPass
{
    public class EPassException : Exception
    {
        private Result resultCode;

        internal EPassException(Result resultCode)
        {
            this.resultCode = resultCode;
        }

        internal EPassException(Result resultCode, string message)
            : base(message)
        {
            this.resultCode = resultCode;
        }

        /// <summary>
        /// The message is built with string.Format before the base constructor runs. A format
        /// string whose placeholders exceed the number of args throws FormatException instead of
        /// creating this exception.
        /// </summary>
        internal EPassException(Result resultCode, string format, params object[] args)
            : base(string.Format(format, args))
        {
            this.resultCode = resultCode;
        }

        internal EPassException(Result resultCode, string message, Exception innerException)
            : base(message, innerException)
        {
            this.resultCode = resultCode;
        }

        internal EPassException(Result resultCode, string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException)
        {
            this.resultCode = resultCode;
        }

        /// <summary>
        /// The result code comes from the parameter, not from the serialized info.
        /// </summary>
        internal EPassException(Result resultCode, SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.resultCode = resultCode;
        }

        public Result ResultCode
        {
            get { return resultCode; }
        }
    }
}
