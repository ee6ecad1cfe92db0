using System;
using System.Collections.Generic;
using System.Text;
using Calrefen.ePassInternal;

namespace Calrefen.ePass
{   
    public sealed class Api : MapObject
    {
        #region Static constructor

        private static Api _Instance = null;
        private static readonly object padlock = new object();

        private Api() : base(IntPtr.Zero, true) {}

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the API. Should be called exactly once before interacting with the system.
        /// </summary>
        public static void Initialize()
        {
            ePassNative.Preload();
            ePassNative.AssertApi3(ePassNative.ePassInitialize());
        }

        /// <summary>
        /// Terminates the API. Should be called exactly once before the termination of the app.
        /// </summary>
        public static void Terminate()
        {
            foreach (KeyValuePair<CustomInterfaceType, ProxyItemBase> kvp in _proxyDelegates)
            {
                if (kvp.Value != null) kvp.Value.Dispose();
            }
            _proxyDelegates.Clear();
            ePassNative.AssertApi3(ePassNative.ePassTerminate());
        }

        /// <summary>
        /// Gets the current state of a reader specified by name.
        /// 
        /// Use the state changed event to block until the reader state changes, or the timeout expires.
        /// 
        /// Note that <see cref="Calrefen.ePass.ReaderStateInfo.IsCooked"/> is only available if ePassPrepInitialize has been called.
        /// </summary>
        /// <param name="readername">Theid of the reader or None</param>
        /// <param name="timeout">The timeout in milliseconds</param>
        public static ReaderState GetReaderState(string readername, int timeout)
        {
            return ePassNative.ePassGetReaderStateChanged(readername, timeout);
        }

        /// <summary>
        /// Constant that may be used to indicate all types of readers should be accounted for.
        /// </summary>
        public const string READER_ANY = "Any";

        /// <summary>
        /// Constant that may be used to indicate all RF-enabled reader types should be accounted for.
        /// </summary>
        public const string READER_RFID = "AnyCL";

        /// <summary>
        /// Constant that may be used to indicate all contact-enabled reader types should be accounted for.
        /// </summary>
        public const string READER_CONTACT = "AnyCT";

        /// <summary>
        /// Constant that may be used to describe no reader.
        /// </summary>
        public const string READER_NONE = "None";

        /// <summary>
        /// Will wait for a passport on the specified reader and timeout.
        /// </summary>
        /// <param name="readername">The id of the reader or "Any"</param>
        /// <param name="timeout">The timeout in milliseconds.</param>
        /// <returns>The readername of the reader which has a document attached or empty if the timeout is reached.</returns>
        public static String WaitForPassport(string readername, int timeout)
        {
            int length = 200;
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(length);
            
            ePassNative.AssertApi3(ePassNative.ePassWaitForPassport(readername, timeout, buffer, ref length));

            return buffer.ToString();
        }

        /// <summary>
        /// Yields the names of all readers which apply to filter.
        /// </summary>
        /// <param name="filter">One of <see cref="Calrefen.ePass.Api.READER_ANY"/>, <see cref="Calrefen.ePass.Api.READER_CONTACT"/>, <see cref="Calrefen.ePass.Api.READER_RFID"/>.</param>
        public static IEnumerable<string> Readers(string filter = Api.READER_ANY)
        {
            int readerCount = 0;
            ePassNative.AssertApi3(ePassNative.ePassGetReaderCount(filter, ref readerCount));
            for (int i=0; i < readerCount; i++)
            {
                int length = 0;
                if (ePassNative.ePassGetReader(filter, i, null, ref length) == Result.InsufficientBuffer)
                {
                    StringBuilder reader = new StringBuilder(length);
                    ePassNative.AssertApi3(ePassNative.ePassGetReader(filter, i, reader, ref length));
                    yield return reader.ToString();
                }
            }          
        }

        private static int staticGetInt(string key)
        {
            int value = 0;
            ePassNative.AssertApi3(ePassNative.ePassMapGetPropertyInt(IntPtr.Zero, key, ref value));
            return value;
        }

        private static void staticSet(string key, int value)
        {
            ePassNative.AssertApi3(ePassNative.ePassMapSetPropertyInt(IntPtr.Zero, key, value));
        }

