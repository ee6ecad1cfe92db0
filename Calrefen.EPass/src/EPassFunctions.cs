/*
 * Forwards every call to the native travel-document library in ePassNative and turns each native
 * status code into an exception through Assert. Native out-pointers become managed strings, byte
 * arrays and result objects. Buffers returned with a handle are copied into managed arrays first
 * and then released with EPassFree. The only native values kept afterwards are the chip, SAM,
 * certificate and list references stored on Passport, SamCard and certificate objects. Parsers
 * such as GetMrz and GetImages read the raw data group through the Passport first, then pass those
 * bytes to a native decoder. InitializeFramework installs a logging callback whose target is held
 * in shared static state, and FinalizeFramework shuts the framework down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calrefen.ePassInternal;
using System.Runtime.InteropServices;
using Calrefen.EPass.Certificates;

namespace Calrefen.EPass
{
	/// <summary>
	/// Singleton front for the native calls; callers reach it through Instance, and most methods
	/// take a Passport, SamCard or certificate object whose Handle or Reference a previous call in
	/// this class filled in.
	/// </summary>
	internal class EPassFunctions
	{
		/// <summary>
		/// Holds the one object that Instance creates on first access; it is never reset
		/// afterwards.
		/// </summary>
		static EPassFunctions instance;
		/// <summary>
		/// Signature of the managed handler that receives each message the native library logs.
		/// </summary>
		public delegate void OnLogging(string message);
		/// <summary>
		/// Static, so the proxy below always forwards to whatever handler the most recent
		/// InitializeFramework stored; while it is null, native log messages are dropped.
		/// </summary>
		static OnLogging onLogging;

		/// <summary>
		/// Private, so only Instance can construct; Preload runs here so the native library is
		/// loaded before any other ePassNative entry point is used.
		/// </summary>
		EPassFunctions()
		{
			Calrefen.ePassInternal.ePassNative.Preload();
		}

		/// <summary>
		/// Kept in an instance field of the singleton so the delegate stays referenced for as long
		/// as the native side may call it. A delegate passed to native code that the garbage
		/// collector reclaimed would leave the library holding a dead function pointer.
		/// </summary>
		ePassNative.TLoggingCallback onLoggingProxy = 
		new ePassNative.TLoggingCallback((message) =>
		{
			// Null check is needed because InitializeFramework may be given a null handler, and
			// native logging can fire at any point after registration.
			if (onLogging != null)
			{
				onLogging(message);
			}
		});

		/// <summary>
		/// Central error gate: zero means success and returns silently; any other value throws
		/// EPassException carrying the code cast to Result. It must be called right after the
		/// failing native call so that the library's last error description still matches it.
		/// </summary>
		internal static void Assert(int result)
		{
			if (result != 0)
			{
				// Code 201 gets a fixed message and skips both error-text queries on the
				// singleton.
				if (result == 201)
				{
					throw new EPassException((Calrefen.EPass.Types.Result)result, "No supported device found.");
				}

				String error = Instance.GetErrorString(result);
				// Reads the library's description of the most recent failure, which is what the
				// message text is built from.
				String lastError = Instance.GetLastErrorMessage();
				// With result 7 and a last error of "timeout" this produces "Error code 7 /
				// timeout"; a null description pointer gives "Error code 7 / ".
				String message = "Error code " + result.ToString() + " / " + lastError; 
				
				

				throw new EPassException((Calrefen.EPass.Types.Result)result, message);
			}
		}



		/// <summary>
		/// Lazily creates the singleton on first use, which also triggers the native preload in the
		/// constructor.
		/// </summary>
		internal static EPassFunctions Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new EPassFunctions();
				}
				return instance;
			}
		}


		/// <summary>
		/// Asks the library for the text belonging to a status code; a null pointer becomes an
		/// empty string, and the pointer is read but not passed to EPassFree.
		/// </summary>
		string GetErrorString(int resultCode)
		{

			IntPtr ptr;
			ePassNative.EPassGetErrorString(resultCode, out ptr);
			return (ptr != IntPtr.Zero ? Marshal.PtrToStringAnsi(ptr) : ""); 
			
		}

		/// <summary>
		/// Reads the library's description of its last failure as ANSI text; like GetErrorString it
		/// does not free the returned pointer.
		/// </summary>
		string GetLastErrorMessage()
		{

			IntPtr ptr;
			ePassNative.EPassGetLastErrorDescription(out ptr);
			return (ptr != IntPtr.Zero ? Marshal.PtrToStringAnsi(ptr) : "");
			
		}

		/// <summary>
		/// Stores the handler before the native init so that messages logged during initialisation
		/// already reach it; the logging options are passed as their integer Value.
		/// </summary>
		internal void InitializeFramework(OnLogging logging, LoggingOptions loggingOptions, Calrefen.EPass.Types.ApiSettings settings)
		{
			onLogging = logging;
			//Set Logging callback
			Assert( ePassNative.EPassFrameworkInit(onLoggingProxy, (int)loggingOptions.Value, 0));
		}

		/// <summary>
		/// Shuts down the native framework; a non-zero status throws like every other call.
		/// </summary>
		internal void FinalizeFramework()
		{
			Assert(ePassNative.EPassFrameworkDestroy());
		}

		/// <summary>
		/// Switches on the RF field of the named reader; the reader name is one of the strings
		/// returned by GetPassportReaders.
		/// </summary>
		internal void ActivateAntenna(String reader)
		{
			Assert(ePassNative.EPassActivateAntenna(reader));
		}

		/// <summary>
		/// Counterpart of ActivateAntenna for the same reader name.
		/// </summary>
		internal void DeactivateAntenna(String reader)
		{
			Assert(ePassNative.EPassDeactivateAntenna(reader));
		}

		/// <summary>
		/// Sends raw APDU bytes to the named reader and returns the library's response as an ANSI
		/// string, empty when no response pointer comes back.
		/// </summary>
		internal String SendAPDU(String reader, byte[] apdu)
		{
			IntPtr ptr;
			Assert(ePassNative.EPassSendAPDU(reader, apdu, apdu.Length, out ptr));
			String result = (ptr != IntPtr.Zero ? Marshal.PtrToStringAnsi(ptr) : "");
			// The response pointer itself is handed to EPassFree once its text has been copied
			// into the managed string.
			Assert(ePassNative.EPassFree(ptr));
			return result;
		}

		
		/// <summary>
		/// Lists reader names. The native side returns a count, a block of char pointers, and a
		/// handle that owns the whole block. The names are copied out before the finally clause
		/// frees that handle, and a count of zero yields an empty array.
		/// </summary>
		internal String[] GetPassportReaders()
		{
			Int32 ReaderCount;
			IntPtr ReaderList;
			IntPtr Handle = IntPtr.Zero;
			String[] readers = new String[0];

			try
			{
				Assert(ePassNative.EPassGetPassportReaders(out ReaderCount, out ReaderList, out Handle));
				if (ReaderCount > 0)
				{
					// Copies ReaderCount pointer-sized entries; with a count of 2 this gives two
					// IntPtrs, each pointing at one zero-terminated name.
					IntPtr[] idp = new IntPtr[ReaderCount];
					Marshal.Copy(ReaderList, idp, 0, ReaderCount);
					
					readers = new String[ReaderCount];
					for (Int32 i = 0; i < ReaderCount; i++)
					{
							// A null entry becomes an empty string rather than being skipped, so
							// indices stay aligned with the native list.
							readers[i] =  (idp[i] != IntPtr.Zero ? Marshal.PtrToStringAnsi(idp[i]) : ""); 
					}

				}
				return readers;
			}
			finally
			{
				//Free Memory
				Assert(ePassNative.EPassFree(Handle));
			}
	}

		/// <summary>
		/// Releases any handle previously returned by the native library; the same EPassFree is
		/// used inline throughout this class.
		/// </summary>
		internal void Free(IntPtr Handle)
		{
				//Free Memory
				Assert(ePassNative.EPassFree(Handle));
		}


		/// <summary>
		/// Closes a chip handle opened by InitializePassport; the disconnect mode is passed as its
		/// integer value.
		/// </summary>
		internal void FreePassport(IntPtr Handle, Calrefen.EPass.Types.DisconnectMode disconnectMode)
		{
			Assert(ePassNative.EPassFreePassport(Handle, (int)disconnectMode));
		}
		
		/// <summary>
		/// Releases a SAM handle opened by InitializeSAMCard.
		/// </summary>
		internal void FreeSAMCard(IntPtr Handle)
		{
			Assert(ePassNative.EPassFreeSAMCard(Handle));
		}

		/// <summary>
		/// Lists the chips present on one reader as unopened Passport objects. The identifiers are
		/// copied inside the try block, so the native block is freed before any Passport is built.
		/// When the count is zero the method returns an empty array, and the finally clause still
		/// runs.
		/// </summary>
		internal Passport[] GetPassports(String Reader, Calrefen.EPass.Types.ShareMode Mode, Boolean UseShortIdentifiers)
		{
			Int32 PassportCount;
			IntPtr PassportIdList;
			IntPtr Handle = IntPtr.Zero;

			String[] passportIdList = null;

			try
			{
				// The boolean choice of short identifiers is passed to the native call as 1 or 0.
				Assert(ePassNative.EPassGetPassports(Reader, 
														(int)Mode, 
														(UseShortIdentifiers ? 1 : 0), 
														out PassportCount, 
														out PassportIdList, 
														out Handle));
				if (PassportCount > 0)
				{
					IntPtr[] idp = new IntPtr[PassportCount];
					Marshal.Copy(PassportIdList, idp, 0, PassportCount);
					
					passportIdList = new String[PassportCount];
					for (Int32 i = 0; i < PassportCount; i++)
					{
						passportIdList[i] = (idp[i] != IntPtr.Zero ? Marshal.PtrToStringAnsi(idp[i]) : ""); 
					}

				}
				else return new Passport[] { };
			}
			finally
			{
				//Free Memory
				Assert(ePassNative.EPassFree(Handle));
			}

			// Each Passport starts with only an identifier and a reader name; it has no native
			// handle until InitializePassport is called on it.
			Passport[] Passports = new Passport[passportIdList.Length];
			for (int i = 0; i < Passports.Length; i++)
				Passports[i] = new Passport(passportIdList[i], Reader);
			
			return Passports;
		}




		/// <summary>
		/// LocalStorage installs the library's local store for passive authentication, while
		/// Disabled and every other value clear the passive authentication interface.
		/// </summary>
		internal void SetPassiveAuthenticationMode(Calrefen.EPass.Types.PassiveAuthenticationMode Mode)
		{
			if (Mode == Calrefen.EPass.Types.PassiveAuthenticationMode.LocalStorage)
			{
				Assert(ePassNative.EPassInitPassiveAuthenticationLocalStorage());
			}
			else if (Mode == Calrefen.EPass.Types.PassiveAuthenticationMode.Disabled)
			{
				Assert(ePassNative.EPassClearPassiveAuthenticationInterface());

			}
			else
			{
				Assert(ePassNative.EPassClearPassiveAuthenticationInterface());
			}
		}


		/// <summary>
		/// Same pattern for terminal authentication: only LocalStorage installs a store, and all
		/// other modes clear the interface.
		/// </summary>
		internal void SetTerminalAuthenticationMode(Calrefen.EPass.Types.TerminalAuthenticationMode Mode)
		{
			if (Mode == Calrefen.EPass.Types.TerminalAuthenticationMode.LocalStorage)
			{
				Assert(ePassNative.EPassInitTerminalAuthenticationLocalStorage());
			}
			else if (Mode == Calrefen.EPass.Types.TerminalAuthenticationMode.Disabled)
			{
				Assert(ePassNative.EPassClearTerminalAuthenticationInterface());
			}
			else
			{
				Assert(ePassNative.EPassClearTerminalAuthenticationInterface());
			}
		}



		/// <summary>
		/// Opens the chip named by Passport.Identifier with the passport's ShareMode and stores the
		/// resulting handle on the Passport; every later per-chip method reads passport.Handle, so
		/// this must come first.
		/// </summary>
		internal void InitializePassport(Passport Passport)
		{
			IntPtr Handle;
			Assert(ePassNative.EPassInitPassport(Passport.Identifier, (int)Passport.ShareMode, 1, out Handle));
			Passport.Handle = Handle;
		}


		/// <summary>
		/// Opens the SAM card in the given reader and stores its handle on the SamCard for
		/// PerformEIDSAMAuthentication and FreeSAMCard.
		/// </summary>
		internal void InitializeSAMCard(SamCard samcard)
		{
			IntPtr Handle;
			Assert(ePassNative.EPassInitSAMCard(samcard.ReaderName, out Handle));
			samcard.Handle = Handle;
		}

		/// <summary>
		/// Returns the chip's ATR as ANSI text, empty when the pointer is null; the pointer is not
		/// passed to EPassFree here.
		/// </summary>
		internal String GetATR(Passport passport)
		{
			IntPtr Atr = IntPtr.Zero;
			Assert(ePassNative.EPassGetATR(passport.Handle, out Atr));
			return (Atr != IntPtr.Zero ? Marshal.PtrToStringAnsi(Atr) : ""); 
			
		}

		/// <summary>
		/// Reads the APDU size limit currently set for this chip handle.
		/// </summary>
		internal Int32 GetMaxAPDUSize(Passport passport)
		{
			Int32 size = 0;
			Assert(ePassNative.EPassGetMaxAPDUSize(passport.Handle, out size));
			return size;
		}

		/// <summary>
		/// Sets the APDU size limit for this chip handle; the value is passed through unchecked.
		/// </summary>
		internal void SetMaxAPDUSize(Passport passport, Int32 size)
		{
			Assert(ePassNative.EPassSetMaxAPDUSize(passport.Handle, size));
		}

		
		/// <summary>
		/// Decodes chip capabilities: the EAC version and access protocol are cast straight to
		/// their enums, and the flag word carries one capability per bit.
		/// </summary>
		internal PassportInformation GetPassportInformation(Passport passport)
		{
			Int32 flag;
			Int32 AccessProtocol;
			Int32 eacVersion;
			IntPtr otherInformationPointer;

			Assert(ePassNative.EPassGetPassportInfo(passport.Handle, 
													out flag, 
													out eacVersion, 
													out AccessProtocol, 
													out otherInformationPointer));

			Calrefen.EPass.Types.EacVersion eacVersionEnum = (Calrefen.EPass.Types.EacVersion)eacVersion;
			Calrefen.EPass.Types.AccessProtocol accessProtocolEnum = (Calrefen.EPass.Types.AccessProtocol)AccessProtocol;
			// Bit 0 marks passive authentication and bit 1 marks chip authentication; a flag of 3
			// sets both, and a flag of 2 sets only chip authentication.
			var passiveAuthenticationSupported = (flag & 1) == 1;
			var chipAuthenticationSupported = (flag & 2) == 2;
			Calrefen.EPass.Types.PassportFlags passFlags = new Calrefen.EPass.Types.PassportFlags(passiveAuthenticationSupported, chipAuthenticationSupported);


			PassportInformation info = new PassportInformation(eacVersionEnum, accessProtocolEnum, passFlags);

			// The extra information block is released without being read; only the flags and enum
			// values are kept.
			Assert(ePassNative.EPassFree(otherInformationPointer));

			return info;
		}



		/// <summary>
		/// Runs active authentication on the open chip; a failed protocol surfaces as an
		/// EPassException from Assert rather than as a return value.
		/// </summary>
		internal void PerformActiveAuthentication(Passport passport)
		{
			Assert(ePassNative.EPassPerformActiveAuthentication(passport.Handle));
		}


		/// <summary>
		/// Runs terminal authentication on the open chip, using whatever interface
		/// SetTerminalAuthenticationMode installed.
		/// </summary>
		internal void PerformTerminalAuthentication(Passport passport)
		{
			Assert(ePassNative.EPassPerformTerminalAuthentication(passport.Handle));
		}


		/// <summary>
		/// Runs chip authentication on the open chip; failure throws through Assert.
		/// </summary>
		internal void PerformChipAuthentication(Passport passport)
		{
			Assert(ePassNative.EPassPerformChipAuthentication(passport.Handle));
		}

		/// <summary>
		/// Performs BAC access control with the given secret string on the open chip handle.
		/// </summary>
		internal void PerformBacAuthentication(Passport passport, String secret)
		{
			Assert(ePassNative.EPassPerformBac(passport.Handle, secret));
		}


		/// <summary>
		/// Performs PACE with the given secret; the secret type tells the library how to interpret
		/// the string and is passed as its integer value.
		/// </summary>
		internal void PerformPaceAuthentication(Passport passport, String secret, Calrefen.EPass.Types.SecretType secretType)
		{
			Assert(ePassNative.EPassPerformPace(passport.Handle, secret, (int)secretType));
		}


		/// <summary>
		/// Performs BAP with the given secret; the euIdl flag is passed straight to the native
		/// call.
		/// </summary>
		internal void PerformBapAuthentication(Passport passport, String secret, Boolean euIdl)
		{
			Assert(ePassNative.EPassPerformBap(passport.Handle, secret, euIdl));
		}


		/// <summary>
		/// Runs the EIDSAM protocol between an opened SAM card and an opened chip, so both handles
		/// must already be initialised.
		/// </summary>
		internal void PerformEIDSAMAuthentication(SamCard samcard, Passport passport)
		{
			Assert(ePassNative.EPassPerformEIDSAM(samcard.Handle, passport.Handle));
		}


		/// <summary>
		/// Turns the native bit mask for a file into a list of data-group numbers, where bit i set
		/// means group i is present. A mask of 10 (binary 1010) gives [1, 3], and a mask of 0 gives
		/// an empty array without scanning.
		/// </summary>
		internal Int32[] GetDataGroups(Passport passport, Calrefen.EPass.Types.FileType file)
		{
			Int32 dataGroupsFlag;
			Assert(ePassNative.EPassGetDatagroups(passport.Handle, (Int32)file, out dataGroupsFlag));

			if (dataGroupsFlag == 0)
			{
				return new Int32[0];
			}
			else
			{
				var groups = new List<Int32>();
				for (int i = 0; i < 50; i++)
				{
					int tmp;
					// Builds the mask 2^i for bit i, with bit 0 handled as the literal 1.
					if (i > 0)
						tmp = (int)Math.Pow(2, i);
					else
						tmp = 1;

					if ((dataGroupsFlag & tmp) == tmp)
						groups.Add(i);
				}


				// A non-zero mask that matched no bit in the scanned range is treated as a failure
				// and throws FunctionFailed rather than returning an empty array.
				if (groups.Count > 0)
				{
					int[] result = new int[groups.Count];
					for (int i = 0; i < groups.Count; i++)
						result[i] = groups[i];

					return result;
				}
				else
				{
					throw new EPassException(Calrefen.EPass.Types.Result.FunctionFailed, "No datagroups available or an error occurred!");
				}
			}
		}

		

		/// <summary>
		/// Returns the native boolean directly with no status check, so a failure inside the
		/// library shows up as false rather than as an exception.
		/// </summary>
		internal Boolean CompareEFIndex(Passport passport)
		{
			return ePassNative.EPassCompareEFIndex(passport.Handle);
		}


		/// <summary>
		/// Compares the given MRZ string with the chip's data and returns the native boolean
		/// directly, without going through Assert.
		/// </summary>
		internal Boolean CompareMRZ(Passport passport, String mrz)
		{
			return ePassNative.EPassCompareMRZ(passport.Handle, mrz);
		}


		/// <summary>
		/// Reads one data group. The library returns a length, a data pointer and a handle that
		/// owns the buffer, so the bytes are copied into a managed array before that handle is
		/// freed.
		/// </summary>
		internal Byte[] ReadDataGroup(Passport passport, Int32 datagroup)
		{
			int length;
			IntPtr Datagroup;
			IntPtr Handle = IntPtr.Zero;
			Assert(ePassNative.EPassGetDatagroup(passport.Handle, datagroup, out length, out Datagroup, out Handle));

			byte[] result = new byte[length];
			Marshal.Copy(Datagroup, result, 0, length);
			Assert(ePassNative.EPassFree(Handle));
			return result;

		}


		/// <summary>
		/// Same copy-then-free pattern as ReadDataGroup, but the file is selected by FileType
		/// instead of by group number.
		/// </summary>
		internal Byte[] ReadFile(Passport passport, Calrefen.EPass.Types.FileType file)
		{
			int length;
			IntPtr FileData;
			IntPtr Handle = IntPtr.Zero;
			Assert(ePassNative.EPassGetFile(passport.Handle, (int)file, out length, out FileData, out Handle));

			byte[] result = new byte[length];
			Marshal.Copy(FileData, result, 0, length);
			Assert(ePassNative.EPassFree(Handle));
			return result;
		}

				 
		/// <summary>
		/// Fetches the raw group through the Passport and lets the native decoder extract the MRZ
		/// text, which is copied before the decoder's handle is released.
		/// </summary>
		internal String GetMrz(Passport passport, Int32 datagroupNumber)
		{
			var dg = passport.ReadDatagroup(datagroupNumber);

			IntPtr MRZData;
			IntPtr Handle = IntPtr.Zero;
			Assert(ePassNative.EPassGetMRZ(dg.Length, dg, out MRZData, out Handle));

			String result = (MRZData != IntPtr.Zero ? Marshal.PtrToStringAnsi(MRZData) : "");
			Assert(ePassNative.EPassFree(Handle));
			return result;
		}


		/// <summary>
		/// Decodes the images in a data group. The first image comes back in the initial call's out
		/// parameters, and further images are fetched by index through the returned handle. Every
		/// image is copied into managed memory before that handle is freed at the end. A count of
		/// zero returns an empty array, and the handle is still freed.
		/// </summary>
		internal BiometricImage[] GetImages(Passport passport, Int32 datagroupNumber)
		{
			var dg = passport.ReadDatagroup(datagroupNumber);

			IntPtr Handle = IntPtr.Zero;
			IntPtr timestampData;
			IntPtr imageDataPointer;
			int imagesCount;
			int imageformat, imageLength, subtype;
			Assert(ePassNative.EPassGetImage(dg.Length, dg, out imagesCount, out imageDataPointer, out imageLength,
				out imageformat, out subtype, out timestampData, out Handle));
			var images = new List<BiometricImage>();
			if (imagesCount > 0)
			{
				var format = (Types.ImageFormat)imageformat;
				String ts;
				if (timestampData != IntPtr.Zero)
				{
					ts = (timestampData != IntPtr.Zero ? Marshal.PtrToStringAnsi(timestampData) : ""); 
				}
				else
				{
					ts = "";
				}

				// A reported image with no data pointer or no positive length is rejected as a
				// decoding failure.
				if (imageDataPointer == IntPtr.Zero || imageLength <= 0)
				{
					ePassNative.EPassFree(Handle);
					throw new EPassException(Types.Result.DecodingFailed, "No image data available!");
				}
				else
				{
					byte[] bdata = new byte[imageLength];
					Marshal.Copy(imageDataPointer, bdata, 0, imageLength);
					images.Add(new BiometricImage(bdata, format, subtype, ts));
				}

				if (imagesCount > 1)
				{
					// Starts at 1 because index 0 was returned by the first call; with a count of
					// 3 this loop fetches indices 1 and 2.
					for (int i = 1; i < imagesCount; i++)
					{
						IntPtr tsD = IntPtr.Zero;
						IntPtr HImage = IntPtr.Zero;
						int ifor, Ilength, Isubtype;
						int result = ePassNative.EPassGetAdditionalImage(Handle, i, out HImage,
							out Ilength, out ifor, out Isubtype, out tsD);
						Assert(result);
						format = (Types.ImageFormat)ifor;
						if (timestampData != IntPtr.Zero)
						{
							ts = (tsD != IntPtr.Zero ? Marshal.PtrToStringAnsi(tsD) : ""); 
						}
						else
						{
							ts = "";
						}
						// Each additional image must come with a data pointer and a positive
						// length; otherwise InvalidReference is thrown.
						if (HImage == IntPtr.Zero || Ilength <= 0)
						{
							ePassNative.EPassFree(Handle);
							throw new EPassException(Types.Result.InvalidReference,
								"Invalid reference. Pointer to data is null");
						}
						byte[] imageData = new byte[Ilength];
						Marshal.Copy(HImage, imageData, 0, Ilength);
						images.Add(new BiometricImage(imageData, format, Isubtype, ts));
					}
				}
			}
			// Copies the list into an array in decode order, so index 0 is always the first image
			// the library reported.
			BiometricImage[] ret = new BiometricImage[images.Count];
			for (int x = 0; x < images.Count; x++ )
			{
				ret[x] = images[x];
			}
			Assert(ePassNative.EPassFree(Handle));
			return ret;
		}

		/// <summary>
		/// Same two-stage flow as GetImages, but through the driving-licence decoders
		/// EPassGetIDLImages and EPassGetAdditionalIDLImage.
		/// </summary>
		internal BiometricImage[] GetIDLImages(Passport passport, Int32 datagroupNumber)
		{
			var dg = passport.ReadDatagroup(datagroupNumber);

			IntPtr Handle = IntPtr.Zero;
			IntPtr timestampData;
			IntPtr imageDataPointer;
			int imagesCount;
			int imageformat, imageLength, subtype;
			Assert(ePassNative.EPassGetIDLImages(dg.Length, dg, out imagesCount, out imageDataPointer, out imageLength,
				out imageformat, out subtype, out timestampData, out Handle));
			var images = new List<BiometricImage>();
			if (imagesCount > 0)
			{
				var format = (Types.ImageFormat)imageformat;
				String ts;
				if (timestampData != IntPtr.Zero)
				{
					ts = (timestampData != IntPtr.Zero ? Marshal.PtrToStringAnsi(timestampData) : ""); 
				}
				else
				{
					ts = "";
				}

				if (imageDataPointer == IntPtr.Zero || imageLength <= 0)
				{
					ePassNative.EPassFree(Handle);
					throw new EPassException(Types.Result.DecodingFailed, "No image data available!");
				}
				else
				{
					byte[] bdata = new byte[imageLength];
					Marshal.Copy(imageDataPointer, bdata, 0, imageLength);
					images.Add(new BiometricImage(bdata, format, subtype, ts));
				}

				if (imagesCount > 1)
				{
					for (int i = 1; i < imagesCount; i++)
					{
						IntPtr tsD = IntPtr.Zero;
						IntPtr HImage = IntPtr.Zero;
						int ifor, Ilength, Isubtype;
						int result = ePassNative.EPassGetAdditionalIDLImage(Handle, i, out HImage,
							out Ilength, out ifor, out Isubtype, out tsD);
						Assert(result);
						format = (Types.ImageFormat)ifor;
						if (timestampData != IntPtr.Zero)
						{
							ts = (tsD != IntPtr.Zero ? Marshal.PtrToStringAnsi(tsD) : ""); 
						}
						else
						{
							ts = "";
						}
						if (HImage == IntPtr.Zero || Ilength <= 0)
						{
							ePassNative.EPassFree(Handle);
							throw new EPassException(Types.Result.InvalidReference,
								"Invalid reference. Pointer to data is null");
						}
						byte[] imageData = new byte[Ilength];
						Marshal.Copy(HImage, imageData, 0, Ilength);
						images.Add(new BiometricImage(imageData, format, Isubtype, ts));
					}
				}
			}
			BiometricImage[] ret = new BiometricImage[images.Count];
			for (int x = 0; x < images.Count; x++)
			{
				ret[x] = images[x];
			}
			Assert(ePassNative.EPassFree(Handle));
			return ret;
		}

		/// <summary>
		/// Converts image bytes from the source format to the target format. The result keeps the
		/// source's Subtype and Timestamp, and a non-positive result length returns null instead of
		/// an image.
		/// </summary>
		internal BiometricImage ConvertImage(BiometricImage source, Calrefen.EPass.Types.ImageFormat targetFormat)
		{
			int resultLength;
			IntPtr imageData;
			IntPtr Handle = IntPtr.Zero;
			Assert(ePassNative.EPassConvertImage((int)source.Format, source.Data.Length, source.Data, (int)targetFormat, out resultLength, out imageData, out Handle));
			
			if (resultLength <= 0)
			{
				ePassNative.EPassFree(Handle);
				return null;
			}

			byte[] data = new byte[resultLength];
			Marshal.Copy(imageData, data, 0, resultLength);

			BiometricImage result = new BiometricImage(data, targetFormat, source.Subtype, source.Timestamp);

			ePassNative.EPassFree(Handle);

			
			return result;
		}

		/// <summary>
		/// Parses raw personal-detail bytes. Each string pointer is read as zero-terminated ANSI
		/// text with null mapped to empty, and the reported lengths are not used for the strings.
		/// The finally clause releases any handle the call set, including when Assert throws.
		/// </summary>
		internal Calrefen.EPass.Types.PersonalDetails GetAdditionalPersonalDetails(Byte[] rawData)
		{
			IntPtr Handle = IntPtr.Zero;

			try
			{
				Assert(ePassNative.EPassGetAdditionalPersonalDetails(

					rawData.Length,
					rawData,

					out int nameLength,
					out IntPtr pNameData,

					out int additionalOtherNamesCount,
					out IntPtr pAdditionalOtherNamesData,
					out int additionalOtherNamesLength,

					out int detail1Length,
					out IntPtr pDetail1Data,

					out int detail2Length,
					out IntPtr pDetail2Data,

					out int detail3Length,
					out IntPtr pDetail3Data,

					out int detail4Length,
					out IntPtr pDetail4Data,

					out int detail5Length,
					out IntPtr pDetail5Data,

					out int detail6Length,
					out IntPtr pDetail6Data,

					out int detail7Length,
					out IntPtr pDetail7Data,

					out int detail8Length,
					out IntPtr pDetail8Data,

					out int detail9Length,
					out IntPtr pDetail9Data,

					out int detail10Length,
					out IntPtr pDetail10Data,

					out int detail11Length,
					out IntPtr pDetail11Data,

					out int referenceLength,
					out IntPtr pReferenceData,

					out Handle
				));

				var name = pNameData != IntPtr.Zero ? Marshal.PtrToStringAnsi(pNameData) : "";
				var detail1 = pDetail1Data != IntPtr.Zero ? Marshal.PtrToStringAnsi(pDetail1Data) : "";
				var detail2 = pDetail2Data != IntPtr.Zero ? Marshal.PtrToStringAnsi(pDetail2Data) : "";
				var detail3 = pDetail3Data != IntPtr.Zero ? Marshal.PtrToStringAnsi(pDetail3Data) : "";
				var detail4 = pDetail4Data != IntPtr.Zero ? Marshal.PtrToStringAnsi(pDetail4Data) : "";
				var detail5 = pDetail5Data != IntPtr.Zero ? Marshal.PtrToStringAnsi(pDetail5Data) : "";
				var detail6 = pDetail6Data != IntPtr.Zero ? Marshal.PtrToStringAnsi(pDetail6Data) : "";
				var detail7 = pDetail7Data != IntPtr.Zero ? Marshal.PtrToStringAnsi(pDetail7Data) : "";
				var detail8 = pDetail8Data != IntPtr.Zero ? Marshal.PtrToStringAnsi(pDetail8Data) : "";
				var detail9 = pDetail9Data != IntPtr.Zero ? Marshal.PtrToStringAnsi(pDetail9Data) : "";
				var detail10 = pDetail10Data != IntPtr.Zero ? Marshal.PtrToStringAnsi(pDetail10Data) : "";
				var detail11 = pDetail11Data != IntPtr.Zero ? Marshal.PtrToStringAnsi(pDetail11Data) : "";

				// Stays null when no reference bytes are reported, so callers must treat null, not
				// an empty array, as "absent".
				byte[] reference = null;
				if (referenceLength > 0)
				{
					reference = new byte[referenceLength];
					Marshal.Copy(pReferenceData, reference, 0, referenceLength);
				}

				// Also null rather than empty when the count is zero; a count of 2 copies two char
				// pointers and converts each one.
				string[] additionalOtherNames = null;
				if (additionalOtherNamesCount > 0)
				{
					IntPtr[] idp = new IntPtr[additionalOtherNamesCount];
					Marshal.Copy(pAdditionalOtherNamesData, idp, 0, additionalOtherNamesCount);

					additionalOtherNames = new String[additionalOtherNamesCount];
					for (int i = 0; i < additionalOtherNamesCount; i++)
					{
						additionalOtherNames[i] = (idp[i] != IntPtr.Zero ? Marshal.PtrToStringAnsi(idp[i]) : "");
					}
				}


				Calrefen.EPass.Types.PersonalDetails result = new Calrefen.EPass.Types.PersonalDetails(
					name,
					additionalOtherNames,
					detail1,
					detail2,
					detail3,
					detail4,
					detail5,
					detail6,
					detail7,
					detail8,
					detail9,
					detail10,
					detail11,
					reference
				);

				return result;

			}
			finally
			{
				if (Handle != IntPtr.Zero)
					ePassNative.EPassFree(Handle);
			}
		}

		/// <summary>
		/// Parses raw document-detail bytes. Text fields become strings with null mapped to empty,
		/// the document-type identifiers in ASN and OID form are copied as raw bytes, and the state
		/// or province entries become a string array. The handle is freed in finally.
		/// </summary>
		internal Calrefen.EPass.Types.DocumentDetails GetAdditionalDocumentDetails(Byte[] rawData)
		{
			IntPtr Handle = IntPtr.Zero;

			try
			{
				Assert(ePassNative.EPassGetAdditionalDocumentDetails(
					rawData.Length,
					rawData,

					out int placeOfIssueLength,
					out IntPtr placeOfIssue,

					out int issuingAuthorityOrganizationNameLength,
					out IntPtr issuingAuthorityOrganizationNameData,

					out int issuingAuthorityStateOrProvinceCount,
					out IntPtr pIssuingAuthorityStateOrProvinceData,

					out int issuingAuthorityAddressCount,
					out int issuingAuthorityAddressLength,
					out IntPtr issuingAuthorityAddressData,

					out int issuingAuthorityCountryOrOrganizationLength,
					out IntPtr issuingAuthorityCountryOrOrganizationData,

					out int countDocumentTypeIdentifierASN,
					out IntPtr pDocumentTypeIdentifierASN,


					out int countDocumentTypeIdentifierOID,
					out IntPtr pDocumentTypeIdentifierOID,

					out int documentTypeIdentifierURILength,
					out IntPtr documentTypeIdentifierURIData,

					out int documentTypeIdentifierTextLength,
					out IntPtr documentTypeIdentifierText,
					out Handle));
				

				// Null when the count is zero; otherwise the pointer table is copied first and
				// each entry converted, with null entries becoming empty strings.
				string[] issuingAuthorityStateOrProvinceData = null;
				if (issuingAuthorityStateOrProvinceCount > 0)
				{
					IntPtr[] idp = new IntPtr[issuingAuthorityStateOrProvinceCount];
					Marshal.Copy(pIssuingAuthorityStateOrProvinceData, idp, 0, issuingAuthorityStateOrProvinceCount);

					issuingAuthorityStateOrProvinceData = new String[issuingAuthorityStateOrProvinceCount];
					for (int i = 0; i < issuingAuthorityStateOrProvinceCount; i++)
					{
						issuingAuthorityStateOrProvinceData[i] = (idp[i] != IntPtr.Zero ? Marshal.PtrToStringAnsi(idp[i]) : "");
					}
				}

				byte[] dtiASNData = null;
				byte[] dtiOIDData = null;
				// These counts are byte counts, so 12 means twelve bytes are copied; a zero count
				// leaves the array null.
				if (countDocumentTypeIdentifierASN > 0)
				{
					dtiASNData = new byte[countDocumentTypeIdentifierASN];
					Marshal.Copy(pDocumentTypeIdentifierASN, dtiASNData, 0, countDocumentTypeIdentifierASN);
				}
				if (countDocumentTypeIdentifierOID > 0)
				{
					dtiOIDData = new byte[countDocumentTypeIdentifierOID];
					Marshal.Copy(pDocumentTypeIdentifierOID, dtiOIDData, 0, countDocumentTypeIdentifierOID);
				}

				Calrefen.EPass.Types.DocumentDetails result = new Calrefen.EPass.Types.DocumentDetails(
					placeOfIssue != IntPtr.Zero ? Marshal.PtrToStringAnsi(placeOfIssue) : "",
					issuingAuthorityOrganizationNameData != IntPtr.Zero ? Marshal.PtrToStringAnsi(issuingAuthorityOrganizationNameData) : "",
					issuingAuthorityStateOrProvinceData,
					issuingAuthorityAddressData != IntPtr.Zero ? Marshal.PtrToStringAnsi(issuingAuthorityAddressData) : "",
					issuingAuthorityCountryOrOrganizationData != IntPtr.Zero ? Marshal.PtrToStringAnsi(issuingAuthorityCountryOrOrganizationData) : "",
					dtiASNData,
					dtiOIDData,
					documentTypeIdentifierURIData != IntPtr.Zero ? Marshal.PtrToStringAnsi(documentTypeIdentifierURIData) : "",
					documentTypeIdentifierText != IntPtr.Zero ? Marshal.PtrToStringAnsi(documentTypeIdentifierText) : ""
				);

				return result;

			}
			finally
			{
				if (Handle != IntPtr.Zero)
					ePassNative.EPassFree(Handle);
			}
		}


		/// <summary>
		/// Parses mandatory driving-licence text elements, including the list of family members.
		/// Every field, the OID included, is read as ANSI text, and the handle is released in
		/// finally.
		/// </summary>
		internal Calrefen.EPass.Types.IDLTextElements GetIDLMandatoryTextElements(Byte[] rawData)
		{

			IntPtr Handle = IntPtr.Zero;

			try
			{
				Assert(ePassNative.EPassGetIDLMandatoryTextElements(
					rawData.Length,
					rawData,

					out int primaryBiometricApplicationIdentifierIDLength,

					out IntPtr primaryBiometricApplicationIdentifierIDLData,

					out int primaryBiometricApplicationIdentifierMRZLength,

					out IntPtr primaryBiometricApplicationIdentifierMRZData,

					out int primaryBiometricApplicationIdentifierTypeLength,

					out IntPtr primaryBiometricApplicationIdentifierType,

					out int primaryApplicationUsageExtensionQualifierLength,

					out IntPtr primaryApplicationUsageExtensionQualifier,

					out int primaryApplicationUsageExtensionTextLength,

					out IntPtr primaryApplicationUsageExtensionText,

					out int primaryApplicationUsageExtensionURILength,

					out IntPtr primaryApplicationUsageExtensionURI,

					out int primaryApplicationUsageExtensionsOIDLength,

					out IntPtr primaryApplicationUsageExtensionsOIDData,

					out int primaryApplicationUsageExtensionTerminalTypeLength,

					out IntPtr primaryApplicationUsageExtensionTerminalType,

					out int countMemberOfFamily,

					out IntPtr memberOfFamilyData,

					out int multipleImageIndicator,

					out Handle
				));



				// Family members become a string array only when the count is positive; otherwise
				// null is passed on.
				String[] memberOfFamily = null;
				if (countMemberOfFamily > 0)
				{
					IntPtr[] idp = new IntPtr[countMemberOfFamily];
					Marshal.Copy(memberOfFamilyData, idp, 0, countMemberOfFamily);

					memberOfFamily = new String[countMemberOfFamily];
					for (int i = 0; i < countMemberOfFamily; i++)
					{
						memberOfFamily[i] = (idp[i] != IntPtr.Zero ? Marshal.PtrToStringAnsi(idp[i]) : "");
					}
				}



				Calrefen.EPass.Types.IDLTextElements result = new Calrefen.EPass.Types.IDLTextElements(
						primaryBiometricApplicationIdentifierIDLData != IntPtr.Zero ? Marshal.PtrToStringAnsi(primaryBiometricApplicationIdentifierIDLData) : "",
						primaryBiometricApplicationIdentifierMRZData != IntPtr.Zero ? Marshal.PtrToStringAnsi(primaryBiometricApplicationIdentifierMRZData) : "",
						primaryBiometricApplicationIdentifierType != IntPtr.Zero ? Marshal.PtrToStringAnsi(primaryBiometricApplicationIdentifierType) : "",
						primaryApplicationUsageExtensionQualifier != IntPtr.Zero ? Marshal.PtrToStringAnsi(primaryApplicationUsageExtensionQualifier) : "",
						primaryApplicationUsageExtensionText != IntPtr.Zero ? Marshal.PtrToStringAnsi(primaryApplicationUsageExtensionText) : "",
						primaryApplicationUsageExtensionURI != IntPtr.Zero ? Marshal.PtrToStringAnsi(primaryApplicationUsageExtensionURI) : "",
						primaryApplicationUsageExtensionsOIDData != IntPtr.Zero ? Marshal.PtrToStringAnsi(primaryApplicationUsageExtensionsOIDData) : "",
						primaryApplicationUsageExtensionTerminalType != IntPtr.Zero ? Marshal.PtrToStringAnsi(primaryApplicationUsageExtensionTerminalType) : "",
						memberOfFamily
				);

				return result;

			}
			finally
			{
				if (Handle != IntPtr.Zero)
					ePassNative.EPassFree(Handle);
			}
		}


		/// <summary>
		/// Reads a zero-terminated UTF-8 string: it counts bytes up to the first zero, copies them,
		/// and decodes them as UTF-8 instead of the ANSI code page. For the bytes C3 A9 00 the
		/// length is 2 and the result is "é". The pointer must not be null, which is why callers
		/// check it first.
		/// </summary>
		private static string StringFromNativeUtf8(IntPtr nativeUtf8)
		{
			int len = 0;
			while (Marshal.ReadByte(nativeUtf8, len) != 0) ++len;
			byte[] buffer = new byte[len];
			Marshal.Copy(nativeUtf8, buffer, 0, buffer.Length);
			return Encoding.UTF8.GetString(buffer);
		}


		/// <summary>
		/// Like the other parsers, but every field here is decoded as UTF-8 through
		/// StringFromNativeUtf8 rather than as ANSI; null pointers become empty strings, and the
		/// handle is freed in finally.
		/// </summary>
		internal Calrefen.EPass.Types.EIDSamPersonalDetails GetEIDSamPersonalElements(Byte[] rawData)
		{
			IntPtr Handle = IntPtr.Zero;

			try
			{
				Assert(ePassNative.EPassGetEIDSAMPersonalDetails(
					rawData.Length,
					rawData,

					out int documentTokenLength,
					out IntPtr documentToken,

					out int PrefixNameLength,
					out IntPtr prefixName,

					out int titleLength,
					out IntPtr title,

					out int affiliationLength,
					out IntPtr affiliation,

					out int pseudonymLength,
					out IntPtr pseudonym,

					out int postNominalLength,
					out IntPtr postNominal,

					out int officialTitleLength,
					out IntPtr officialTitle,

					out int singleNameLength,
					out IntPtr singleName,

					out int iDLength,
					out IntPtr iD,

					out Handle));

				Calrefen.EPass.Types.EIDSamPersonalDetails result = new Calrefen.EPass.Types.EIDSamPersonalDetails(
					documentToken != IntPtr.Zero ? StringFromNativeUtf8(documentToken) : "",
					prefixName != IntPtr.Zero ? StringFromNativeUtf8(prefixName) : "",
					title != IntPtr.Zero ? StringFromNativeUtf8(title) : "",
					affiliation != IntPtr.Zero ? StringFromNativeUtf8(affiliation) : "",
					pseudonym != IntPtr.Zero ? StringFromNativeUtf8(pseudonym) : "",
					postNominal != IntPtr.Zero ? StringFromNativeUtf8(postNominal) : "",
					officialTitle != IntPtr.Zero ? StringFromNativeUtf8(officialTitle) : "",
					singleName != IntPtr.Zero ? StringFromNativeUtf8(singleName) : "",
					iD != IntPtr.Zero ? StringFromNativeUtf8(iD) : ""
				);

				return result;

			}
			finally
			{
				if (Handle != IntPtr.Zero)
					ePassNative.EPassFree(Handle);
			}
		}


		/// <summary>
		/// Parses EU licence text elements, most of which come in an IDL form and an MRZ form that
		/// are kept as separate strings. The primary biometric application identifiers in MRZ form
		/// arrive as a pointer table.
		/// </summary>
		internal Calrefen.EPass.Types.EUIDLTextElements GetEUIdlTextElements(Byte[] rawData)
		{
			IntPtr Handle = IntPtr.Zero;

			try
			{
				Assert(ePassNative.EPassGetEUIdlTextElements(
					rawData.Length,
					rawData,

					out int industrySectorIdentifierIDLLength,

					out IntPtr industryData,

					out int industrySectorIdentifierMRZLength,

					out IntPtr industrySectorIdentifierMRZData,

					out int authorityIDLLength,

					out IntPtr authorityData,

					out int authorityIdentifierMRZLength,

					out IntPtr authorityIdentifierMRZData,

					out int issuingAuthoritiyQualifierIDLength,

					out IntPtr issuingAuthoritiyQualifierData,

					out int issuingAuthoritiyQualifierMRZLength,

					out IntPtr issuingAuthoritiyQualifierData2,

					out int issuingAuthoritiyTypeIDLLength,

					out IntPtr issuingAuthoritiyTypeData,

					out int issuingAuthoritiyTypeMRZLength,

					out IntPtr issuingAuthoritiyTypeData2,

					out int issuingAuthoritiyCountryIDLLength,

					out IntPtr issuingAuthoritiyCountryData,

					out int issuingAuthoritiyCountryMRZLength,

					out IntPtr issuingAutoritiyCountynMRZData,

					out int documentNumberIDLLength,

					out IntPtr documentNumberIDLData,

					out int documentNumberMRZLength,

					out IntPtr documentNumberMRLZData,

					out int additionalElementIDLLength,

					out IntPtr additionalElementIDLData,

					out int additionalElementMRZLength,

					out IntPtr additionalElementMRZData,

					out int countprimaryBiometricApplicationIdentifierMRZ,

					out IntPtr pPrimaryBiometricApplicationIdentifierMRZData,

					out int primaryBiometricApplicationIdentifierMRZLength,

					out Handle
				));


				// Converted only for a positive count; each null entry becomes an empty string,
				// and a zero count leaves null.
				String[] primaryBiometricApplicationIdentifierMRZData = null;
				if (countprimaryBiometricApplicationIdentifierMRZ > 0)
				{

					IntPtr[] idp = new IntPtr[countprimaryBiometricApplicationIdentifierMRZ];
					Marshal.Copy(pPrimaryBiometricApplicationIdentifierMRZData, idp, 0, countprimaryBiometricApplicationIdentifierMRZ);

					primaryBiometricApplicationIdentifierMRZData = new String[countprimaryBiometricApplicationIdentifierMRZ];
					for (int i = 0; i < countprimaryBiometricApplicationIdentifierMRZ; i++)
					{
						primaryBiometricApplicationIdentifierMRZData[i] = (idp[i] != IntPtr.Zero ? Marshal.PtrToStringAnsi(idp[i]) : "");
					}
				}


				Calrefen.EPass.Types.EUIDLTextElements result = new Calrefen.EPass.Types.EUIDLTextElements(
					industryData != IntPtr.Zero ? Marshal.PtrToStringAnsi(industryData) : "",
					industrySectorIdentifierMRZData != IntPtr.Zero ? Marshal.PtrToStringAnsi(industrySectorIdentifierMRZData) : "",
					authorityData != IntPtr.Zero ? Marshal.PtrToStringAnsi(authorityData) : "",
					authorityIdentifierMRZData != IntPtr.Zero ? Marshal.PtrToStringAnsi(authorityIdentifierMRZData) : "",
					issuingAuthoritiyQualifierData != IntPtr.Zero ? Marshal.PtrToStringAnsi(issuingAuthoritiyQualifierData) : "",
					issuingAuthoritiyQualifierData2 != IntPtr.Zero ? Marshal.PtrToStringAnsi(issuingAuthoritiyQualifierData2) : "",
					issuingAuthoritiyTypeData != IntPtr.Zero ? Marshal.PtrToStringAnsi(issuingAuthoritiyTypeData) : "",
					issuingAuthoritiyTypeData2 != IntPtr.Zero ? Marshal.PtrToStringAnsi(issuingAuthoritiyTypeData2) : "",
					issuingAuthoritiyCountryData != IntPtr.Zero ? Marshal.PtrToStringAnsi(issuingAuthoritiyCountryData) : "",
					issuingAutoritiyCountynMRZData != IntPtr.Zero ? Marshal.PtrToStringAnsi(issuingAutoritiyCountynMRZData) : "",
					documentNumberIDLData != IntPtr.Zero ? Marshal.PtrToStringAnsi(documentNumberIDLData) : "",
					documentNumberMRLZData != IntPtr.Zero ? Marshal.PtrToStringAnsi(documentNumberMRLZData) : "",
					additionalElementIDLData != IntPtr.Zero ? Marshal.PtrToStringAnsi(additionalElementIDLData) : "",
					additionalElementMRZData != IntPtr.Zero ? Marshal.PtrToStringAnsi(additionalElementMRZData) : "",
					primaryBiometricApplicationIdentifierMRZData

				);

				return result;

			}
			finally
			{
				if (Handle != IntPtr.Zero)
					ePassNative.EPassFree(Handle);
			}
		}


		/// <summary>
		/// Parses optional licence-holder details: gender is cast to the Gender enum, the birth day
		/// and month are passed as integers, and the text fields become strings with null mapped to
		/// empty.
		/// </summary>
		internal Calrefen.EPass.Types.LicenseHolderDetails GetIDLOptionalLicenseHolderDetails(Byte[] rawData)
		{
			IntPtr Handle = IntPtr.Zero;

			try
			{
				Assert(ePassNative.EPassGetIDLOptionalLicenseHolderDetails(
					rawData.Length,
					rawData,

					out int gender,

					out int dateOfBirthDay,

					out int dateOfBirthMonth,

					out int dateOfBirthYear,

					out IntPtr dateOfBirthYesNoData,

					out int incapacityRestriction,

					out IntPtr incapacityRestrictionData,

					out int lastIDLUpdateLength,

					out IntPtr lastIDLUpdateData,

					out int restrictionsLength,

					out IntPtr restrictionsData,

					out Handle
				));



				Calrefen.EPass.Types.LicenseHolderDetails result = new Calrefen.EPass.Types.LicenseHolderDetails(
						(Calrefen.EPass.Types.Gender)gender,
						dateOfBirthDay,
						dateOfBirthMonth,
						dateOfBirthYesNoData != IntPtr.Zero ? Marshal.PtrToStringAnsi(dateOfBirthYesNoData) : "",
						incapacityRestrictionData != IntPtr.Zero ? Marshal.PtrToStringAnsi(incapacityRestrictionData) : "",
						lastIDLUpdateData != IntPtr.Zero ? Marshal.PtrToStringAnsi(lastIDLUpdateData) : "",
						restrictionsData != IntPtr.Zero ? Marshal.PtrToStringAnsi(restrictionsData) : ""



				);

				return result;

			}
			finally
			{
				if (Handle != IntPtr.Zero)
					ePassNative.EPassFree(Handle);
			}
		}

		/// <summary>
		/// Parses the optional issuing-authority details into the authority name plus the year,
		/// month and day of issue as integers; the handle is released in finally.
		/// </summary>
		internal Calrefen.EPass.Types.IssuingAuthorityDetails GetIDLOptionalIssuingAuthorityDetails(Byte[] rawData)
		{
			IntPtr Handle = IntPtr.Zero;

			try
			{

				Assert(ePassNative.EPassGetIDLOptionalIssuingAuthorityDetails(
					rawData.Length,
					rawData,


					out int nameLength,
					out IntPtr name,
					out int yearOfIssue,
					out int monthOfIssue,
					out int dayOfIssue,
					out Handle


				));

				Calrefen.EPass.Types.IssuingAuthorityDetails result = new Calrefen.EPass.Types.IssuingAuthorityDetails(
							name != IntPtr.Zero ? Marshal.PtrToStringAnsi(name) : "",
							yearOfIssue,
							monthOfIssue,
							dayOfIssue

				);

				return result;

			}
			finally
			{
				if (Handle != IntPtr.Zero)
					ePassNative.EPassFree(Handle);
			}

		}

		
		/// <summary>
		/// Verifies a file's signature and returns six results, each cast straight from the native
		/// integer to its enum: digest, primary signature, secondary signature, content, the
		/// certificate array's validity, and the certificate's validity.
		/// </summary>
		internal FileAuthenticationResults CheckFileSignature(Passport passport, Calrefen.EPass.Types.FileType file)
		{
			Int32 digestAuthenticationResult, primarySignatureResult, secondarySignatureResult, contentResult, arrayCertValidity, certValidity;

			Assert(ePassNative.EPassCheckFileSignature(passport.Handle,
														(int)file,
														0,//Take certificate stor from passport
														out digestAuthenticationResult,
														out primarySignatureResult,
														out secondarySignatureResult,
														out contentResult, 
														out arrayCertValidity, 
														out certValidity));
			FileAuthenticationResults result = new FileAuthenticationResults((Calrefen.EPass.Types.AuthenticationResult)digestAuthenticationResult,
																			(Calrefen.EPass.Types.AuthenticationResult)primarySignatureResult,
																			(Calrefen.EPass.Types.AuthenticationResult)secondarySignatureResult,
																			(Calrefen.EPass.Types.AuthenticationResult)contentResult,
																			(Calrefen.EPass.Types.CertificateValidity)arrayCertValidity,
																			(Calrefen.EPass.Types.CertificateValidity)certValidity);
			return result;
		}


		/// <summary>
		/// Same verification, but against caller-supplied CSCA certificates. Each certificate's raw
		/// bytes are copied out through NativeArray, and the native call receives a pinned array of
		/// pointers together with a parallel array of lengths.
		/// </summary>
		internal FileAuthenticationResults CheckFileSignature(Passport passport, Calrefen.EPass.Types.FileType file, Calrefen.EPass.Certificates.RawCertificate[] certificates)
		{
			Int32 digestAuthenticationResult, primarySignatureResult, secondarySignatureResult, contentResult, arrayCertValidity, certValidity;

			//Get certificate lengths as int
			int[] certlengths = new int[certificates.Length];
			// Lengths are stored in certificate order, so certlengths[i] always describes the
			// buffer at certpointers[i].
			for (int i = 0; i < certificates.Length; i++)
				certlengths[i] = certificates[i].RawData.Length;


			//Create pointers to the byte[]-values in the certificates
            NativeArray[] pointers = new NativeArray[certificates.Length];
            for (int i = 0; i < certificates.Length; i++)
			{
			    // One NativeArray per certificate, kept in pointers so each one can be freed after
			    // the native call.
			    pointers[i] = new NativeArray(certificates[i].RawData);
			}

            IntPtr[] certpointers = new IntPtr[certificates.Length];
            for (int i = 0; i < certificates.Length; i++)
            {
                // Collects the data pointers into a plain IntPtr array, which is what gets pinned
                // and passed to the library.
                certpointers[i] = pointers[i].DataPointer;
            }

            //Get pointer to the array how contains pointers to byte[]-values
            //pin it to prevent the gc from moving it
            GCHandle pinnedArray = GCHandle.Alloc(certpointers, GCHandleType.Pinned);

			// The address of the pinned pointer array is passed as a pointer to pointers; it stays
			// valid only until pinnedArray.Free runs after the call.
			IntPtr certDataPointer = pinnedArray.AddrOfPinnedObject();


			int checkResult = ePassNative.EPassCheckFileSignatureWithCSCACertificates(passport.Handle,
															(int)file,
															certificates.Length,
															certDataPointer,
															certlengths,
															out digestAuthenticationResult,
															out primarySignatureResult,
															out secondarySignatureResult,
															out contentResult,
															out arrayCertValidity,
															out certValidity);

			FileAuthenticationResults result = new FileAuthenticationResults((Calrefen.EPass.Types.AuthenticationResult)digestAuthenticationResult,
																			(Calrefen.EPass.Types.AuthenticationResult)primarySignatureResult,
																			(Calrefen.EPass.Types.AuthenticationResult)secondarySignatureResult,
																			(Calrefen.EPass.Types.AuthenticationResult)contentResult,
																			(Calrefen.EPass.Types.CertificateValidity)arrayCertValidity,
																			(Calrefen.EPass.Types.CertificateValidity)certValidity);

            //Unpin the pinned array
            pinnedArray.Free();

            //Free the native copies of the certificate data
            foreach (NativeArray nonPinnedMemory in pointers)
                nonPinnedMemory.Free();

			Assert(checkResult);

			return result;
		}




		/// <summary>
		/// Returns the document signer certificate for a file in X.509 and CV encodings. Either
		/// encoding is left null when its length is zero or its pointer is null, and the source
		/// pointers are not freed here.
		/// </summary>
		internal RawCertificate GetDocumentSignerCertificate(Passport passport, Calrefen.EPass.Types.FileType file)
		{
			int x509rawLength, cvrawLength;
			IntPtr x509raw, cvraw;

			Assert(ePassNative.EPassGetDocumentSignerCertificate(
				passport.Handle,
				(int)file,
				out x509rawLength,
				out x509raw,
				out cvrawLength,
				out cvraw));


			byte[] x509rawdata = null;
			if (x509rawLength > 0 && x509raw != IntPtr.Zero)
			{
				x509rawdata = new byte[x509rawLength];
				Marshal.Copy(x509raw, x509rawdata, 0, x509rawLength);
			}


			byte[] cvrawdata = null;
			if (cvrawLength > 0 && cvraw != IntPtr.Zero)
			{
				cvrawdata = new byte[cvrawLength];
				Marshal.Copy(cvraw, cvrawdata, 0, cvrawLength);
			}

			return new Calrefen.EPass.Certificates.RawCertificate(x509rawdata, cvrawdata);
		}


		/// <summary>
		/// Checks the stored hash of one data group and casts the native result to
		/// AuthenticationResult.
		/// </summary>
		internal Calrefen.EPass.Types.AuthenticationResult CheckDataGroupHash(Passport passport, int datagroup)
		{
			int result;
			Assert(ePassNative.EPassCheckDatagroupHash(passport.Handle, datagroup, out result));
			return (Calrefen.EPass.Types.AuthenticationResult)result;
		}

		/// <summary>
		/// Writes the library's current certificate store to the given file.
		/// </summary>
		internal void SaveCertificateDatabase(String filename)
		{
			Assert(ePassNative.EPassSaveCertificateDatabase(filename));
		}


		/// <summary>
		/// Loads a certificate store from the given file into the library.
		/// </summary>
		internal void LoadCertificateDatabase(String filename)
		{
			Assert(ePassNative.EPassLoadCertificateDatabase(filename));
		}


		/// <summary>
		/// Registers a certificate with the native store through the CV or X.509 entry point,
		/// according to its type. The returned reference is stored on the certificate, and later
		/// removal, key and child lookups depend on it. Any other type throws InvalidParameter.
		/// </summary>
		internal void AddCertificate(Calrefen.EPass.Certificates.Certificate cert)
		{
			if (cert.CertificateType == Calrefen.EPass.Types.CertificateType.CV)
			{
				IntPtr reference;
				Assert(ePassNative.EPassAddCVCertificate(cert.RawData, cert.RawData.Length, out reference));
				cert.Reference = reference;
			}
			else if (cert.CertificateType == Calrefen.EPass.Types.CertificateType.X509)
			{
				IntPtr reference;
				Assert(ePassNative.EPassAddX509Certificate(cert.RawData, cert.RawData.Length, out reference));
				cert.Reference = reference;
			}
			else
			{
				throw new EPassException(Calrefen.EPass.Types.Result.InvalidParameter, "Unknown certificate type");
			}
		}


		/// <summary>
		/// Clears the reference only after the native removal succeeded; if Assert throws, the
		/// certificate keeps its old reference.
		/// </summary>
		internal void RemoveCertificate(Calrefen.EPass.Certificates.Certificate cert)
		{
			Assert(ePassNative.EPassRemoveCertificate(cert.Reference));
            cert.Reference = IntPtr.Zero;
		}


		/// <summary>
		/// Parses a certificate's raw bytes rather than using its store reference. CV certificates
		/// give holder, issuer, authority, validity period, terminal type, role and a validity
		/// code, with the native handle freed before returning. X.509 certificates give validity
		/// dates and a thumbprint, and any other type returns null.
		/// </summary>
		internal CertificateInformation GetCertificateInformation(Calrefen.EPass.Certificates.Certificate cert)
		{
			if (cert.CertificateType == Calrefen.EPass.Types.CertificateType.CV)
			{
				IntPtr holderRef = IntPtr.Zero;
				IntPtr issuerRef = IntPtr.Zero;
				IntPtr effectiveAuthority = IntPtr.Zero;
				IntPtr validFrom = IntPtr.Zero;
				IntPtr validTo = IntPtr.Zero;
				IntPtr terminalType = IntPtr.Zero;
				IntPtr Handle = IntPtr.Zero;
				Int32 terminalTypeInt, certificateHolderRoleInt, validityInt;

				Assert(ePassNative.EPassGetCVCertificateInfo(cert.RawData, cert.RawData.Length,
					out holderRef, out issuerRef, out effectiveAuthority, out validFrom, out validTo,
					 out terminalTypeInt, out certificateHolderRoleInt, out terminalType, out validityInt, out Handle));

				String holderRefStr = holderRef != IntPtr.Zero ? Marshal.PtrToStringAnsi(holderRef) : "";
				String issuerRefStr = issuerRef != IntPtr.Zero ? Marshal.PtrToStringAnsi(issuerRef) : "";
				String effectiveAuthorityStr = effectiveAuthority != IntPtr.Zero ? Marshal.PtrToStringAnsi(effectiveAuthority) : "";
				String validFromStr = validFrom != IntPtr.Zero ? Marshal.PtrToStringAnsi(validFrom) : "";
				String validToStr = validTo != IntPtr.Zero ? Marshal.PtrToStringAnsi(validTo) : "";
				String terminalTypeStr = terminalType != IntPtr.Zero ? Marshal.PtrToStringAnsi(terminalType) : "";
				// The terminal type and holder role integers are cast straight to their enums,
				// while the terminal type text is kept separately as a string.
				Calrefen.EPass.Types.TerminalType termType = ((Calrefen.EPass.Types.TerminalType)terminalTypeInt);
				Calrefen.EPass.Types.CertificateHolderRole termRole = ((Calrefen.EPass.Types.CertificateHolderRole)certificateHolderRoleInt);

				if (Handle != IntPtr.Zero)
					Calrefen.ePassInternal.ePassNative.EPassFree(Handle);
				return new Calrefen.EPass.Certificates.CvCertificateInformation(holderRefStr, issuerRefStr,
					effectiveAuthorityStr, validFromStr, validToStr, termType, termRole, terminalTypeStr, validityInt);
			}
			else if (cert.CertificateType == Calrefen.EPass.Types.CertificateType.X509)
			{
				IntPtr thumbprint = IntPtr.Zero;
				IntPtr validFrom = IntPtr.Zero;
				IntPtr validTo = IntPtr.Zero;

				Assert(ePassNative.EPassGetX509CertificateInfo(cert.RawData, cert.RawData.Length, out validFrom, out validTo, out thumbprint));
				String thumbprintStr = Marshal.PtrToStringAnsi(thumbprint);
				String validFromStr = Marshal.PtrToStringAnsi(validFrom);
				String validToStr = Marshal.PtrToStringAnsi(validTo);

				return new Calrefen.EPass.Certificates.X509CertificateInformation(validFromStr, validToStr, thumbprintStr);
			}
			else return null;
		}


		/// <summary>
		/// A null parent is passed as a zero reference; otherwise the count is taken relative to
		/// parentCert.Reference, which AddCertificate or GetX509Certificate must already have set.
		/// </summary>
		internal Int32 GetX509CertificateCount(Calrefen.EPass.Certificates.X509Certificate parentCert)
		{
			if (parentCert == null)
			{
				Int32 result;
				Assert(ePassNative.EPassGetX509CertificateCount(IntPtr.Zero, out result));
				return result;
			}
			else
			{
				Int32 result;
				Assert(ePassNative.EPassGetX509CertificateCount(parentCert.Reference, out result));
				return result;
			}
		}


		/// <summary>
		/// Fetches the X.509 certificate at an index under the given parent, with null mapped to a
		/// zero reference as in the count call. A zero handle returns null. Otherwise the raw bytes
		/// are copied and their buffer freed, and the handle itself becomes the new object's
		/// reference.
		/// </summary>
		internal X509Certificate GetX509Certificate(Calrefen.EPass.Certificates.X509Certificate parentCert, Int32 index)
		{
			IntPtr Handle = IntPtr.Zero;

			if (parentCert == null)
			{
				Assert(ePassNative.EPassGetX509Certificate(IntPtr.Zero, index, out Handle));
			}
			else
			{
				Assert(ePassNative.EPassGetX509Certificate(parentCert.Reference, index, out Handle));
			}

			//It is up to the GUI to check for null
			if (Handle == IntPtr.Zero)
			{
				return null;
			}

			IntPtr data, Handle2;
			Int32 length;
			Assert(Calrefen.ePassInternal.ePassNative.EPassGetRawCertificate(Handle, out data, out length, out Handle2));
				
			byte[] result = new byte[length];
			Marshal.Copy(data, result, 0, length);
			//Free raw cert memory
			Assert(ePassNative.EPassFree(Handle2));


			return new X509Certificate(Handle, result);
		}


		/// <summary>
		/// CV counterpart of GetX509CertificateCount, using the same convention of null meaning a
		/// zero reference.
		/// </summary>
		internal Int32 GetCvCertificateCount(Calrefen.EPass.Certificates.CvCertificate parentCert)
		{
			if (parentCert == null)
			{
				Int32 result;
				Assert(ePassNative.EPassGetCVCertificateCount(IntPtr.Zero, out result));
				return result;
			}
			else
			{
				Int32 result;
				Assert(ePassNative.EPassGetCVCertificateCount(parentCert.Reference, out result));
				return result;
			}
		}


		/// <summary>
		/// CV counterpart of GetX509Certificate. The returned handle is kept as the certificate's
		/// reference, and only the raw-data buffer is freed.
		/// </summary>
		internal CvCertificate GetCvCertificate(Calrefen.EPass.Certificates.CvCertificate parentCert, Int32 index)
		{
			IntPtr Handle = IntPtr.Zero;

			if (parentCert == null)
			{
				Assert(ePassNative.EPassGetCVCertificate(IntPtr.Zero, index, out Handle));
			}
			else
			{
				Assert(ePassNative.EPassGetCVCertificate(parentCert.Reference, index, out Handle));
			}

			//It is up to the GUI to check for null
			if (Handle == IntPtr.Zero)
			{
				return null;
			}

			IntPtr data, Handle2;
			Int32 length;
			Assert(Calrefen.ePassInternal.ePassNative.EPassGetRawCertificate(Handle, out data, out length, out Handle2));

			byte[] result = new byte[length];
			Marshal.Copy(data, result, 0, length);
			//Free raw cert memory
			Assert(ePassNative.EPassFree(Handle2));


			return new CvCertificate(Handle, result);
		}

		/// <summary>
		/// Attaches key bytes to a CV certificate already registered in the store, identified by
		/// its Reference.
		/// </summary>
		internal void SetCVCertificateKey(Calrefen.EPass.Certificates.CvCertificate cert, Byte[] keyData)
		{
			Assert(ePassNative.EPassSetCVCertificateKey(cert.Reference, keyData, keyData.Length));
		}

		/// <summary>
		/// Returns a copy of the private key held for a registered certificate, or null when the
		/// library reports a non-positive length; the native buffer is freed after copying.
		/// </summary>
		internal Byte[] GetPrivateKey(Calrefen.EPass.Certificates.Certificate cert)
		{
			IntPtr Handle = IntPtr.Zero;
			IntPtr pKeyData;
			Int32 keyLength;
			Assert(ePassNative.EPassGetPrivateKey(cert.Reference, out pKeyData, out keyLength, out Handle));
			if (keyLength <= 0)
			{
				ePassNative.EPassFree(Handle);
				return null;
			}

			//Copy Key
			byte[] keyData = new byte[keyLength];
			Marshal.Copy(pKeyData, keyData, 0, keyLength);
			Assert(ePassNative.EPassFree(Handle));
			return keyData;
		}



		/// <summary>
		/// Registers a revocation list's raw bytes and stores the returned handle as its Reference,
		/// which RemoveRevocationList and GetRevocationListInfo use.
		/// </summary>
		internal void AddRevocationList(Calrefen.EPass.Certificates.RevocationList revocationList)
		{
			IntPtr Handle = IntPtr.Zero;
			Assert(ePassNative.EPassAddRevocationList(revocationList.RawData, revocationList.RawData.Length, out Handle));
			revocationList.Reference = Handle;
		}

		/// <summary>
		/// Enumerates the stored revocation lists by index from 0 to count - 1. Each list's handle
		/// is kept as its reference and its raw bytes are copied, with only the raw-data buffer
		/// freed. A count of zero gives an empty array.
		/// </summary>
		internal Calrefen.EPass.Certificates.RevocationList[] GetAllRevocationLists()
		{
			Int32 count = 0;
			Assert(ePassNative.EPassGetRevocationListCount(out count));

			RevocationList[] lists = new RevocationList[count];

			for (int i = 0; i < count; i++)
			{
				IntPtr Handle = IntPtr.Zero;
				Assert(ePassNative.EPassGetRevocationList(i, out Handle));

				IntPtr data = IntPtr.Zero;
				Int32 length = 0;
				IntPtr rawHandle = IntPtr.Zero;
				Assert(ePassNative.EPassGetRawRevocationList(Handle, out data, out length, out rawHandle));

				Byte[] rawData = new Byte[length];
				Marshal.Copy(data, rawData, 0, length);
				Assert(ePassNative.EPassFree(rawHandle));


				var rl = new RevocationList(Handle, rawData);

				lists[i] = rl;
			}

			return lists;
		}

		/// <summary>
		/// Removes the list identified by its Reference; the reference field on the object is left
		/// as it was.
		/// </summary>
		internal void RemoveRevocationList(Calrefen.EPass.Certificates.RevocationList revocationList)
		{
			Assert(ePassNative.EPassRemoveRevocationList(revocationList.Reference));
		}



		/// <summary>
		/// Registers a master list's raw bytes and stores the returned handle as its Reference.
		/// </summary>
		internal void AddMasterList(Calrefen.EPass.Certificates.MasterList masterList)
		{
			IntPtr Handle = IntPtr.Zero;
			Assert(ePassNative.EPassAddMasterList(masterList.RawData, masterList.RawData.Length, out Handle));
			masterList.Reference = Handle;
		}

		/// <summary>
		/// Removes the master list identified by its Reference without clearing that field.
		/// </summary>
		internal void RemoveMasterList(Calrefen.EPass.Certificates.MasterList masterList)
		{
			Assert(ePassNative.EPassRemoveMasterList(masterList.Reference));
		}
		/// <summary>
		/// Same enumeration pattern as GetAllRevocationLists: each master list handle is kept, raw
		/// bytes are copied, and only the raw buffer is freed.
		/// </summary>
		internal Calrefen.EPass.Certificates.MasterList[] GetAllMasterLists()
		{
			Int32 count = 0;
			Assert(ePassNative.EPassGetMasterListCount(out count));

			MasterList[] lists = new MasterList[count];

			for (int i = 0; i < count; i++)
			{
				IntPtr Handle = IntPtr.Zero;
				Assert(ePassNative.EPassGetMasterList(i, out Handle));

				IntPtr data = IntPtr.Zero;
				Int32 length = 0;
				IntPtr rawHandle = IntPtr.Zero;
				Assert(ePassNative.EPassGetRawMasterList(Handle, out data, out length, out rawHandle));

				Byte[] rawData = new Byte[length];
				Marshal.Copy(data, rawData, 0, length);
				Assert(ePassNative.EPassFree(rawHandle));


				var rl = new MasterList(Handle, rawData);

				lists[i] = rl;
			}

			return lists;
		}

		/// <summary>
		/// Returns the library's descriptive text for a registered master list, or an empty string
		/// when the pointer is null; the pointer is not freed here.
		/// </summary>
		internal String GetMasterListInfo(Calrefen.EPass.Certificates.MasterList masterList)
		{
			IntPtr Info = IntPtr.Zero;
			Assert(ePassNative.EPassGetMasterListInfo(masterList.Reference, out Info));
			return (Info != IntPtr.Zero ? Marshal.PtrToStringAnsi(Info) : "");

		}

		/// <summary>
		/// Same as GetMasterListInfo, but for a registered revocation list.
		/// </summary>
		internal String GetRevocationListInfo(Calrefen.EPass.Certificates.RevocationList revocationList)
		{
			IntPtr Info = IntPtr.Zero;
			Assert(ePassNative.EPassGetRevocationListInfo(revocationList.Reference, out Info));
			return (Info != IntPtr.Zero ? Marshal.PtrToStringAnsi(Info) : "");

		}
	}

}
