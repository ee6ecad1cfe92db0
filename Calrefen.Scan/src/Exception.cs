/*
 * Defines the exception type thrown for native library failures and the assertion helpers that
 * raise it. On failure, AssertNotZero and AssertTrue fetch the native last-result message and
 * value, then throw an Exception carrying them. Assert instead checks a Result it is given. Inside
 * this namespace the name Exception refers to this class, not System.Exception.
 */
namespace Calrefen.Scan
{
    using System;
    using System.Runtime.InteropServices;

    public class Exception : System.Exception
    {
#pragma warning disable 618

        /// <summary>
        /// Holds the native result code. The constructors without a result set it to Result.Fail.
        /// </summary>
        public Result Result;

        public Exception()
            : base()
        {
            this.Result = Result.Fail;
        }

        public Exception(Result result)
        {
            this.Result = result;
        }

        public Exception(string message)
            : base(message)
        {
            this.Result = Result.Fail;
        }

        public Exception(Result result, string message)
            : base(message)
        {
            this.Result = result;
        }

        internal static void Assert(Result result, string message)
        {
            // Any value other than Result.Success throws, with the message given by the caller.
            if (result != Result.Success)
            {
                Exception ex = new Exception(result, message);
                throw ex;
            }
        }

        internal static void AssertNotZero(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                string message = null;
                uint resultValue = 0;
                IntPtr utf8Msg = IntPtr.Zero;
                try
                {
                    utf8Msg = System.Runtime.InteropServices.Marshal.AllocHGlobal(512);
                    // The message is read from a 512-byte unmanaged buffer as ANSI text up to its
                    // first zero byte. The buffer is freed in finally even if the read fails.
                    CalrefenScanNative.GetLastResultMessage(utf8Msg, 512);
                    message = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(utf8Msg);
                    resultValue = CalrefenScanNative.GetLastResultValue();
                }
                catch (System.Exception cause)
                {
                    // If fetching the native error info itself fails, this throws with Result.Fail
                    // and the cause's text in the message.
                    throw new Exception("Fail." + cause.ToString());
                }
                finally
                {
                    if (utf8Msg != IntPtr.Zero) System.Runtime.InteropServices.Marshal.FreeHGlobal(utf8Msg);
                }

                // The raw native value is cast to Result without a range check.
                throw new Exception((Result)resultValue, message);
            }
        }

        internal static void AssertTrue(uint boolVal)
        {
            // Any nonzero value counts as success, so only 0 throws.
            AssertTrue(boolVal != 0);
        }

        internal static void AssertTrue(bool boolVal)
        {
            if (!boolVal)
            {
                string message = null;
                uint resultValue = 0;
                IntPtr utf8Msg = IntPtr.Zero;
                try
                {
                    utf8Msg = System.Runtime.InteropServices.Marshal.AllocHGlobal(512);
                    CalrefenScanNative.GetLastResultMessage(utf8Msg, 512);
                    message = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(utf8Msg);
                    resultValue = CalrefenScanNative.GetLastResultValue();
                }
                catch (System.Exception cause)
                {
                    throw new Exception("Fail." + cause.ToString());
                }
                finally
                {
                    if (utf8Msg != IntPtr.Zero) System.Runtime.InteropServices.Marshal.FreeHGlobal(utf8Msg);
                }
                throw new Exception((Result)resultValue, message);
            }
        }

#pragma warning restore 618
    }
}
