/*
 * Declares the entry points of ePassApi3Native.dll in two families: older functions that return a
 * plain int, which AssertApi2 checks, and api3 functions that return a ResultCode, which
 * AssertApi3 checks. Preload needs to run before the first extern call. It extracts the copy of
 * the DLL that matches the process bitness from embedded resources into a temp folder named by
 * architecture and assembly version. It then checks the file's SHA-256 against the resource and
 * loads it with LoadLibrary, so later calls by the same name find the module already loaded. A
 * lock and a flag make the extraction run once per process.
 */
using System;
using System.Runtime.InteropServices;
using System.Resources;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using ResultCode = Calrefen.ePass.Result;
using Calrefen.ePass;

namespace Calrefen.ePassInternal
{
	/// <summary>
	/// Holds only static members: the extern declarations, which bind by export name to
	/// ePassApi3Native.dll, and three result-checking helpers.
	/// </summary>
	class ePassNative
	{
		/// <summary>
		/// Passed to EPassFrameworkInit as a raw function pointer. The marshaler does not keep the
		/// delegate alive, so the caller must hold a reference for as long as native code may call
		/// back.
		/// </summary>
		public delegate void TLoggingCallback(string message);
		
		/// <summary>
		/// loggingOptions and settings go to native code unchanged. A nonzero return counts as an
		/// error under AssertApi2.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassFrameworkInit(
			[MarshalAs(UnmanagedType.FunctionPtr)]TLoggingCallback loggingCallback, 
			int loggingOptions, 
			int settings);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassFrameworkDestroy();

