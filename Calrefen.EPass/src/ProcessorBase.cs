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
        /// Connects, authenticates and reads the document as the scenario says, with the secret (MRZ or CAN) for the access control.
        /// </summary>
        public void Perform(PerformScenario scenario, PerformOptionType options, string key, KeyType keytype)
        {
            ePassNative.AssertApi3(ePassNative.ePassPerformEx(Handle, scenario, options, key, keytype));
        }
    }
}
