/*
 * Represents one document on a reader; every read and check goes through this object. Each public
 * call hands this instance to EPassFunctions.Instance, which can use its Handle, Identifier and
 * ShareMode. Results are kept in per-object dictionaries keyed by file type or data group number,
 * so repeated calls return the stored array or object without touching the chip again. A call that
 * throws stores nothing, because Add only runs after the native call returns. The caches are never
 * cleared, not by Release and not by a new authentication. Release frees the native handle; the
 * finalizer calls it too.
 */
using System;
using System.Collections.Generic;
using Calrefen.EPass.Types;
using Calrefen.EPass.Utils;
using Calrefen.EPass.Certificates;
using Calrefen.EPass.Driving;
namespace Calrefen.EPass
{
    public class Passport
    {
        /// <summary>
        /// The handle is zero from construction until the native layer sets it through Handle.
        /// Release resets it to zero, so a second Release skips the native free.
        /// </summary>
        private nint handle;
        private String identifier;
        private String readerName;
        private ShareMode shareMode;
        /// <summary>
        /// This is always true, because the constructor sets it and nothing changes it; only
        /// internal code reads it.
        /// </summary>
        private bool useShortIdentifiers;
        /// <summary>
        /// Loaded on the first access to PassportInformation and then kept for the life of the
        /// object.
        /// </summary>
        private PassportInformation passportinformation;
        /// <summary>
        /// Serializes Release between threads that call it and the finalizer thread.
        /// </summary>
        private object lockRelease=new object();

        /// <summary>
        /// Each cache maps a key to the first value the native layer returned for it. A null result
        /// is stored as well, so later calls return null without asking the chip again.
        /// </summary>
        private Dictionary<FileType, int[]> datagroupListCache;
        /// <summary>
        /// This cache is shared by ReadDatagroup and every private detail reader. For example,
        /// after ReadDatagroup(11), GetPersonalDetails parses those same bytes without reading the
        /// chip. Returned arrays are the cached instances, so a caller that changes one changes
        /// what later calls see.
        /// </summary>
        private Dictionary<int, byte[]> datagroupDataCache;
        private Dictionary<FileType, byte[]> fileDataCache;
        private Dictionary<FileType, FileAuthenticationResults> fileAuthenticationResultsCache;
        private Dictionary<FileType, RawCertificate> documentCertificatesCache;
        private Dictionary<int, AuthenticationResult> datagroupHashResultsCache;

        private Dictionary<int, string> mrzCache;
        /// <summary>
        /// This cache is used by GetImages; GetIDLImages keeps its own cache, so each returns
        /// the result of its own extraction for a data group number.
        /// </summary>
        private Dictionary<int, BiometricImage[]> imagesCache;
        private Dictionary<int, BiometricImage[]> idlImagesCache;