		/// <summary>
		/// The count and both pointers arrive raw. Nothing is copied into managed memory or
		/// released by the marshaler, so the caller reads the pointed-to data itself.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetPassportReaders(
			out int readersCount, 
			out IntPtr readers, 
			out IntPtr dataHandle);

		/// <summary>
		/// The reader name is marshaled as a null-terminated ANSI string. shareMode and
		/// useShortFieldIdentifiers are passed through as plain ints.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetPassports(
			[MarshalAs(UnmanagedType.LPStr)]string reader, 
			int shareMode,
			int useShortFieldIdentifiers, 
			out int passportIDsCount, 
			out IntPtr passportIDs,
			out IntPtr dataHandle);

		/// <summary>
		/// Takes a raw pointer back from managed code. The declarations here hand out native
		/// pointers and handles that the marshaler never releases on its own.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassFree(IntPtr ptr);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassFreePassport(IntPtr ptr, int disconnectMode);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassFreeSAMCard(IntPtr ptr);

		/// <summary>
		/// The error text comes back as a pointer, not as a managed string, so the caller converts
		/// it.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern void EPassGetErrorString(int errorCode, out IntPtr errorString);

		[DllImport("ePassApi3Native.dll")]
		public static extern void EPassGetLastErrorDescription(out IntPtr errorMessage);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassActivateAntenna([MarshalAs(UnmanagedType.LPStr)]string reader);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassDeactivateAntenna([MarshalAs(UnmanagedType.LPStr)]string reader);

		/// <summary>
		/// Only the pinned array pointer and size reach native code, and nothing on this side ties
		/// size to apdu.Length. The size must therefore not exceed the array length.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassSendAPDU(
			[MarshalAs(UnmanagedType.LPStr)]string reader, 
			[MarshalAs(UnmanagedType.LPArray)]byte[] apdu, 
			int size, 
			out IntPtr description);

		/// <summary>
		/// Uses the fully qualified enum from Calrefen.EPass.Types. The api3 declarations further
		/// down use unqualified names resolved through this file's usings, and Calrefen.EPass and
		/// Calrefen.ePass differ only in letter case.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern Calrefen.EPass.Types.ReaderState EPassReaderStateChanged(
			[MarshalAs(UnmanagedType.LPStr)]string reader, 
			int timeout);

		/// <summary>
		/// The out pointer has the same kind as the IntPtr passport argument that the declarations
		/// below take first.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassInitPassport(
			[MarshalAs(UnmanagedType.LPStr)]string passportID, 
			int shareMode,
			int useShortFieldIdentifiers, 
			out IntPtr passport);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassInitSAMCard(
			[MarshalAs(UnmanagedType.LPStr)]string reader, 
			out IntPtr samcard);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassPerformBac(
			IntPtr passport, 
			[MarshalAs(UnmanagedType.LPStr)]string mrz);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassPerformPace(
			IntPtr passport, 
			[MarshalAs(UnmanagedType.LPStr)]string secret, 
			int secretType);

		/// <summary>
		/// A C# bool parameter marshals by default as a 4-byte Win32 BOOL, so euIdl arrives as 0 or
		/// 1.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassPerformBap(
			IntPtr passport, 
			[MarshalAs(UnmanagedType.LPStr)]string mrz, 
			bool euIdl);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassPerformEIDSAM(
			IntPtr samcard, 
			IntPtr passport);

		/// <summary>
		/// Three status values come back as ints alongside a raw data handle. None of them is
		/// checked on this side.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetPassportInfo(
			IntPtr passport, 
			out int flags, 
			out int eacVersion, 
			out int accessProtocol, 
			out IntPtr dataHandle);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetATR(
			IntPtr passport, 
			out IntPtr ATR);

		/// <summary>
		/// Set and get use the same passport pointer. Get returns the size through an out int
		/// rather than a return value, because the return carries the result code.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassSetMaxAPDUSize(
			IntPtr passport, 
			int size);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetMaxAPDUSize(
			IntPtr passport, 
			out int size);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassPerformActiveAuthentication(IntPtr passport);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassPerformChipAuthentication(IntPtr passport);

		/// <summary>
		/// datagroupMask comes back as an int bit mask. source picks where the mask is taken from,
		/// and its values are not constrained here.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetDatagroups(
			IntPtr passport, 
			int source, 
			out int datagroupMask);

		/// <summary>
		/// A bool return is read from a 4-byte BOOL, so any nonzero native value becomes true.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern bool EPassCompareEFIndex(IntPtr passport);

		/// <summary>
		/// In EPassGetFile and EPassGetDatagroup the size comes before the data pointer. The
		/// raw-certificate and list getters further down put the pointer first, so argument order
		/// differs between the families.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetFile(
			IntPtr passport, 
			int type, 
			out int bufferSize, 
			out IntPtr data,
			out IntPtr dataHandle);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetDatagroup(
			IntPtr passport, 
			int datagroup, 
			out int bufferSize, 
			out IntPtr data,
			out IntPtr dataHandle);

		[DllImport("ePassApi3Native.dll")]
		public static extern bool EPassCompareMRZ(
			IntPtr passport, 
			[MarshalAs(UnmanagedType.LPStr)]string mrz);

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassInitPassiveAuthenticationLocalStorage();

		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassClearPassiveAuthenticationInterface();

		/// <summary>
		/// Six independent status codes come back as separate out ints. A zero return only means
		/// the call itself succeeded, not that each check passed.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassCheckFileSignature(
			IntPtr passport, 
			int file, 
			int fetchCSCACertificate, 
			out int documentSignerTrustStatus, 
			out int documentSignerCertificateSignatureCheck, 
			out int fileSignatureCheck, 
			out int fileMessageDigestCheck, 
			out int documentSignerCertificateValidity, 
			out int countrySignerCertificateValidity);

		/// <summary>
		/// dataBuffers is a raw pointer, so the memory it points to must stay valid for the whole
		/// call. certificateCount is passed on its own, and nothing here ties it to
		/// bufferSizes.Length.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassCheckFileSignatureWithCSCACertificates(
			IntPtr passport, 
			int fileType,
			int certificateCount, 
		    IntPtr dataBuffers, 
		    [In]int[] bufferSizes, //use an array to ensure that the marshaler create a pinned copy of the array. a raw pointer does not.
			out int documentSignerTrustStatus, 
			out int documentSignerCertificateSignatureCheck, 
			out int fileSignatureCheck, 
			out int fileMessageDigestCheck, 
			out int documentSignerCertificateValidity, 
			out int countrySignerCertificateValidity);

		/// <summary>
		/// Returns two size and pointer pairs, one for the certificate and one for its signer ID,
		/// with no data handle.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetDocumentSignerCertificate(
			IntPtr passport, 
			int fileType, 
			out int certificateBufferSize,
			out IntPtr certificate,
			out int certificateSignerIDSize,
			out IntPtr certificateSignerID);

		/// <summary>
		/// The check outcome comes back in result, separately from the int return code.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassCheckDatagroupHash(
			IntPtr passport, 
			int datagroup, 
			out int result);

		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassInitTerminalAuthenticationLocalStorage();

		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassClearTerminalAuthenticationInterface();

		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassPerformTerminalAuthentication(IntPtr passport);

		/// <summary>
		/// bufferSize is passed alongside the array without SizeParamIndex. Native code sees only
		/// the pointer, so bufferSize must not exceed buffer.Length.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetMRZ(
			int bufferSize, 
			[MarshalAs(UnmanagedType.LPArray)]byte[] buffer, 
			out IntPtr mrz, 
			out IntPtr dataHandle);

		// functions to extract optional additional data
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetImage(
			int rawDataSize, 
		    [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)]byte[] rawDataBuffer, 
			out int imagesCount, 
			out IntPtr imageData, 
			out int imageDataSize, 
			out int imageFormat, 
			out int subtype, 
			out IntPtr timestamp,
			out IntPtr dataHandle);

		/// <summary>
		/// Returns the same five image fields as EPassGetImage. Here they are selected by
		/// imageNumber from a dataHandle passed in rather than received.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetAdditionalImage(
			IntPtr dataHandle, 
			int imageNumber, 
			out IntPtr imageData, 
			out int imageDataSize, 
			out int imageFormat, 
			out int subtype, 
			out IntPtr timestamp);

		/// <summary>
		/// Each text field arrives as a length plus a raw pointer, and no string marshaling takes
		/// place. For an input byte array, SizeParamIndex=0 names rawDataSize as the length, which
		/// is passed through unchanged.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetAdditionalPersonalDetails(
			int rawDataSize, 
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)]byte[] rawData,
			out int fullNameSize, 
			out IntPtr fullName, 
			out int otherNamesCount, 
			out IntPtr otherNames, 
			out int otherNamesMaxSize, 
			out int personalNumberSize,
			out IntPtr personalNumber, 
			out int dateOfBirthSize, 
			out IntPtr dateOfBirth, 
			out int placeOfBirthSize,
			out IntPtr placeOfBirth,
			out int permanentAddressSize, 
			out IntPtr permanentAddress, 
			out int telephoneNumberSize, 
			out IntPtr telephoneNumber,
			out int professionSize, 
			out IntPtr profession, 
			out int titleSize, 
			out IntPtr title, 
			out int personalSummarySize, 
			out IntPtr personalSummary,
			out int docNumbersSize, 
			out IntPtr docNumber, 
			out int custodyInfoSize, 
			out IntPtr custodyInfo, 
			out int tdNumbersSize, 
			out IntPtr tdNumbers,
			out int proofOfCitizenshipSize, 
			out IntPtr proofOfCitizenship, 
			out IntPtr dataHandle);


		/// <summary>
		/// Front and rear images come back as size and pointer pairs like the text fields.
		/// otherPeopleNames has a count and a maximum string size instead of a single size.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetAdditionalDocumentDetails(
			int rawDataSize, 
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)]byte[] rawData,
			out int issuingAuthoritySize, 
			out IntPtr issuingAuthority, 
			out int dateOfIssueSize, 
			out IntPtr dateOfIssue, 
			out int otherPeopleNamesCount, 
			out IntPtr otherPeopleNames, 
			out int otherNamesMaxStringSize,
			out int endorsementsSize, 
			out IntPtr endorsements, 
			out int taxExitRequirementsSize, 
			out IntPtr taxExitRequirements, 
			out int frontImageSize,
			out IntPtr frontImage, 
			out int rearImageSize, 
			out IntPtr rearImage, 
			out int personalizationTimeSize, 
			out IntPtr personalizationTime,
			out int serialNumberOfPersonalizationSystemSize, 
			out IntPtr serialNumberOfPersonalizationSystem,
			out IntPtr dataHandle);

		/// <summary>
		/// categories is returned as a count, a pointer and a maximum size, like the other name
		/// lists. Everything else is a size and pointer pair.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetIDLMandatoryTextElements(
			int rawDataSize, 
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)]byte[] rawData,
			out int familyNameSize, 
			out IntPtr familyName, 
			out int givenNamesSize, 
			out IntPtr givenNames, 
			out int dateOfBirthSize, 
			out IntPtr dateOfBirth, 
			out int dateOfIssueSize, 
			out IntPtr dateOfIssue, 
			out int dateOfExpirySize, 
			out IntPtr dateOfExpiry, 
			out int issuingCountrySize, 
			out IntPtr issuingCountry, 
			out int issuingAuthoritySize, 
			out IntPtr issuingAuthority, 
			out int licenseNumberSize, 
			out IntPtr licenseNumber, 
			out int categoriesCount, 
			out IntPtr categories, 
			out int categoriesMaxSize, 
			out IntPtr dataHandle);

		/// <summary>
		/// This has the same layout as EPassGetIDLMandatoryTextElements, with more fields. Only
		/// categories carries a count and a maximum size.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetEUIdlTextElements(
			int rawDataSize, 
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)]byte[] rawData,
			out int typeApprovalNumberSize, 
			out IntPtr typeApprovalNumber, 
			out int issuingMemberStateSize, 
			out IntPtr issuingMemberState, 
			out int surnameSize, 
			out IntPtr surname, 
			out int otherNamesSize, 
			out IntPtr otherNames, 
			out int dateOfBirthSize, 
			out IntPtr dateOfBirth, 
			out int placeOfBirthSize, 
			out IntPtr placeOfBirth, 
			out int nationalitySize, 
			out IntPtr nationality, 
			out int genderSize, 
			out IntPtr gender, 
			out int dateOfIssueSize, 
			out IntPtr dateOfIssue, 
			out int dateOfExpirySize, 
			out IntPtr dateOfExpiry, 
			out int issuingAuthoritySize, 
			out IntPtr issuingAuthority, 
			out int administrativeNumberSize,
			out IntPtr administrativeNumber, 
			out int documentNumberSize, 
			out IntPtr documentNumber, 
			out int placeOfResidenceSize, 
			out IntPtr placeOfResidence, 
			out int categoriesCount, 
			out IntPtr categories, 
			out int categoriesMaxSize, 
			out IntPtr dataHandle);

		/// <summary>
		/// gender, height and weight come back as plain ints. The remaining details are size and
		/// pointer pairs.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetIDLOptionalLicenseHolderDetails(
			int rawDataSize, 
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)]byte[] rawData,
			out int gender,
			out int height,
			out int weight,
			out int eyeColorSize,
			out IntPtr eyeColor,			
			out int hairColorSize,
			out IntPtr hairColor,
			out int placeOfBirthSize,
			out IntPtr placeOfBirth,
			out int normalPlaceOfResidenceSize,
			out IntPtr normalPlaceOfResidence,
			out IntPtr dataHandle);

		/// <summary>
		/// The document discriminator, data discriminator and issuer ID come back as ints. Only the
		/// administrative number is a size and pointer pair.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetIDLOptionalIssuingAuthorityDetails(
			int rawDataSize, 
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)]byte[] rawData,
			out int administrativeNumberSize, 
			out IntPtr administrativeNumber,
			out int documentDiscriminator,
			out int dataDiscriminator,
			out int issuerIDNumber,
			out IntPtr dataHandle);

		/// <summary>
		/// The returned strings are raw size and pointer pairs. Parameter names here start in upper
		/// case for Name, which makes no difference to marshaling.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetEIDSAMPersonalDetails(
			int rawDataSize,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)]byte[] rawData,
			out int NameSize,
			out IntPtr Name,
			out int sexCodeSize,
			out IntPtr sexCode,
			out int ethnicCodeSize,
			out IntPtr ethnicCode,
			out int birthDateSize,
			out IntPtr birthDate,
			out int addressSize,
			out IntPtr address,
			out int idNumberSize,
			out IntPtr idNumber,
			out int issuerSize,
			out IntPtr issuer,
			out int effectDateSize,
			out IntPtr effectDate,
			out int expiryDateSize,
			out IntPtr expiryDate,
			out IntPtr dataHandle);

		/// <summary>
		/// Has the same signature as EPassGetImage, under a different export name.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetIDLImages(
			int rawDataSize, 
		    [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)]byte[] rawDataBuffer, 
			out int imagesCount, 
			out IntPtr imageData, 
			out int imageDataSize, 
			out int imageFormat, 
			out int subtype, 
			out IntPtr timestamp,
			out IntPtr dataHandle);

		/// <summary>
		/// Has the same signature as EPassGetAdditionalImage. It takes a dataHandle as input.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern int EPassGetAdditionalIDLImage(
			IntPtr dataHandle, 
			int imageNumber, 
			out IntPtr imageData, 
			out int imageDataSize, 
			out int imageFormat, 
			out int subtype, 
			out IntPtr timestamp);

		/// <summary>
		/// SizeParamIndex counts parameters from zero, so 1 names sourceDataSize, not sourceFormat.
		/// The converted image comes back as a size, a pointer and a handle.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassConvertImage(
			int sourceFormat, 
			int sourceDataSize, 
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]byte[] sourceData, 
			int targetFormat, 
			out int targetBufferSize, 
			out IntPtr targetBuffer, 
			out IntPtr dataHandle);

		/// <summary>
		/// The file path is sent as an ANSI string in the system code page.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassLoadCertificateDatabase(
			[MarshalAs(UnmanagedType.LPStr)]string filename);

		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassSaveCertificateDatabase(
			[MarshalAs(UnmanagedType.LPStr)]string filename);

		/// <summary>
		/// SizeParamIndex = 1 names certificateDataBufferSize. The certificate reference received
		/// here is what EPassSetCVCertificateKey takes.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassAddCVCertificate(
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]byte[] certificateDataBuffer, 
			int certificateDataBufferSize,
        	out IntPtr certificateReference);

		/// <summary>
		/// SizeParamIndex = 2 names keyDataSize, the third parameter.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassSetCVCertificateKey(
			IntPtr certificateReference, 
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]byte[] keyDataBuffer,
			int keyDataSize);

		/// <summary>
		/// Together with EPassGetCVCertificate, this enumerates the entries under parent: get the
		/// count first, then fetch by index.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetCVCertificateCount(
			IntPtr parent, 
			out int count);

		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetCVCertificate(
			IntPtr parent, 
			int index, 
			out IntPtr certificate);

		/// <summary>
		/// Mirrors EPassAddCVCertificate for X.509 data, with the length at index 1.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassAddX509Certificate(
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]byte[] certificateDataBuffer,
			int certificateDataBufferSize,
			out IntPtr certificate);

		/// <summary>
		/// This is the X.509 counterpart of the count-then-index pair above.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetX509CertificateCount(
			IntPtr parent, 
			out int count);

		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetX509Certificate(
			IntPtr parent, 
			int index, 
			out IntPtr certificate);

		/// <summary>
		/// Takes any certificate pointer from the add or get calls.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassRemoveCertificate(IntPtr certificate);

		/// <summary>
		/// The data pointer comes before dataSize here. This is the opposite of EPassGetFile, so
		/// positional callers must keep the order.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetRawCertificate(
			IntPtr certificate, 
			out IntPtr data, 
			out int dataSize, 
			out IntPtr dataHandle);

		/// <summary>
		/// Uses the same pointer, size and handle layout as EPassGetRawCertificate.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetPrivateKey(
			IntPtr certificate, 
			out IntPtr data, 
			out int dataSize, 
			out IntPtr dataHandle);

		/// <summary>
		/// Reads fields from a raw certificate buffer rather than from a stored reference. The
		/// parameter name keyLengt is as declared, and since names play no part in marshaling it
		/// does not matter.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetCVCertificateInfo(
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]byte[] certificateDataBuffer, 
			int certificateDataBufferSize,
            out IntPtr authorityReference,
        	out IntPtr holderReference,
        	out IntPtr countryCode,
        	out IntPtr effectiveDate,
        	out IntPtr expirationDate,
        	out int terminalType,
        	out int holderRole,
        	out IntPtr hashAlgorithm,
        	out int keyLengt,
        	out IntPtr dataHandle);

		/// <summary>
		/// Unlike the CV info call, this returns no dataHandle, only three string pointers.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetX509CertificateInfo(
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]byte[] certificateDataBuffer, 
			int certificateDataBufferSize,
            out IntPtr subject,
        	out IntPtr issuer,
        	out IntPtr countryCode);

		/// <summary>
		/// Revocation lists follow the certificate pattern of add, count, get by index, remove and
		/// raw data. Count and get take no parent handle.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassAddRevocationList(
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]byte[] dataBuffer,
			int dataBufferSize,
			out IntPtr revocationList);

		/// <summary>
		/// The count covers the whole store, since no parent pointer is passed.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetRevocationListCount(out int count);

		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetRevocationList(
			int index,
			out IntPtr revocationList);

		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassRemoveRevocationList(IntPtr revocationList);

		/// <summary>
		/// Uses the same pointer-before-size order as EPassGetRawCertificate.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetRawRevocationList(
			IntPtr revocationList, 
			out IntPtr data, 
			out int dataSize, 
			out IntPtr dataHandle);

		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetRevocationListInfo(
			IntPtr revocationList, 
			out IntPtr info);

		/// <summary>
		/// Master lists repeat the revocation-list pattern function for function.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassAddMasterList(
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]byte[] dataBuffer,
			int dataBufferSize,
			out IntPtr masterList);

		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetMasterListInfo(
			IntPtr masterList, 
			out IntPtr info);

		/// <summary>
		/// Uses a store-wide count, like EPassGetRevocationListCount.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetMasterListCount(out int count);

		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetMasterList(
			int index,
			out IntPtr masterList);

		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassRemoveMasterList(IntPtr masterList);

		/// <summary>
		/// Puts data before dataSize, matching the other raw getters.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern int EPassGetRawMasterList(
			IntPtr masterList, 
			out IntPtr data,
			out int dataSize,
			out IntPtr dataHandle);

		// --------------api3 functions ---------------------------------

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassInitialize();

		/// <summary>
		/// Returns a ResultCode enum directly, so callers pass it to AssertApi3 without a cast.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassTerminate();

		/// <summary>
		/// With the default ANSI charset, the StringBuilder is marshaled as a writable ANSI buffer
		/// sized by its Capacity. size is passed by reference, so its value goes in and a native
		/// value comes back. The same pattern appears in every StringBuilder declaration below.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassGetLastErrorMessage(System.Text.StringBuilder message, ref int size);

		/// <summary>
		/// The reader type is an ANSI string. count is passed by reference, so it must hold an
		/// initial value.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassGetReaderCount([MarshalAs(UnmanagedType.LPStr)]string readertype, ref int count);

		/// <summary>
		/// The reader at position enumeration is written into identifier, following the
		/// StringBuilder and size pattern.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassGetReader(
			[MarshalAs(UnmanagedType.LPStr)]string readertype,
			int enumeration, 
			System.Text.StringBuilder identifier,
			ref int size);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassGetReaderOfDevice(
			[MarshalAs(UnmanagedType.LPStr)]string readertype,
			[MarshalAs(UnmanagedType.LPStr)]string devicetype,
			System.Text.StringBuilder reader,
			ref int size);

		/// <summary>
		/// Returns the state enum itself rather than a ResultCode, so AssertApi3 does not apply to
		/// it.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ReaderState ePassGetReaderStateChanged(
			[MarshalAs(UnmanagedType.LPStr)]string identifier, 
			int timeout);

		/// <summary>
		/// Blocks natively for up to timeout. The name of the reader is written into the
		/// StringBuilder.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassWaitForPassport(
			[MarshalAs(UnmanagedType.LPStr)]string identifier, 
			int timeout, 
			System.Text.StringBuilder reader,
			ref int size);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassDestroyHandle(IntPtr handle);

		/// <summary>
		/// SizeParamIndex = 2 names size. handle is passed by reference, so its current value goes
		/// in as well as coming out.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassGetCertHandle(
			CertItemType certtype,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)][In] byte[] data, 
			int size, 
			ref IntPtr handle);


		/// <summary>
		/// options is a 64-bit value, so flag bits above bit 31 reach native code.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
		public static extern ResultCode ePassGetHandle(
			[MarshalAs(UnmanagedType.LPStr)]string identifier, 
			UInt64 options, 
			ref IntPtr handle);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassPerform(
			IntPtr handle, 
			PerformScenario scenario, 
			PerformOptionType options);

		/// <summary>
		/// Extends ePassPerform with a key string and a KeyType. The key is sent as ANSI.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassPerformEx(
			IntPtr handle, 
			PerformScenario scenario, 
			PerformOptionType options, 
			[MarshalAs(UnmanagedType.LPStr)]string key, 
			KeyType keytype);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassConnection(IntPtr handle, ConnectionType connectiontype);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassSelectApp(IntPtr handle, ApplicationType appflags);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassAuthenticate(IntPtr handle, AuthenticationType authenticateflags);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassAuthenticateEx(IntPtr handle, 
			AuthenticationType authenticateflags, 
			[MarshalAs(UnmanagedType.LPStr)] string key, 
			KeyType keytype);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassReadFiles(IntPtr handle, ReadType files);

		/// <summary>
		/// Export names are matched case-sensitively. This ePassSendAPDU binds to a different entry
		/// point than EPassSendAPDU above. Its size is tied to apdu through SizeParamIndex.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassSendAPDU(IntPtr handle,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)][In] byte[] apdu, 
			int size);

		/// <summary>
		/// type and count are passed by reference, so the value the caller supplies also goes in.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassItemGetInfo(IntPtr itemhandle, 
			ref ItemType type, 
			ref int count);

		/// <summary>
		/// Reading keys by index, with sizes through ref, enumerates a map handle's keys.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassMapGetKey(
			IntPtr handle, 
			int index, 
			System.Text.StringBuilder key,
			ref int size);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassMapGetPropertyInfo(
			IntPtr handle,
			 [MarshalAs(UnmanagedType.LPStr)] string key,
			 ref ItemType type, 
			 ref int count);

		/// <summary>
		/// The node handle comes back through ref, so the caller's initial value also goes in.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassMapGetPropertyHandle(
			IntPtr handle, 
			[MarshalAs(UnmanagedType.LPStr)]string key, 
			ref IntPtr nodehandle);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassMapGetPropertyString(
			IntPtr handle, 
			[MarshalAs(UnmanagedType.LPStr)]string key, 
			System.Text.StringBuilder value, 
			ref int size);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassMapGetPropertyInt(
			IntPtr handle, 
			[MarshalAs(UnmanagedType.LPStr)]string key, 
			ref int value);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassMapGetPropertyDouble(
			IntPtr handle, 
			[MarshalAs(UnmanagedType.LPStr)]string key, 
			ref double value);

		/// <summary>
		/// The caller allocates data. [Out] with SizeParamIndex=3 ties its length to the
		/// by-reference size, which is also returned from native code.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassMapGetPropertyBLOB(
			IntPtr handle,
		 	[MarshalAs(UnmanagedType.LPStr)]string key, 
			[Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)] byte[] data, 
			ref int size);

		/// <summary>
		/// Attaches an existing item handle under key, instead of a scalar value.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassMapSetPropertyItem(
			IntPtr maphandle, 
			[MarshalAs(UnmanagedType.LPStr)]string key, 
			IntPtr itemhandle);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassMapSetPropertyString(
			IntPtr handle, 
			[MarshalAs(UnmanagedType.LPStr)]string key, 
			[MarshalAs(UnmanagedType.LPStr)]string value);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassMapSetPropertyInt(
			IntPtr handle, 
			[MarshalAs(UnmanagedType.LPStr)]string key, 
			int value);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassMapSetPropertyDouble(
			IntPtr handle, 
			[MarshalAs(UnmanagedType.LPStr)]string key, 
			double value);

		/// <summary>
		/// The input BLOB is pinned for the call. Its length travels in size, the fourth parameter.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassMapSetPropertyBLOB(
			IntPtr handle, 
			[MarshalAs(UnmanagedType.LPStr)]string key, 
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)][In] byte[] data, 
			int size);

		/// <summary>
		/// These are the list counterparts of the map getters, addressed by index instead of key.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassListGetIndexedInfo(
			IntPtr handle, 
			int index, 
			ref ItemType type, 
			ref int count);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassListGetIndexedHandle(
			IntPtr handle, 
			int index, 
			ref IntPtr nodehandle);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassListGetIndexedString(
			IntPtr handle, 
			int index, 
			System.Text.StringBuilder value, 
			ref int size);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassListGetIndexedBLOB(
			IntPtr handle, 
			int index, 
			[Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)] byte[] data, 
			ref int size);

		/// <summary>
		/// [In] with SizeParamIndex=3 means the array is only sent to native code, never copied
		/// back.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassListSetIndexedBLOB(
			IntPtr handle, 
			int index,
			[In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] byte[] data, 
			int size);

		/// <summary>
		/// certtype selects which part of the certificate store is counted.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassCertStoreCount(CertItemType certtype, ref int count);

		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassCertStoreGetHandle(
			CertItemType certtype, 
			int index, 
			ref IntPtr handle);

		/// <summary>
		/// Both the type and the child count are passed by reference and filled by native code.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassCertStoreGetInfo(
			IntPtr handle, 
			 ref CertItemType certtype, 
			 ref int countchilds);

		/// <summary>
		/// Together with the countchilds value from ePassCertStoreGetInfo, this walks children by
		/// enumeration index.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassCertStoreGetChild(IntPtr handle, int enumeration, ref IntPtr child);

		/// <summary>
		/// StdCall is stated explicitly for the callback. A delegate passed to
		/// ePassSetCustomInterface must stay referenced while native code may call it.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate ResultCode ePassCustomFunction(IntPtr ctx, IntPtr datahandle);

		/// <summary>
		/// ctx is passed through as a raw pointer. Nothing on this side interprets it.
		/// </summary>
		[DllImport("ePassApi3Native.dll")]
        public static extern ResultCode ePassSetCustomInterface(CustomInterfaceType type, ePassCustomFunction handle, IntPtr ctx);

		/// <summary>
		/// Runs no setup, so the DLL is loaded only when Preload is called.
		/// </summary>
		static ePassNative()
		{
		}

		/// <summary>
		/// Needs to run before the first extern call, so that the name lookup finds the module
		/// already loaded. Repeated calls return early through the loaded flag.
		/// </summary>
		public static void Preload()
		{
			EPassNativeResources.LoadDll();
		}

		/// <summary>
		/// Zero passes. Any other value, such as -5, is cast to the older Result enum and thrown
		/// even if no enum member has that value.
		/// </summary>
		public static void AssertApi2(int result)
		{
			if (result!=0)
				throw new Calrefen.EPass.EPassException((Calrefen.EPass.Types.Result)result);
		}

		/// <summary>
		/// Behaves like AssertApi2, but for the api3 ResultCode: a value of 0 returns and anything
		/// else throws an ePassException.
		/// </summary>
		public static void AssertApi3(Calrefen.ePass.Result result)
		{
			if ((int)result!=0)
				throw new ePassException(result);
		}

		/// <summary>
		/// Throws for every result, zero included, so it belongs only where the result has already
		/// been judged a failure.
		/// </summary>
		public static void AlertApi3(Calrefen.ePass.Result result)
		{
			throw new ePassException(result);
		}

	}
	/// <summary>
	/// Extracts the native libraries embedded in this assembly to a temporary folder and loads them,
	/// so that the P/Invoke calls of ePassNative find ePassApi3Native.dll.
	/// </summary>
	static class EPassNativeResources
	{
		/// <summary>
		/// Must match the name in the DllImport attributes, because the extracted copy keeps this
		/// file name when it is loaded.
		/// </summary>
		private const string ENTRY_DLL_NAME = "ePassApi3Native.dll";

		/// <summary>
		/// CharSet.Unicode selects the wide-character entry point, so temp paths with non-ANSI
		/// characters load correctly.
		/// </summary>
		[DllImport("kernel32", CharSet = CharSet.Unicode)]
		static extern IntPtr LoadLibrary(string lpLibFileName);

		/// <summary>
		/// Set only after a successful load. If extraction or loading throws, it stays false and
		/// the next call tries again.
		/// </summary>
		private static bool loaded;
		private static readonly object padlock = new object();

		/// <summary>
		/// The lock makes concurrent first calls in one process extract and load once. Later
		/// callers see loaded and return.
		/// </summary>
		internal static void LoadDll()
		{
			lock (padlock)
			{
				if (loaded)
					return;

				// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one. A 64-bit process
				// therefore uses arch "x64".
				bool is64Bit = IntPtr.Size == 8;
				string arch = is64Bit ? "x64" : "x86";
				// Putting the architecture and assembly version into the folder name means
				// different bitness or assembly versions never share extracted files. An example
				// is the temp path plus "epassapi3.x64." and the version.
				string targetDir = Path.Combine(Path.GetTempPath(), "epassapi3." + arch + "." + Assembly.GetExecutingAssembly().GetName().Version.ToString());
				// CreateDirectory does nothing when the folder exists, so a race with another
				// process creating it does not throw.
				if (!Directory.Exists(targetDir))
					Directory.CreateDirectory(targetDir);

				// The prefix needs the trailing dot, because the resource name is formed by plain
				// concatenation with the file name.
				ResourceExtractor extractor = new ResourceExtractor("Calrefen.EPass.Resources." + arch + ".", targetDir);
				// Throws an IOException if the resource is missing, the hash differs or
				// LoadLibrary fails. In each case loaded stays false.
				extractor.ExtractAndLoad(ENTRY_DLL_NAME);
				loaded = true;
			}
		}

		/// <summary>
		/// Holds the resource prefix and target folder. For each file it extracts, verifies and
		/// loads.
		/// </summary>
		private class ResourceExtractor
		{
			public string resourcePrefix;
			public string targetDir;

			public ResourceExtractor(string resourcePrefix, string targetDir)
			{
				this.resourcePrefix = resourcePrefix;
				this.targetDir = targetDir;
			}

			// targetname optional, if not specified target will have filename
			public void ExtractAndLoad(string filename, string targetname = null)
			{
				if (targetname == null)
					targetname = filename;
				// For example, prefix "Calrefen.EPass.Resources.x64." with file
				// "ePassApi3Native.dll" gives the full resource name looked up below.
				string resourceName = resourcePrefix + filename;
				string targetPath = Path.Combine(targetDir, targetname);

				string resourceHash;
				// This first stream is read only for hashing. It is read to its end, so the copy
				// below opens a new one.
				using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
				{
					if (resource == null)
						throw new IOException("Missing embedded library " + resourceName);
					resourceHash = Hash(resource);
				}

				using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
				{
					try
					{
						// File.Create truncates an existing file. A file that is open elsewhere
						// makes it throw, and the catch below ignores that.
						using (Stream target = File.Create(targetPath))
							resource.CopyTo(target);
					}
					catch (Exception)
					{
						// it probably exists already, maybe another program just wrote it.
						// The checksum comparison below covers this case.
					}
				}

				// Compare checksums while holding the file open with read-only sharing,
				// so it cannot be replaced until it has been loaded.
				using (FileStream fs = new FileStream(targetPath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					// Both hashes come from the same Hash method, so comparing strings is valid. A
					// partial or different file at targetPath stops the load here.
					if (Hash(fs) != resourceHash)
						throw new IOException("Failed loading library " + targetPath + ". Consistency check failed.");
					// LoadLibrary returns IntPtr.Zero on failure, and that becomes an IOException
					// naming the path.
					if (LoadLibrary(targetPath) == IntPtr.Zero)
						throw new IOException("LoadLibrary() failed on loading library " + targetPath);
				}
			}

			/// <summary>
			/// Returns upper-case hex without separators. For SHA-256's 32 bytes, BitConverter
			/// gives 95 characters with dashes, and removing the dashes leaves 64. The
			/// BufferedStream reads the source in 120000-byte chunks.
			/// </summary>
			private static string Hash(Stream stream)
			{
				using (SHA256 sha = SHA256.Create())
					return BitConverter.ToString(sha.ComputeHash(new BufferedStream(stream, 120000))).Replace("-", String.Empty);
			}
		}
	}
}
