/*
 * Turns failures reported by the native scan API into exceptions that carry a Result code and a
 * message. Callers pass a result code to Assert, or the raw return of a native call to
 * AssertNotZero or AssertTrue. On failure, those two read the API's last error text and code
 * before throwing.
 */
using System;
using System.Runtime.InteropServices;

namespace Calrefen
{
    namespace Scan
    {
        /// <summary>
        /// Merges different api result values together with last error message to one exception.
        /// </summary>
        public class ApiException : System.Exception
        {
            /// <summary>
            /// Every constructor sets this; the constructors that take only a message fall back to
            /// Fail.
            /// </summary>
            public Result Result;
            private ApiException()
                : base()
            {
                this.Result = Calrefen.Scan.Result.Fail;
            }

            private ApiException(Result result)
            {
                this.Result = result;
            }

            private ApiException(String message)
                : base(message)
            {
                this.Result = Calrefen.Scan.Result.Fail;
            }

            private ApiException(Result result, String message)
                : base(message)
            {
                this.Result = result;
            }

            /// <summary>
            /// Only Success passes; every other code throws with the caller's message and that same
            /// code.
            /// </summary>
            internal static void Assert(Result result, String message)
            {
                if (result != Calrefen.Scan.Result.Success)
                {
                    throw new ApiException(result, message);
                }
            }

            /// <summary>
            /// A zero pointer means the native call that produced it failed; the message and code
            /// are then read from the API's last-result state.
            /// </summary>
            internal static void AssertNotZero(IntPtr ptr)
            {
                if (ptr == IntPtr.Zero)
                {
                    String message = null;
                    uint value = 0;
                    IntPtr buffer = IntPtr.Zero;
                    try { 
                        // The buffer is a fixed 512 bytes; the same size goes to the native call
                        // as its capacity, and the text is read back as a null-terminated ANSI
                        // string.
                        buffer = Marshal.AllocHGlobal(512);
                        ScanApiNative.GetLastResultMessage(buffer, 512);
                        message = Marshal.PtrToStringAnsi(buffer);
                        value = ScanApiNative.GetLastResultValue();
                    }
                    catch (Exception e)
                    {
                        // If reading the error details itself fails, the thrown exception carries
                        // Fail and the text of that failure instead of the API's message.
                        throw new ApiException("Fail." + e.ToString());
                    }
                    finally
                    {
                        // Runs on every path, including the throw in the catch block, so the
                        // buffer never outlives this call.
                        if (buffer != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(buffer);
                        }
                    }

                    // The raw unsigned code is cast to Result without a range check, so a value
                    // with no named member still arrives as its number.
                    throw new ApiException((Result)value, message);
                }
            }

            internal static void AssertTrue(Boolean boolVal)
            {
                if (!boolVal)
                {
                    String message = null;
                    uint value = 0;
                    IntPtr buffer = IntPtr.Zero;
                    try
                    {
                        buffer = Marshal.AllocHGlobal(512);
                        ScanApiNative.GetLastResultMessage(buffer, 512);
                        message = Marshal.PtrToStringAnsi(buffer);
                        value = ScanApiNative.GetLastResultValue();
                    }
                    catch (Exception e)
                    {
                        throw new ApiException("Fail." + e.ToString());
                    }
                    finally
                    {
                        if (buffer != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(buffer);
                        }
                    }

                    throw new ApiException((Result)value, message);
                }
            }

            /// <summary>
            /// Overload for native calls that return an integer flag: 0 takes the failure path,
            /// while any other value, for example 1 or 7, passes.
            /// </summary>
            internal static void AssertTrue(UInt32 boolVal)
            {
                AssertTrue(boolVal != 0);
            }
        }
    }
}