        /// <summary>
        /// Maximum APDU size which is used for the exchange with a smartcard. Does only affect contact cards.
        /// Note that this is not the maximum APDU size that can be used for the exchange with a complete document (like ePassport).
        /// This is handled internally the handler.
        /// 
        /// The maximum sizes are currently (<= SDK Release 3.0.0) the following values:
        /// 
        /// CONTACT chip (SELECT, READ, ...) --> max. 256 bytes
        /// RF (at 106kb/s) --> max. 64 bytes
        /// </summary>
        public static int MaxAPDUSize
        {
            get { return staticGetInt("MaxAPDUSize"); }
            set { staticSet("MaxAPDUSize", value); }
        }

        /// <summary>
        /// The default format of an image returned by the document or reader.
        /// This only has an effect if ePassPrepInitialize is called.
        /// </summary>
        public static ImgFormat TargetImageFormat
        {
            get { return (ImgFormat)staticGetInt("TargetImageFormat"); }
            set { staticSet("TargetImageFormat", (int)value); }
        }

        /// <summary>
        /// The loglevel for all subsequent operations. Should be set prior to initialization.
        /// </summary>
        public static LogLevel LogLevel
        {
            get { return (LogLevel)staticGetInt("LogLevel"); }
            set { staticSet("LogLevel", (int)value); }
        }

        /// <summary>
        /// Sets a custom function for a specified interface type. This should be done before interception
        /// is necessary. Setting the function to null will remove the function accordingly. Setting
        /// the function to the same type will remove the first and add the new function.
        /// </summary>
        /// <param name="type">The interface type to change.</param>
        /// <param name="function">The new function.</param>
        public static void SetCustomFunction(CustomInterfaceType type, CustomFunction function)
        {
            if (_proxyDelegates.ContainsKey(type)) _proxyDelegates[type].Dispose();

            if (function == null)
            {
                if (_proxyDelegates.ContainsKey(type)) _proxyDelegates.Remove(type);
            }
            else
            {
                _proxyDelegates[type] = new ProxyItem(type, function);
            }
        }

        /// <summary>
        /// Sets a custom logging function which may be used to output log lines.
        /// Setting the function to null will remove the function accordingly.
        /// Setting the function to the same type will remove the first and add the new function.
        /// </summary>
        /// <param name="function">The new logging function.</param>
        public static void SetCustomLoggingFunction(CustomLoggingFunction function)
        {
            if (_proxyDelegates.ContainsKey(CustomInterfaceType.Logging)) _proxyDelegates[CustomInterfaceType.Logging].Dispose();

            if (function == null)
            {
                if (_proxyDelegates.ContainsKey(CustomInterfaceType.Logging)) _proxyDelegates.Remove(CustomInterfaceType.Logging);
            }
            else
            {
                _proxyDelegates[CustomInterfaceType.Logging] = new LoggingProxyItem(function);
            }
        }

        /// <summary>
        /// Yields true if the specified custom handler type has a custom function set.
        /// </summary>
        /// <param name="type">The type to check.</param>
        public static Boolean HasCustomFunction(CustomInterfaceType type)
        {
            return _proxyDelegates.ContainsKey(type);
        }

        /// <summary>
        /// Activates the antenna of the reader. This may be necessary before and AA operation
        /// if the reader automatically deactivates it for some reason.
        /// </summary>
        /// <param name="reader">The name of the reader.</param>
        /// <returns></returns>
        public static Boolean ActivateAntenna(string reader)
        {
            int result = ePassNative.EPassActivateAntenna(reader);
            return (result == 0);
        }

        /// <summary>
        /// Deactivates the antenna of the reader. This should allow the document to power
        /// down and reboot. Only use as last resort, if system runs into faults.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static Boolean DeactivateAntenna(string reader)
        {
            int result = ePassNative.EPassDeactivateAntenna(reader);
            return (result == 0);
        }

