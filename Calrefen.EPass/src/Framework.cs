/*
 * Provides the entry point to the API as one lazily created instance that passes almost every call
 * on to EPassFunctions.Instance. The instance keeps two settings of its own: the passive and the
 * terminal authentication mode. One of the InitializeFramework overloads must run first. It
 * registers OnLogging as the log sink and then replays both stored modes to the native layer. From
 * then on, native log messages reach logEvent subscribers through OnLogging. Readers are listed
 * with GetPassportReaderList, and documents and SAM cards are opened with GetPassport(s) and
 * GetSAMCard. FinalizeFramework ends use of the API.
 */
using System;
using Calrefen.EPass.Types;
using Calrefen.EPass.Utils;
using Calrefen.EPass.Certificates;

namespace Calrefen.EPass
{
    public class Framework
    {
        /// <summary>
        /// This is the same string as Device.SmartCardReader.
        /// </summary>
        public const string CalrefenSmartCardReader = "CALREFEN GmbH SmartCard Reader 0";
        /// <summary>
        /// Diese Klasse ist Singleton. Der einzige Wert ist hier der überschreibbare Wert der Terminalauthentization. (siehe InitializeFramework)
        /// </summary>
        static Framework instance;

        /// <summary>
        /// Diese Klasse ist Singleton. Der einzige Wert ist hier der überschreibbare Wert der Terminalauthentization. (siehe InitializeFramework)
        /// </summary>
        public static Framework Instance
        {
            get
            {
                // The instance is created on the first access, and every later access returns that
                // same object. All callers therefore share the two mode settings stored here.
                if (instance == null)
                {
                    instance = new Framework();
                }
                return instance;
            }
        }

        /// <summary>
        /// OnLogging raises this event with this instance as the sender. Nothing is raised until an
        /// InitializeFramework overload has registered OnLogging with the native layer.
        /// </summary>
        public event LoggingHandler logEvent;

        /// <summary>
        /// Setzt, holt den Passiven PassportAuthenticationMode.
        /// Beim Setzen werden alle vorher gesetzten Einstellungen durch die neuen Standading Einstellungen 
        /// für den PassiveAuthenticationMode überschrieben.
        /// </summary>
        public PassiveAuthenticationMode PassiveAuthenticationMode
        {
            get
            {
                return passiveAuthenticationMode;
            }
            set 
            {
                // The native setter runs only when the value changes, so assigning the current
                // mode again does not reset its settings to the defaults. The field is updated
                // after the native call, so if that call throws, the old mode stays stored.
                if (passiveAuthenticationMode != value)
                {
                    EPassFunctions.Instance.SetPassiveAuthenticationMode(value);
                    passiveAuthenticationMode = value;
                }
            }
        }
        /// <summary>
        /// Setzt, holt den TerminalAuthenticationMode.
        /// Beim Setzen werden alle vorher gesetzten Einstellungen durch die neuen Standading Einstellungen 
        /// für den TerminalAuthenticationMode überschrieben.
        /// </summary>
        public TerminalAuthenticationMode TerminalAuthenticationMode
        {
            get
            {
                return terminalAuthenticationMode;
            }
            set 
            {
                // Uses the same rule as the passive mode: the native call runs only on a change,
                // and the new value is stored only after that call returns.
                if (terminalAuthenticationMode != value)
                {
                    EPassFunctions.Instance.SetTerminalAuthenticationMode(value);
                    terminalAuthenticationMode = value;
                }
            }
        }
        /// <summary>
        /// Zugriff auf den Zertifikatsspeicher. Dieser wird in InitializeFramework initialisiert.
        /// </summary>
        public CertificateStore CertStore
        {
            // Returns the CertificateStore singleton directly; this class keeps no store state of
            // its own.
            get {
                return CertificateStore.Instance;
            }
        }
        /// <summary>
        /// Both modes start as Disabled. Every InitializeFramework overload replays the current
        /// values of these fields into the native layer.
        /// </summary>
        private PassiveAuthenticationMode passiveAuthenticationMode = PassiveAuthenticationMode.Disabled;
        private TerminalAuthenticationMode terminalAuthenticationMode = TerminalAuthenticationMode.Disabled;