        internal Passport(String Id, String ReaderName)
        {
            handle = new nint();
            readerName = ReaderName;
            // A null Id becomes the text "null", so Identifier and ToString never return null.
            identifier = (Id == null) ? "null" : Id;
            documentCertificatesCache = new Dictionary<FileType, RawCertificate>();
            datagroupListCache = new Dictionary<FileType, int[]>();
            datagroupDataCache = new Dictionary<int, byte[]>();
            fileDataCache = new Dictionary<FileType, byte[]>();
            fileAuthenticationResultsCache = new Dictionary<FileType, FileAuthenticationResults>();
            datagroupHashResultsCache = new Dictionary<int, AuthenticationResult>();
            mrzCache = new Dictionary<int, string>();
            imagesCache = new Dictionary<int, BiometricImage[]>();
            idlImagesCache = new Dictionary<int, BiometricImage[]>();
            passportinformation = null;
            // The mode stays Shared until Initialize stores another one.
            shareMode = ShareMode.Shared;
            useShortIdentifiers = true;
        }
        /// <summary>
        /// If the object is collected without Release, this releases it with ResetCard. Exceptions
        /// are swallowed so that finalization never throws.
        /// </summary>
        ~Passport()
        {
            try
            {
                this.Release(DisconnectMode.ResetCard);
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
        /// Interne Kennung des Passports, welche in ePassApi-Funktionsaufrufen benötigt wird.
        /// </summary>
        internal string Identifier
        {
            get { return identifier; }
        }

        /// <summary>
        /// Ermöglicht Zugriff auf den Ausgabe-Modus. Ist der Modus exklsuiv, 
        /// kann der Port von anderen Anwendungen nicht genutzt werden, solange das Passport-Objekt existiert.
        /// </summary>
        public ShareMode ShareMode
        {
            get { return shareMode; }
        }

        /// <summary>
        /// Initialisieren des Passports mit dem gewünschten Trährungsmodus
        /// </summary>
        /// <param name="shareMode">Der Initialisierungsmodus</param>
        public void Initialize(ShareMode shareMode)
        {
            // The mode is stored before the native call so that InitializePassport, which receives
            // this object, sees the new value. The mode stays stored even if initialization
            // throws.
            this.shareMode = shareMode;
            EPassFunctions.Instance.InitializePassport(this);
        }


        internal bool UseShortIdentifiers
        {
            get { return useShortIdentifiers; }
        }

        /// <summary>
        /// Freigabe des 'this.Handle', der das ePassApi-Objekt referenziert.
        /// Rücksetzung des Referenzhandles.
        /// </summary>
        public void Release(DisconnectMode disconnectMode=DisconnectMode.ResetCard)
        {
            try
            {
                lock (lockRelease)
                {
                    // The native free runs only for a non-zero handle. If FreePassport throws, the
                    // reset below is skipped and the exception is swallowed. The handle then stays
                    // set, and a later Release or the finalizer tries again.
                    if (this.Handle != IntPtr.Zero)
                        EPassFunctions.Instance.FreePassport(this.Handle, disconnectMode);

                    this.Handle = IntPtr.Zero;
                }
            }
            catch (Exception)
            {
                 
            }
        }


        public PassportInformation PassportInformation
        {
            get
            {
                // The information is requested from the native layer only once. A null result is
                // not kept, though, so the next access asks again.
                if (passportinformation == null)
                {
                    passportinformation = EPassFunctions.Instance.GetPassportInformation(this);
                }
                return passportinformation;
            }
        }

        /// <summary>
        /// Holt den ATR des Passports im Hex-Format, falls vorhanden.
        /// </summary>
        /// <returns>Der ATR im Hex-Format.</returns>
        public String GetATR()
        {
            return EPassFunctions.Instance.GetATR(this);
        }

        /// <summary>
        /// Setzt das Nutzdatenfeld eines APDUs. Davon abhängig ist die Länge der verschiedenen zu lesenden Datagruppen.
        /// </summary>
       /// <param name="size">Das Nutzdatenfeld der APDU.</param>
        public void SetMaxAPDUSize(int size)
        {
            // Data already in the caches keeps the form in which it was read with the earlier
            // size.
            EPassFunctions.Instance.SetMaxAPDUSize(this, size);
        }

        /// <summary>
        /// Hohlen der maximalen APDU-Nutzdatenlänge.
        /// </summary>
        /// <returns>Nutzdaten maximaler Länge in APDUs.</returns>
        public int GetMaxAPDUSize()
        {
            // This is not cached; each call asks the native layer for the current size.
            return EPassFunctions.Instance.GetMaxAPDUSize(this);
        }


        /// <summary>
        /// Retourniert alle vorhandenen Datagruppen einer Datei.
        /// </summary>
        /// <param name="file">Der Dateityp, dessen Datagruppen ermittelt werden sollen.</param>
        /// <returns>Eine Liste mit Datagruppenindizes, die verfügbar sind.</returns>
        public int[] GetDatagroups(FileType file)
        {
            int[] data;
            // Cached per file type. The returned array is the cached instance, so changes by a
            // caller affect later calls.
            if (!datagroupListCache.TryGetValue(file, out data))
            {
                data = EPassFunctions.Instance.GetDataGroups(this, file);
                datagroupListCache.Add(file, data);
                return data;
            }
            else
                return data;
        }


        /// <summary>
        /// Überprüfung der durch die On-Chip-Versiegelung gesicherten Informationen (Dateistruktur, 
        /// Existenz von Datagruppen und Schlüsselverfahren).
        /// </summary>
        public bool CompareEFIndex()
        {
            // Not cached; each call asks the native layer again. CompareMRZ and GetATR behave the
            // same way.
            return EPassFunctions.Instance.CompareEFIndex(this);
        }

        /// <summary>
        /// Überprüfung des MRZ
        /// </summary>
        /// <param name="mrz">Die erwartete Maschinenlesbare Zone (case sensitive, Mindestens 2 Zeilen).</param>
        /// <returns>true, falls die in der Datei DG1 gespeicherten Daten der Machine-Readable-Zone mit den übergebenen Daten des 
        ///Arguments identisch sind. false, anderenfalls.</returns>
        public bool CompareMRZ(String mrz)
        {
            return EPassFunctions.Instance.CompareMRZ(this, mrz);
        }


        /// <summary>
        /// Lesen einer Datagruppe aus dem Passport.
        /// </summary>
        /// <param name="datagroupNumber">Die Datagruppennummer.</param>
        /// <returns>Inhalt der Datagruppe.</returns>
        public byte[] ReadDatagroup(int datagroupNumber)
        {
            byte[] data=null;
            // Bytes stored here are the same ones the detail readers parse. For example,
            // ReadDatagroup(1) followed by GetEUIDLTextElements parses the cached bytes of data
            // group 1 without another chip read.
            if (!datagroupDataCache.TryGetValue(datagroupNumber, out data))
            {
                data = EPassFunctions.Instance.ReadDataGroup(this, datagroupNumber);
                datagroupDataCache.Add(datagroupNumber, data);
                return data;
            }
            else
                return data;
        }

        /// <summary>
        /// Zugriff auf den Dateiinhalt.
        /// </summary>
        /// <param name="file">Die Datei.</param>
        /// <returns>Die angeforderten Datei- bzw. Datagruppendaten im Binär-Modus.</returns>
        public byte[] ReadFile(FileType file)
        {
            byte[] data;
            // This cache is keyed by FileType and kept apart from datagroupDataCache, so ReadFile
            // and ReadDatagroup never share results.
            if (!fileDataCache.TryGetValue(file, out data))
            {
                data = EPassFunctions.Instance.ReadFile(this, file);
                fileDataCache.Add(file, data);
                return data;
            }
            else
                return data;
        }

        /// <summary>
        /// Extrahieren der Maschinenlesbaren Zone aus einer Datagruppe.
        /// </summary>
        /// <param name="datagroupNumber"></param>
        /// <returns>Die Maschinenlesbare Zone.</returns>
        public string GetMrz(int datagroupNumber)
        {
            string data;
            // The text is cached per data group number in its own dictionary, independent of the
            // raw bytes in datagroupDataCache.
            if (!mrzCache.TryGetValue(datagroupNumber, out data))
            {
                data = EPassFunctions.Instance.GetMrz(this, datagroupNumber);
                mrzCache.Add(datagroupNumber, data);
                return data;
            }
            else
                return data;
        }

        /// <summary>
        /// Extrahieren der Bilder einer Datagruppe.
        /// </summary>
        /// <param name="datagroupNumber">Die Datagruppe, z.B. 2.</param>
        /// <returns>Beliebig viele Bilder, die sich in einer Datagruppe befinden.</returns>
        public BiometricImage[] GetImages(int datagroupNumber)
        {
            BiometricImage[] data;
            // Uses its own cache, separate from the one used by GetIDLImages.
            if (!imagesCache.TryGetValue(datagroupNumber, out data))
            {
                data = EPassFunctions.Instance.GetImages(this, datagroupNumber);
                imagesCache.Add(datagroupNumber, data);
                return data;
            }
            else
                return data;
        }
        /// <summary>
        /// Extrahieren der Bilder einer Datagruppe.
        /// </summary>
        /// <param name="datagroupNumber">Die Datagruppe, z.B. 1.</param>
        /// <returns>Bild im EUFormat JP2, welches sich in einer Datagruppe befinden.</returns>
        public BiometricImage[] GetIDLImages(int datagroupNumber)
        {
            BiometricImage[] data;
            // Uses its own cache, separate from the one used by GetImages.
            if (!idlImagesCache.TryGetValue(datagroupNumber, out data))
            {
                data = EPassFunctions.Instance.GetIDLImages(this, datagroupNumber);
                idlImagesCache.Add(datagroupNumber, data);
                return data;
            }
            else
                return data;
        }

        /// <summary>
        /// FrameworkOptions.BAC Basic Access Control
        /// FrameworkOptions.PACE Password Authenticated Connection Establishment
        /// FrameworkOptions.BAP Basic Access Protection
        /// </summary>
        /// <param name="authType">Das Authentisierungsverfahren: BAC, PACE oder BAP.</param>
        /// <param name="secret">Der Passschlüssel.</param>
        /// <param name="secretType">Die Art des Passschlüssels (nur PACE).</param>
        /// <param name="euIdl">EU-Führerschein (nur BAP).</param>
        public void Authenticate(AuthenticationType authType, String secret, SecretType secretType, bool euIdl = false)
		{
			// secretType only matters for PACE, and euIdl only for BAP. Any other type, including
			// EIDSAM, matches no branch and returns without doing anything.
			if (authType == AuthenticationType.BAC) 
			{
				this.PerformBacAuthentication(secret);
			} 
            else if (authType == AuthenticationType.PACE)
            {
                this.PerformPaceAuthentication(secret,secretType);
            }
            else if (authType == AuthenticationType.BAP)
            {
                this.PerformBapAuthentication(secret, euIdl);
            }
		}

        /// <summary>
        /// Only EIDSAM is acted on; every other type is ignored without an error.
        /// </summary>
        public void Authenticate(AuthenticationType authType, SamCard samcard)
        {
            if (authType == AuthenticationType.EIDSAM)
            {
                this.PerformEIDSAMAuthentication(samcard);
            }
        }

		private void PerformBacAuthentication(String secret)
		{
            EPassFunctions.Instance.PerformBacAuthentication(this,secret);
		}

        private void PerformPaceAuthentication(String secret,SecretType secretType)
        {
            EPassFunctions.Instance.PerformPaceAuthentication(this, secret,secretType);
        }

        private void PerformBapAuthentication(String secret, bool euIdl)
        {
            EPassFunctions.Instance.PerformBapAuthentication(this, secret, euIdl);
        }

        private void PerformEIDSAMAuthentication(SamCard samcard)
        {
            // The native call takes the SAM card first and the passport second, the reverse of the
            // other authentication calls.
            EPassFunctions.Instance.PerformEIDSAMAuthentication(samcard,this);
        }

        /// <summary>
        /// Führt die Chip-Authentisierung durch. Diese ermöglicht die Prüfung der Echtitität des Chips und der Verschlüsselung der Kommunikation.
        /// </summary>
		public void PerformChipAuthentication()
		{
			// Like the other authentication methods, this returns nothing and stores nothing; it
			// leaves the data caches as they are.
			EPassFunctions.Instance.PerformChipAuthentication(this);
		}
		
		public void PerformTerminalAuthentication()
		{
			EPassFunctions.Instance.PerformTerminalAuthentication(this);
		}

		public void PerformActiveAuthentication()
		{
			EPassFunctions.Instance.PerformActiveAuthentication(this);
		}

        public FileAuthenticationResults CheckFileSignature(FileType file)
        {
            FileAuthenticationResults data;
            // The result is cached per file type. A later call without certificates returns it;
            // a call with certificates checks again against those certificates.
            if (!fileAuthenticationResultsCache.TryGetValue(file, out data))
            {
                data = EPassFunctions.Instance.CheckFileSignature(this, file);
                fileAuthenticationResultsCache.Add(file,data);
                return data;
            }
            else
                return data;
        }

		public FileAuthenticationResults CheckFileSignature(FileType file, RawCertificate[] certificates)
		{
            FileAuthenticationResults data;
            // Shares fileAuthenticationResultsCache with the overload above only when no
            // certificates are given; with certificates the file is always checked against them.
            if (certificates != null || !fileAuthenticationResultsCache.TryGetValue(file, out data))
            {
                data = EPassFunctions.Instance.CheckFileSignature(this, file, certificates);
                if (certificates == null)
                    fileAuthenticationResultsCache.Add(file, data);
                return data;
            }
            else
                return data;
		}

        public RawCertificate GetDocumentSignerCertificate(FileType file)
        {
            RawCertificate data;
            // The certificate is cached per file type, so every call for the same file returns the
            // same RawCertificate object.
            if (!documentCertificatesCache.TryGetValue(file, out data))
            {
                data = EPassFunctions.Instance.GetDocumentSignerCertificate(this, file);
                documentCertificatesCache.Add(file, data);
                return data;
            }
            else
                return data;
        }

        public AuthenticationResult CheckDatagroupHash(int datagroupNumber)
        {
            AuthenticationResult data;
            // Any result is cached, including a failure, so later calls for the same data group
            // return it without checking the hash again.
            if (!datagroupHashResultsCache.TryGetValue(datagroupNumber, out data))
            {
                data = EPassFunctions.Instance.CheckDataGroupHash(this, datagroupNumber);
                datagroupHashResultsCache.Add(datagroupNumber, data);
                return data;
            }
            else
                return data;
        }


        /// <summary>
        /// Gibt die persönlichen Detaildaten des Passports zurück.
        /// </summary>
        /// <returns>Die persönlichen Detaildaten.</returns>
        public PersonalDetails GetPersonalDetails()
        {
            // Data group 11 is the fixed source here; the private overload does the reading and
            // caching.
            int datagroupnumber = 0x0B; //11
            return GetPersonalDetails(datagroupnumber);
        }

        /// <summary>
        /// Extrahiert erweiterte persönliche Informationen aus Datengruppe 11.
        /// </summary>
        /// <param name="datagroupnumber">Die Datagruppe, welche die erweiterten persönlichen Informationen enthält.</param>
        /// <returns>Persönliche Information.</returns>
        private PersonalDetails GetPersonalDetails(int datagroupnumber)
        {
            byte[] data;
            // Reads through the shared datagroupDataCache like ReadDatagroup does. Only the raw
            // bytes are cached; the details are parsed anew on every call and are a new object
            // each time.
            if (!datagroupDataCache.TryGetValue(datagroupnumber, out data))
            {
                data = EPassFunctions.Instance.ReadDataGroup(this,datagroupnumber);
                datagroupDataCache.Add(datagroupnumber , data);
            }
            return EPassFunctions.Instance.GetAdditionalPersonalDetails(data);
        }

        /// <summary>
        /// Gibt die Dokumenten-Detaildaten des Passports zurück.
        /// </summary>
        /// <returns>Die Dokumenten-Detaildaten.</returns>
        public DocumentDetails GetDocumentDetails()
        {
            // Data group 12 is the fixed source here; the private overload does the reading and
            // caching.
            int datagroupnumber = 0x0C; //12
            return GetDocumentDetails(datagroupnumber);
        }

        /// <summary>
        /// Extrahiert erweiterte Attribute aus der Passport-Datagruppe 12.
        /// </summary>
        /// <param name="datagroupnumber">Die Datagruppe, welche die erweiterten Dokumenten-Attribute enthält.</param>
        /// <returns>Die erweiterten Dokumenten-Attribute</returns>
        private DocumentDetails GetDocumentDetails(int datagroupnumber)
        {
            byte[] data;
            // Shares the raw bytes with ReadDatagroup(12); parsing is repeated on every call.
            if (!datagroupDataCache.TryGetValue(datagroupnumber, out data))
            {
                data = EPassFunctions.Instance.ReadDataGroup(this, datagroupnumber);
                datagroupDataCache.Add(datagroupnumber, data);
            }
            return EPassFunctions.Instance.GetAdditionalDocumentDetails(data);
        }

        /// <summary>
        /// Extrahieren der Mandatory IDL-Textelemente aus Datengruppe 1.
        /// </summary>
        /// <returns>
        /// Die IDL-Textelemente.</returns>
        public IDLTextElements GetIDLMandatoryTextElements()
        {
            // Data group 1 is read here, and the same cached bytes also feed GetEUIDLTextElements
            // and GetEIDSamPersonalDetails.
            int datagroupnumber = 0x01;

            return GetIDLMandatoryTextElements(datagroupnumber);
        }

        /// <summary>
        /// GE-Spezifikation Extrahieren der Mandatory IDL-Textelemente aus Datengruppe 1.
        /// </summary>
        /// <returns>
        /// Die IDL-Textelemente.</returns>
        public EUIDLTextElements GetEUIDLTextElements()
        {
            // Uses the same data group 1 as GetIDLMandatoryTextElements. Both parse the same
            // cached bytes, each with its own parser.
            int datagroupnumber = 0x01;

            return GetEUIDLTextElements(datagroupnumber);
        }


        /// <summary>
        /// Extrahieren der IDL-Textelemente
        /// Die IDL-Textelemente 'FamilyName', 'GivenName', 'DateOfBirth', 'DateOfIssue', 'DateOfExpiry', 'IssuingCountry', 
        ///'IssuingAuthority' und 'LicenseNumber' sind im Tag '5F01' codiert
        /// </summary>
        /// <param name="datagroupnumber"></param>
        /// <returns></returns>
        private IDLTextElements GetIDLMandatoryTextElements(int datagroupnumber)
        {
            byte[] data;
            if (!datagroupDataCache.TryGetValue(datagroupnumber, out data))
            {
                // On a cache miss, data group 1 is read once and stored, so the other data group 1
                // readers will not read it again.
                data = EPassFunctions.Instance.ReadDataGroup(this, datagroupnumber);
                datagroupDataCache.Add(datagroupnumber, data);
            }
            return EPassFunctions.Instance.GetIDLMandatoryTextElements(data);
        }

        /// <summary>
        /// GE-Spezifikation Extrahieren der IDL-Textelemente
        /// </summary>
        /// <param name="datagroupnumber"></param>
        /// <returns></returns>
        private EUIDLTextElements GetEUIDLTextElements(int datagroupnumber)
        {
            byte[] data;
            if (!datagroupDataCache.TryGetValue(datagroupnumber, out data))
            {
                data = EPassFunctions.Instance.ReadDataGroup(this, datagroupnumber);
                datagroupDataCache.Add(datagroupnumber, data);
            }
            // Only the raw bytes are cached; a new EUIDLTextElements is built on every call.
            return EPassFunctions.Instance.GetEUIdlTextElements(data);
        }

        /// <summary>
        /// Extrahieren der Optional IDL-Textelemente aus Datengruppe 2.
        /// </summary>
        /// <returns>
        /// Die licence holder details.</returns>
        public LicenseHolderDetails GetIDLOptionalLicenseHolderDetails()
        {
            // Data group 2 is the fixed source for the optional licence holder details.
            int datagroupnumber = 0x02;
            return GetIDLOptionalLicenseHolderDetails(datagroupnumber);
        }

        private LicenseHolderDetails GetIDLOptionalLicenseHolderDetails(int datagroupnumber)
        {
            byte[] data;
            if (!datagroupDataCache.TryGetValue(datagroupnumber, out data))
            {
                data = EPassFunctions.Instance.ReadDataGroup(this, datagroupnumber);
                datagroupDataCache.Add(datagroupnumber, data);
            }
            // Parses the shared cached bytes; the parsed result itself is not kept.
            return EPassFunctions.Instance.GetIDLOptionalLicenseHolderDetails(data);
        }

        /// <summary>
        /// Extrahieren der Optional IDL-Textelemente aus Datengruppe 3.
        /// </summary>
        /// <returns>
        /// Die issuing authority details.</returns>
        public IssuingAuthorityDetails GetIDLOptionalIssuingAuthorityDetails()
        {
            // Data group 3 is the fixed source for the optional issuing authority details.
            int datagroupnumber = 0x03;
            return GetIDLOptionalIssuingAuthorityDetails(datagroupnumber);
        }

        private IssuingAuthorityDetails GetIDLOptionalIssuingAuthorityDetails(int datagroupnumber)
        {
            byte[] data;
            if (!datagroupDataCache.TryGetValue(datagroupnumber, out data))
            {
                data = EPassFunctions.Instance.ReadDataGroup(this, datagroupnumber);
                datagroupDataCache.Add(datagroupnumber, data);
            }
            // Parses the shared cached bytes; the parsed result itself is not kept.
            return EPassFunctions.Instance.GetIDLOptionalIssuingAuthorityDetails(data);
        }

        private EIDSamPersonalDetails GetEIDSamPersonalElements(int datagroupnumber)
        {
            byte[] data;
            if (!datagroupDataCache.TryGetValue(datagroupnumber, out data))
            {
                data = EPassFunctions.Instance.ReadDataGroup(this, datagroupnumber);
                datagroupDataCache.Add(datagroupnumber, data);
            }
            // Parses the same cached data group bytes that the IDL readers use for this number.
            return EPassFunctions.Instance.GetEIDSamPersonalElements(data);
        }
   
        public EIDSamPersonalDetails GetEIDSamPersonalDetails()
        {
            // This also reads data group 1, so it parses whatever bytes an earlier IDL reader or
            // ReadDatagroup(1) already stored.
            return GetEIDSamPersonalElements(0x01);
        }

        public override string ToString()
        {
            // Returns the identifier, which is the text "null" when the passport was created
            // without an Id.
            return this.identifier;
        }


    }
}