        /// <summary>
        /// Sends an APDU to a specific reader and returns the hex-encoded result.
        /// </summary>
        /// <param name="reader">The id of the reader to operate on.</param>
        /// <param name="apdu">The APDU to send.</param>
        /// <returns></returns>
        public static string SendAPDU(string reader, byte[] apdu)
        {
            IntPtr result;
            result = new IntPtr(0);
            int r = ePassNative.EPassSendAPDU(reader, apdu, apdu.Length, out result);

            string strResult = null;
            if (r == 0) strResult = (result != IntPtr.Zero) ? System.Runtime.InteropServices.Marshal.PtrToStringAnsi(result) : "";
            r = ePassNative.EPassFree(result);

            return strResult;
        }

        #endregion

        #region Internal Proxy Functions

        static private Dictionary<CustomInterfaceType, ProxyItemBase> _proxyDelegates = new Dictionary<CustomInterfaceType, ProxyItemBase>();
        
        /// <summary>
        /// Baseclass for Proxy items.
        /// </summary>
        internal class ProxyItemBase : IDisposable
        {
            protected ProxyItemBase(CustomInterfaceType type)
            {
                Type = type;
            }

            public CustomInterfaceType Type { get; private set; }

            public void Dispose()
            {
                // reset the function back to 0
                IntPtr xctx = new IntPtr(0);
                ePassNative.AssertApi3(ePassNative.ePassSetCustomInterface(Type, null, xctx));
            }
        }

        /// <summary>
        /// Helper object and proxy function to translate native callback into beautiful C# callbacks.
        /// </summary>
        internal class ProxyItem : ProxyItemBase
        {
            /// <summary>
            /// Reference which is passed to native API.
            /// </summary>
            private ePassNative.ePassCustomFunction _proxyDel;

            /// <summary>
            /// The function which is called.
            /// </summary>
            public CustomFunction Func { get; private set; }

            public ProxyItem(CustomInterfaceType type, CustomFunction func) : base(type)
            {
                Func = func;

                // create empty
                IntPtr xctx = new IntPtr(0);
                _proxyDel = new ePassNative.ePassCustomFunction(_proxy);
                ePassNative.AssertApi3(ePassNative.ePassSetCustomInterface(Type, _proxyDel, xctx));
            }

            /// <summary>
            /// This is the actual function which gets called as the native callback. It transforms the
            /// arguments and calls the C# delegate.
            /// </summary>
            /// <param name="xctx">Not Used</param>
            /// <param name="handle">The first property map command.</param>
            /// <returns>Returns Result.Succeeded if the handle is 0 or the return value of the callback.</returns>
            public Result _proxy(IntPtr xctx, IntPtr handle)
            {
                // return nothing, need to report data back.
                if (handle == IntPtr.Zero) return Result.Succeeded;

                // call CB, mapping to C# objects
                return Func != null ? Func(Type, new MapObject(handle, true)) : Result.Succeeded;
            }
        }

        internal class LoggingProxyItem : ProxyItemBase
        {
            /// <summary>
            /// Reference which is passed to native API.
            /// </summary>
            private ePassNative.ePassCustomFunction _proxyDel;

            /// <summary>
            /// The function which is called.
            /// </summary>
            public CustomLoggingFunction Func { get; private set; }

            public LoggingProxyItem(CustomLoggingFunction func) : base(CustomInterfaceType.Logging)
            {
                Func = func;

                // create empty
                IntPtr xctx = new IntPtr(0);
                _proxyDel = new ePassNative.ePassCustomFunction(_proxy);
                ePassNative.AssertApi3(ePassNative.ePassSetCustomInterface(Type, _proxyDel, xctx));
            }

            /// <summary>
            /// This is the actual function which gets called as the native callback. It transforms the
            /// arguments and calls the C# delegate.
            /// </summary>
            /// <param name="xctx">Not Used</param>
            /// <param name="handle">The first property map command.</param>
            /// <returns>Returns Result.Succeeded if the handle is 0 or the return value of the callback.</returns>
            public Result _proxy(IntPtr xctx, IntPtr handle)
            {
                // return nothing, need to report data back.
                if (handle == IntPtr.Zero) return Result.Succeeded;

                // call CB, mapping to C# objects
                return Func != null ? Func(new LoggingInfo(handle)) : Result.Succeeded;
            }
        }

        #endregion
    };
};