        /// <summary>
        /// Das logging der ePass API wir in diese Funktion umgeleitet.
        /// </summary>
        /// <param name="message">Die vom Framework geschriebene Logging-Nachricht.</param>
        private void OnLogging(string message)
        {
            // When no handler is subscribed, the message is simply dropped.
            if (this.logEvent != null)
                this.logEvent(this, new LoggingEventArgs(message));
        }

        /// <summary>
        /// Carries one log message to logEvent handlers. Its constructor is internal, so only the
        /// framework creates these.
        /// </summary>
        public class LoggingEventArgs : EventArgs
        {
            public readonly string LogMessage;
            internal LoggingEventArgs(string LogMessage)
            {
                this.LogMessage = LogMessage;
            }
        }


        public delegate void LoggingHandler(object sender, LoggingEventArgs e);

        /// <summary>
        /// Initialisiert die ePass API.
        /// </summary>
        /// <param name="loggingOptions">Loggingfunktioen</param>
        public void InitializeFramework(LoggingOptions loggingOptions)
        {
            // loggingOptions is passed on unchanged, including null. This differs from the
            // two-argument overload, which replaces null with an empty LoggingOptions.
            EPassFunctions.Instance.InitializeFramework(OnLogging, loggingOptions, null);
            // The stored modes are pushed after initialization, so values assigned before
            // InitializeFramework take effect. If the terminal mode call throws, the passive mode is
            // not pushed and the exception reaches the caller.
            EPassFunctions.Instance.SetTerminalAuthenticationMode(terminalAuthenticationMode);
            EPassFunctions.Instance.SetPassiveAuthenticationMode(passiveAuthenticationMode);
        }
        /// <summary>
        /// Initialisiert die ePass API.
        /// </summary>
        /// <param name="loggingOptions">loggingOptions Loggingfunktionen</param>
        /// <param name="settings">settings Netzwerkeinstellungen</param>
        public void InitializeFramework(LoggingOptions loggingOptions, ApiSettings settings)
        {
            // A null loggingOptions becomes an empty one with value 0. settings may be null, as in
            // the overloads without settings.
            EPassFunctions.Instance.InitializeFramework(OnLogging, loggingOptions ?? new LoggingOptions(), settings);
            EPassFunctions.Instance.SetTerminalAuthenticationMode(terminalAuthenticationMode);
            EPassFunctions.Instance.SetPassiveAuthenticationMode(passiveAuthenticationMode);
        }
        /// <summary>
        /// Initialisiert die ePass API.
        /// </summary>
        public void InitializeFramework()
        {
            // This uses default logging options with value 0 and no network settings, then replays
            // the stored modes as the other overloads do.
            EPassFunctions.Instance.InitializeFramework(OnLogging, new LoggingOptions(), null);
            EPassFunctions.Instance.SetTerminalAuthenticationMode(terminalAuthenticationMode);
            EPassFunctions.Instance.SetPassiveAuthenticationMode(passiveAuthenticationMode);
        }
        /// <summary>
        /// Initialisiert die ePass API.
        /// </summary>
        /// <param name="settings">Netzwerkeinstellungen</param>
        public void InitializeFramework(ApiSettings settings)
        {
            // This uses default logging options with value 0, then replays the stored modes.
            EPassFunctions.Instance.InitializeFramework(OnLogging, new LoggingOptions(), settings);
            EPassFunctions.Instance.SetTerminalAuthenticationMode(terminalAuthenticationMode);
            EPassFunctions.Instance.SetPassiveAuthenticationMode(passiveAuthenticationMode);
        }
        /// <summary>
        /// Beendet die ePass API Nutzung, es darf anschließend keine ePass Funktion mehr aufgerufen werden.
        /// </summary>
        public void FinalizeFramework()
        {
            // Instance is not cleared here, so the same object and its stored modes remain
            // reachable afterwards.
            EPassFunctions.Instance.FinalizeFramework();
        }
        /// <summary>
        /// Antenne eines angeschlossenen Reader aktivieren
        /// </summary>
        /// <param name="Reader"></param>
        public void ActivateAntenna(String Reader)
        {
            EPassFunctions.Instance.ActivateAntenna(Reader);
        }
        /// <summary>
        /// Antenne eines angeschlossenen Reader deaktivieren
        /// </summary>
        /// <param name="Reader"></param>
        public void DeactivateAntenna(String Reader)
        {
            EPassFunctions.Instance.DeactivateAntenna(Reader);
        }
        /// <summary>
        /// APDU aufbauen und an Reader senden.
        /// </summary>
        /// <param name="apdu">Das APDU.</param>
        /// <returns>Die Antwort auf das APDU-Kommando im Hex-Format.</returns>
        public String SendAPDU(String Reader, Byte[] apdu)
        {
            // The reader name and the APDU bytes are passed on as given; the response comes back
            // as the hex string produced by the native layer.
            return EPassFunctions.Instance.SendAPDU(Reader, apdu);
        }
        /// <summary>
        /// Sendet ein einzelnes Kommando-Byte an den Reader.
        /// </summary>
        public String SendAPDU(String Reader, Byte cmd)
        {
            // The single byte is wrapped in a one-element array and sent through the same native
            // call as the array overload.
            return EPassFunctions.Instance.SendAPDU(Reader, new Byte[] { cmd });
        }

