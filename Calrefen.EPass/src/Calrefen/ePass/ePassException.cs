using System;
using Calrefen.ePassInternal;

namespace Calrefen.ePass
{
    /// <summary>
    /// Represents errors that occurs in ePass3000 DotNET framework
    /// </summary>
    public class ePassException : Exception
    {
        private Result _code;



        /// <summary>
        /// Internal constructor, can only be called from within the library
        /// </summary>
        internal ePassException(Result code)
        {
            _code = code;
        }

        /// <summary>
        /// Gets the result code that indicates the situation that causing exception
        /// </summary>
        public Result Code { get { return _code; } }

        /// <summary>
        /// Gets error message of the (last) error, caused by an ePass API function call. 
        /// </summary>
        public string GetMessage()
        {
            int msgLength = 256;
            var szErrorMessage = new System.Text.StringBuilder(msgLength);

            ePassNative.ePassGetLastErrorMessage(szErrorMessage, ref msgLength);

            if (msgLength > szErrorMessage.Capacity)
            {
                szErrorMessage = new System.Text.StringBuilder(msgLength);
                ePassNative.ePassGetLastErrorMessage(szErrorMessage, ref msgLength);
                
            }

            return szErrorMessage.ToString();
        }
    }
}
