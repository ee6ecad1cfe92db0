/*
 * Holds the native handle of a security access module on a reader. Framework.GetSAMCard creates it
 * and runs native initialization, and Passport.Authenticate with EIDSAM passes it to the native
 * layer. Release frees the native handle. It uses the same pattern as Passport: it locks, frees
 * only a non-zero handle, resets the handle to zero and swallows exceptions. The finalizer calls
 * Release for cards that were never released.
 */
using System;

namespace Calrefen.EPass
{
    public class SamCard
    {

        private nint handle;
        private String readerName;
        private object lockRelease = new object();

        internal SamCard(String ReaderName)
        {
            // The handle starts at zero, which Release treats as nothing to free.
            handle = new nint();
            readerName = ReaderName;
        }
        ~SamCard()
        {
            try
            {
                this.Release();
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Ein Interner Handle auf den COM-Port. Muss für ePassApi-Funktionsaufrufe gesetzt werden.
        /// </summary>
        internal nint Handle
        {
            get
            {
                return handle;
            }
            set
            {
                handle = value;
            }
        }


        /// <summary>
        /// Der Name des Readers, an dem der SAM angeschlossen ist.
        /// </summary>
        internal string ReaderName
        {
            get { return readerName; }
            set { readerName = value; }
        }

        /// <summary>
        /// Initialisieren der SAM-Karte
        /// </summary>
        public void Initialize()
        {
            // Calling this after Framework.GetSAMCard, which already initializes the card, runs
            // native initialization a second time on the same object.
            EPassFunctions.Instance.InitializeSAMCard(this);
        }


        /// <summary>
        /// Freigabe des 'this.Handle', der das ePassApi-Objekt referenziert.
        /// Rücksetzung des Referenzhandles.
        /// </summary>
        public void Release()
        {
            try
            {
                lock (lockRelease)
                {
                    // If FreeSAMCard throws, the reset below is skipped and the exception is
                    // swallowed, so a later Release or the finalizer tries again.
                    if (this.Handle != IntPtr.Zero)
                        EPassFunctions.Instance.FreeSAMCard(this.Handle);

                    this.Handle = IntPtr.Zero;
                }
            }
            catch (Exception)
            {

            }
        }


        public override string ToString()
        {
            // Returns the reader name, which is null if the constructor received null.
            return this.readerName;
        }
    }
}