        /// <summary>
        /// Retourniert die Liste der Reader, an denen ein Dokument (z.B. ePass) erkannt wird.
        /// </summary>
        /// <returns>Die Liste der Reader. Kann NULL oder Empty sein.</returns>
        public string[] GetPassportReaderList()
        {
            return EPassFunctions.Instance.GetPassportReaders();
        }
        /// <summary>
        /// Erstellung und Zugriff auf ein Passport-Objekt.
        /// </summary>
        /// <param name="Reader">Der Name des Readers, an dem das Passport-Objekt angefordert wird.</param>
        /// <returns>Das Passport-Objekt.</returns>
        public Passport[] GetPassports(string Reader,ShareMode ShareMode)
		{
            // ShareMode is passed through unchanged, and the third argument is always true for
            // this public entry point.
            return EPassFunctions.Instance.GetPassports(Reader, ShareMode,true);
		}
        /// <summary>
        /// Erstellung und Zugriff auf ein Passport-Objekt.
        /// </summary>
        /// <param name="Reader">Der Name des Readers, an dem das Passport-Objekt angefordert wird.</param>
        /// <returns>Das Passport-Objekt.</returns>
        public Passport GetPassport(string Reader, ShareMode ShareMode)
        {
            // Only the first passport found is returned. A null or empty list gives null instead
            // of an exception.
            Passport[] plist = GetPassports(Reader,ShareMode);
            if (plist == null || plist.Length == 0)
                return null;
            return plist[0];
        }
        /// <summary>
        /// Erstellung und Zugriff auf ein SamCard-Objekt.
        /// </summary>
        /// <param name="Reader">Der Name des Readers, an dem der SAM im angeschlossen ist.</param>
        /// <returns>Das SamCard-Objekt.</returns>
        public SamCard GetSAMCard(string Reader)
        {
            // The SamCard is created before native initialization. If InitializeSAMCard throws,
            // the object is never returned, and its finalizer calls Release, which frees only a
            // handle that was set.
            SamCard samCard = new SamCard(Reader);
            EPassFunctions.Instance.InitializeSAMCard(samCard);
            return samCard;
        }

        /// <summary>
        /// sourceImage must not be null, because its Format is read before anything else. When the
        /// formats already match, the same object is returned without a native call, so the caller
        /// does not get a copy.
        /// </summary>
        public BiometricImage ConvertImage(BiometricImage sourceImage, ImageFormat targetFormat)
        {
            //Wenn das Format bereits stimmt, brauchen wir nichts mehr konvertieren
            if (targetFormat == sourceImage.Format)
                return sourceImage;

            return EPassFunctions.Instance.ConvertImage(sourceImage, targetFormat);
        }
    }
}
