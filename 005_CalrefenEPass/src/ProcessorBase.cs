using System;
using Calrefen.ePassInternal;

namespace Calrefen.ePass
{
    /// <summary>
    /// The engine under <see cref="Processor"/>: a native session with the documents of a reader
    /// ("Any" for the first one that holds a document). Its results are read as a property map.
    /// </summary>
    public class ProcessorBase : MapObject
    {
        internal ProcessorBase(String identifier, ProcessorOptionType options) : base(GetHandle(identifier, options)) { }

        private static IntPtr GetHandle(String identifier, ProcessorOptionType options)
        {
            IntPtr handle = IntPtr.Zero;
            ePassNative.AssertApi3(ePassNative.ePassGetHandle(identifier, (UInt64)options, ref handle));
            return handle;
        }

        /// <summary>
        /// Connects, authenticates and reads the document as the scenario says.
        /// </summary>
        public void Perform(PerformScenario scenario = PerformScenario.Default, PerformOptionType options = PerformOptionType.None)
        {
            ePassNative.AssertApi3(ePassNative.ePassPerform(Handle, scenario, options));
        }

        /// <summary>
        /// Like <see cref="Perform(PerformScenario, PerformOptionType)"/>, with the secret (MRZ or CAN) for the access control.
        /// </summary>
        public void Perform(PerformScenario scenario, PerformOptionType options, string key, KeyType keytype)
        {
            ePassNative.AssertApi3(ePassNative.ePassPerformEx(Handle, scenario, options, key, keytype));
        }

        /// <summary>
        /// Connects to or disconnects from the document.
        /// </summary>
        public void Connection(ConnectionType type)
        {
            ePassNative.AssertApi3(ePassNative.ePassConnection(Handle, type));
        }

        /// <summary>
        /// Selects the applications of the document.
        /// </summary>
        public void SelectApplication(ApplicationType apps)
        {
            ePassNative.AssertApi3(ePassNative.ePassSelectApp(Handle, apps));
        }

        /// <summary>
        /// Runs the given authentications.
        /// </summary>
        public void Authenticate(AuthenticationType types)
        {
            ePassNative.AssertApi3(ePassNative.ePassAuthenticate(Handle, types));
        }

        /// <summary>
        /// Runs the given authentications with a secret (MRZ or CAN) for the access control.
        /// </summary>
        public void Authenticate(AuthenticationType types, string key, KeyType keytype)
        {
            ePassNative.AssertApi3(ePassNative.ePassAuthenticateEx(Handle, types, key, keytype));
        }

        /// <summary>
        /// Reads the given files of the selected application.
        /// </summary>
        public void ReadFiles(ReadType files)
        {
            ePassNative.AssertApi3(ePassNative.ePassReadFiles(Handle, files));
        }

        /// <summary>
        /// Sends an APDU to the connected document.
        /// </summary>
        public void SendAPDU(byte[] apdu)
        {
            ePassNative.AssertApi3(ePassNative.ePassSendAPDU(Handle, apdu, apdu.Length));
        }
    }
}
