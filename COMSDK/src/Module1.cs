/*
 * Static routines let native COM object layouts call into a managed AssureIDSession: each
 * AdminObject accessor finds a SessionRoot 40 bytes into the object, recovers the session through
 * a GCHandle held in that root, forwards the call, and turns any exception into an HRESULT. Out
 * parameters are null-checked, preset, then filled. Booleans travel as VARIANT_BOOL shorts,
 * strings as BSTRs, and child objects as interfaces built by CreateWrapper. The session root has a
 * fixed order of use: InitSessionRoot allocates the handle, SetSession attaches a session,
 * GetSession reads it on each call, and FreeSessionRoot releases the handle last. The other
 * members reach fields inside each object type by fixed byte offsets, and the RaiseEvent helpers
 * pass numbered events to FireEvent.
 */
using System;
using System.Runtime.InteropServices;
using ATL;
using CaldaVel.AssureID.SDK;

unsafe partial class Module1
{
    /// <summary>
    /// The module reference and the constant 100 are passed through unchanged. flock selects
    /// whether the server is locked or unlocked.
    /// </summary>
    internal static unsafe int LockServer(int flock) => LockServer(s_moduleRef, 100, flock, default);

    /// <summary>
    /// Each object type embeds its COM base and member block at a fixed byte offset. The offsets
    /// here (32 and 40 for AdminObject; 12 and 16 or 20 for the others) must match the native
    /// layout exactly, or every cast below lands on the wrong field.
    /// </summary>
    internal static unsafe ComObjectBase* AsComObjectBase(AdminObject* pthisBIO) => (ComObjectBase*)((nint)pthisBIO + 32);

    /// <summary>
    /// Cleanup and Initialize reach the member block at offset 40. That is the same address every
    /// AdminObject accessor below treats as its SessionRoot, so the member block and the session
    /// root are one region. Any change to one offset must be made to all of them.
    /// </summary>
    internal static unsafe void Cleanup(AdminObject* pthisBIO) => CleanupMember((ATL.ObjectMember*)((nint)pthisBIO + 40));

    /// <summary>
    /// Initialize and Cleanup for each object type must use the same offset, because they set up
    /// and tear down the same member block.
    /// </summary>
    internal static unsafe void Initialize(AdminObject* pthisBIO) => InitializeMember((ATL.ObjectMember*)((nint)pthisBIO + 40));

    /// <summary>
    /// FinalConstruct does no work and returns 0 (S_OK), so construction of these objects never
    /// fails at this step.
    /// </summary>
    internal static unsafe int FinalConstruct(AdminObject* pthisBIO) => 0;

    /// <summary>
    /// FinalRelease closes the session so the platform connection does not outlive the COM object.
    /// </summary>
    internal static unsafe void FinalRelease(AdminObject* pthisBIO) => GetSession((SessionRoot*)((nint)pthisBIO + 40)).Close();

    /// <summary>
    /// Unlike the RaiseEvent helpers, this overload casts the event source pointer with no offset.
    /// The dispatch part is therefore expected at the very start of AdminEventSource.
    /// </summary>
    internal static unsafe void ReleaseDispatch(AdminEventSource* pthisBIO) => ReleaseDispatch((ATL.EventSourceDispatch*)pthisBIO);

    /// <summary>
    /// TransactionObject places its COM base at 12 and its member block at 16. DocumentObject,
    /// DocumentTypeObject, LicenseInfoObject and ReaderInfoObject use the same pair.
    /// </summary>
    internal static unsafe ComObjectBase* AsComObjectBase(TransactionObject* pthisBIO) => (ComObjectBase*)((nint)pthisBIO + 12);

    internal static unsafe void Cleanup(TransactionObject* pthisBIO) => CleanupMember((ATL.ObjectMember*)((nint)pthisBIO + 16));

    internal static unsafe void Initialize(TransactionObject* pthisBIO) => InitializeMember((ATL.ObjectMember*)((nint)pthisBIO + 16));

    internal static unsafe int FinalConstruct(TransactionObject* pthisBIO) => 0;

    /// <summary>
    /// The non-admin object types hold no session, so FinalRelease has nothing to close and leaves
    /// everything to Cleanup.
    /// </summary>
    internal static unsafe void FinalRelease(TransactionObject* pthisBIO) { }

    /// <summary>
    /// Each dispatch ReleaseDispatch overload converts to its matching base type without moving the
    /// pointer. The base part must therefore sit at offset 0 of the dispatch structure.
    /// </summary>
    internal static unsafe void ReleaseDispatch(ATL.TransactionDispatch* pthisBIO) => ReleaseDispatch((ATL.TransactionDispatchBase*)pthisBIO);

    internal static unsafe ComObjectBase* AsComObjectBase(DocumentObject* pthisBIO) => (ComObjectBase*)((nint)pthisBIO + 12);

    internal static unsafe void Cleanup(DocumentObject* pthisBIO) => CleanupMember((ATL.ObjectMember*)((nint)pthisBIO + 16));

    internal static unsafe void Initialize(DocumentObject* pthisBIO) => InitializeMember((ATL.ObjectMember*)((nint)pthisBIO + 16));

    internal static unsafe int FinalConstruct(DocumentObject* pthisBIO) => 0;

    internal static unsafe void FinalRelease(DocumentObject* pthisBIO) { }

    /// <summary>
    /// The document type, document types, license info, reader info, reader infos and admin
    /// dispatch overloads all follow the same zero-offset cast. Only the static type of the pointer
    /// chooses which base ReleaseDispatch runs.
    /// </summary>
    internal static unsafe void ReleaseDispatch(ATL.DocumentTypeDispatch* pthisBIO) => ReleaseDispatch((ATL.DocumentTypeDispatchBase*)pthisBIO);

    internal static unsafe void ReleaseDispatch(ATL.DocumentTypesDispatch* pthisBIO) => ReleaseDispatch((ATL.DocumentTypesDispatchBase*)pthisBIO);

    internal static unsafe void ReleaseDispatch(ATL.LicenseInfoDispatch* pthisBIO) => ReleaseDispatch((ATL.LicenseInfoDispatchBase*)pthisBIO);

    internal static unsafe void ReleaseDispatch(ATL.ReaderInfoDispatch* pthisBIO) => ReleaseDispatch((ATL.ReaderInfoDispatchBase*)pthisBIO);

    internal static unsafe void ReleaseDispatch(ATL.ReaderInfosDispatch* pthisBIO) => ReleaseDispatch((ATL.ReaderInfosDispatchBase*)pthisBIO);

    internal static unsafe void ReleaseDispatch(ATL.AdminDispatch* pthisBIO) => ReleaseDispatch((ATL.AdminDispatchBase*)pthisBIO);

    /// <summary>
    /// DocumentTypeObject uses 12 for its COM base. PutManualDocumentType relies on this, because
    /// it steps back 12 from an incoming DocumentTypeInterface pointer.
    /// </summary>
    internal static unsafe ComObjectBase* AsComObjectBase(DocumentTypeObject* pthisBIO) => (ComObjectBase*)((nint)pthisBIO + 12);

    internal static unsafe void Cleanup(DocumentTypeObject* pthisBIO) => CleanupMember((ATL.ObjectMember*)((nint)pthisBIO + 16));

    internal static unsafe void Initialize(DocumentTypeObject* pthisBIO) => InitializeMember((ATL.ObjectMember*)((nint)pthisBIO + 16));

    internal static unsafe int FinalConstruct(DocumentTypeObject* pthisBIO) => 0;

    internal static unsafe void FinalRelease(DocumentTypeObject* pthisBIO) { }

    internal static unsafe ComObjectBase* AsComObjectBase(DocumentTypesObject* pthisBIO) => (ComObjectBase*)((nint)pthisBIO + 12);

    /// <summary>
    /// DocumentTypesObject keeps its member block at 20, not 16, while its COM base stays at 12.
    /// Cleanup and Initialize must both use 20 for this type.
    /// </summary>
    internal static unsafe void Cleanup(DocumentTypesObject* pthisBIO) => CleanupMember((ATL.ObjectMember*)((nint)pthisBIO + 20));

    internal static unsafe void Initialize(DocumentTypesObject* pthisBIO) => InitializeMember((ATL.ObjectMember*)((nint)pthisBIO + 20));

    internal static unsafe int FinalConstruct(DocumentTypesObject* pthisBIO) => 0;

    internal static unsafe void FinalRelease(DocumentTypesObject* pthisBIO) { }

    internal static unsafe ComObjectBase* AsComObjectBase(LicenseInfoObject* pthisBIO) => (ComObjectBase*)((nint)pthisBIO + 12);

    internal static unsafe void Cleanup(LicenseInfoObject* pthisBIO) => CleanupMember((ATL.ObjectMember*)((nint)pthisBIO + 16));

    internal static unsafe void Initialize(LicenseInfoObject* pthisBIO) => InitializeMember((ATL.ObjectMember*)((nint)pthisBIO + 16));

    internal static unsafe int FinalConstruct(LicenseInfoObject* pthisBIO) => 0;

    internal static unsafe void FinalRelease(LicenseInfoObject* pthisBIO) { }

    internal static unsafe ComObjectBase* AsComObjectBase(ReaderInfoObject* pthisBIO) => (ComObjectBase*)((nint)pthisBIO + 12);

    internal static unsafe void Cleanup(ReaderInfoObject* pthisBIO) => CleanupMember((ATL.ObjectMember*)((nint)pthisBIO + 16));

    internal static unsafe void Initialize(ReaderInfoObject* pthisBIO) => InitializeMember((ATL.ObjectMember*)((nint)pthisBIO + 16));

    internal static unsafe int FinalConstruct(ReaderInfoObject* pthisBIO) => 0;

    internal static unsafe void FinalRelease(ReaderInfoObject* pthisBIO) { }

    internal static unsafe ComObjectBase* AsComObjectBase(ReaderInfosObject* pthisBIO) => (ComObjectBase*)((nint)pthisBIO + 12);

    /// <summary>
    /// ReaderInfosObject matches DocumentTypesObject: COM base at 12 and member block at 20.
    /// </summary>
    internal static unsafe void Cleanup(ReaderInfosObject* pthisBIO) => CleanupMember((ATL.ObjectMember*)((nint)pthisBIO + 20));

    internal static unsafe void Initialize(ReaderInfosObject* pthisBIO) => InitializeMember((ATL.ObjectMember*)((nint)pthisBIO + 20));

    internal static unsafe int FinalConstruct(ReaderInfosObject* pthisBIO) => 0;

    internal static unsafe void FinalRelease(ReaderInfosObject* pthisBIO) { }

    /// <summary>
    /// StartService shows the shape of every forwarding call: find the root, get the session, call
    /// one member, and map success to 0 or an exception to its HRESULT. The pointer itself is not
    /// checked for null.
    /// </summary>
    internal static unsafe int StartService(AdminObject* pthisBIO)
    {
        try
        {
            // The session is looked up through the root 40 bytes into the AdminObject on every
            // call, not cached, so a session swapped in by SetSession takes effect immediately.
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).StartService();
        }
        catch (Exception ex)
        {
            // Every exception from the session is turned into its HRESULT, so no managed exception
            // crosses the COM boundary. This pattern repeats in each method below.
            return Marshal.GetHRForException(ex);
        }
        // This return is reached only when the session call completed without throwing.
        return 0;
    }

    /// <summary>
    /// The session decides how StopService, StartService and RestartService interact. This layer
    /// keeps no service state of its own.
    /// </summary>
    internal static unsafe int StopService(AdminObject* pthisBIO)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).StopService();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// A throw from RestartService is reported like any other failure, through
    /// Marshal.GetHRForException.
    /// </summary>
    internal static unsafe int RestartService(AdminObject* pthisBIO)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).RestartService();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// The trigger goes to the session with no device name. The per-device variant is
    /// TriggerNewDocumentOnDevice.
    /// </summary>
    internal static unsafe int TriggerNewDocument(AdminObject* pthisBIO)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).TriggerNewDocument();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// NewTransaction returns no interface. A caller reads the resulting transaction afterwards
    /// through GetCurrentTransaction.
    /// </summary>
    internal static unsafe int NewTransaction(AdminObject* pthisBIO)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).NewTransaction();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// The enum is written through an int pointer, so the native side receives its numeric value. A
    /// session value outside the named members passes through unchanged.
    /// </summary>
    internal static unsafe int GetThreadingModel(AdminObject* pthisBIO, ThreadModel* pVal)
    {
        // A null out pointer yields E_INVALIDARG before anything is written. The out value is then
        // zeroed so a caller sees a defined value even if the session getter throws.
        if (pVal == null) return E_INVALIDARG;
        *(int*)pVal = 0;
        try
        {
            *(int*)pVal = (int)GetSession((SessionRoot*)((nint)pthisBIO + 40)).ThreadingModel;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// No range check is made on val. Any number cast to ThreadModel reaches the session, and a
    /// rejection there comes back as the exception's HRESULT.
    /// </summary>
    internal static unsafe int PutThreadingModel(AdminObject* pthisBIO, ThreadModel val)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).ThreadingModel = val;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// If pVal is null the call returns before touching the session, so the property getter is not
    /// run at all.
    /// </summary>
    internal static unsafe int GetAutoDispose(AdminObject* pthisBIO, short* pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *pVal = 0;
        try
        {
            // The value is built in a local and stored once, so a throw from the getter leaves the
            // preset 0 in *pVal, never a half-computed result.
            short __retVal;
            __retVal = -1;
            // The result is converted to a VARIANT_BOOL, where true is -1 and false is 0. ~(-1)
            // gives 0, so a false property flips the preset -1 to 0.
            if (!GetSession((SessionRoot*)((nint)pthisBIO + 40)).AutoDispose) __retVal = (short)~__retVal;
            *pVal = __retVal;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int PutAutoDispose(AdminObject* pthisBIO, short val)
    {
        try
        {
            bool __temp_0001;
            // Only exactly -1 (VARIANT_TRUE) maps to true. Any other value, including 1, is stored
            // as false.
            __temp_0001 = val == -1;
            // Tracing values: val -1 stores true, while val 0 and val 1 both store false.
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).AutoDispose = __temp_0001;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// The out value is preset to 0 before the session is read. A throwing getter therefore leaves
    /// 0 behind with a failure HRESULT.
    /// </summary>
    internal static unsafe int GetDocumentTriggerMode(AdminObject* pthisBIO, DocumentTriggerType* pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *(int*)pVal = 0;
        try
        {
            *(int*)pVal = (int)GetSession((SessionRoot*)((nint)pthisBIO + 40)).DocumentTriggerMode;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int PutDocumentTriggerMode(AdminObject* pthisBIO, DocumentTriggerType val)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).DocumentTriggerMode = val;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// This uses the same VARIANT_BOOL mapping as GetAutoDispose: a true property gives -1 and a
    /// false one gives 0.
    /// </summary>
    internal static unsafe int GetDocumentDetectEnabled(AdminObject* pthisBIO, short* pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *pVal = 0;
        try
        {
            short __retVal;
            __retVal = -1;
            if (!GetSession((SessionRoot*)((nint)pthisBIO + 40)).DocumentDetectEnabled) __retVal = (short)~__retVal;
            *pVal = __retVal;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int PutDocumentDetectEnabled(AdminObject* pthisBIO, short val)
    {
        try
        {
            bool __temp_0001;
            // Passing 1 here stores false. Passing 1 to the per-device SetDocumentDetectEnabled
            // enables detection for that device.
            __temp_0001 = val == -1;
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).DocumentDetectEnabled = __temp_0001;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// GetTransactionMode has the same shape as the other enum getters: preset 0, then overwrite
    /// with the session's numeric value.
    /// </summary>
    internal static unsafe int GetTransactionMode(AdminObject* pthisBIO, TransactionModeType* pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *(int*)pVal = 0;
        try
        {
            *(int*)pVal = (int)GetSession((SessionRoot*)((nint)pthisBIO + 40)).TransactionMode;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// The mode goes to the session unvalidated. Whether a change takes effect for a transaction
    /// already in progress is left to the session.
    /// </summary>
    internal static unsafe int PutTransactionMode(AdminObject* pthisBIO, TransactionModeType val)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).TransactionMode = val;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int GetCurrentTransaction(AdminObject* pthisBIO, TransactionInterface** pVal)
    {
        int __hresult = 0;
        // Interface out parameters report a null pointer as E_POINTER, whereas value out
        // parameters use E_INVALIDARG.
        if (pVal == null) return E_POINTER;
        *(int*)pVal = 0;
        try
        {
            // The root is computed once and reused. CurrentTransaction is still read twice, once
            // for the null test and once for the value handed to CreateWrapper.
            SessionRoot* __sthis = (SessionRoot*)((nint)pthisBIO + 40);
            // When the session has no current transaction, the method returns S_OK with a null
            // interface, so callers must test the result for null rather than rely on the HRESULT.
            if (GetSession(__sthis).CurrentTransaction != null)
                __hresult = CreateWrapper(GetSession(__sthis).CurrentTransaction, pVal);
        }
        catch (Exception ex)
        {
            // Failures from both the session and CreateWrapper end up in one HRESULT; a failed
            // wrapper returns its own code without throwing.
            __hresult = Marshal.GetHRForException(ex);
        }
        // The result is one of three values: 0 when there is no transaction, CreateWrapper's code
        // when one is wrapped, or the HRESULT of a caught exception.
        return __hresult;
    }

    /// <summary>
    /// GetCurrentDocument behaves like GetCurrentTransaction: a null current document gives S_OK
    /// and leaves *pVal null.
    /// </summary>
    internal static unsafe int GetCurrentDocument(AdminObject* pthisBIO, DocumentInterface** pVal)
    {
        int __hresult = 0;
        if (pVal == null) return E_POINTER;
        *(int*)pVal = 0;
        try
        {
            SessionRoot* __sthis = (SessionRoot*)((nint)pthisBIO + 40);
            if (GetSession(__sthis).CurrentDocument != null)
                __hresult = CreateWrapper(GetSession(__sthis).CurrentDocument, pVal);
        }
        catch (Exception ex)
        {
            __hresult = Marshal.GetHRForException(ex);
        }
        return __hresult;
    }

    /// <summary>
    /// IsConnected is read-only here. Connection state changes only through Open and Close on the
    /// session.
    /// </summary>
    internal static unsafe int GetIsConnected(AdminObject* pthisBIO, short* pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *pVal = 0;
        try
        {
            short __retVal;
            __retVal = -1;
            if (!GetSession((SessionRoot*)((nint)pthisBIO + 40)).IsConnected) __retVal = (short)~__retVal;
            *pVal = __retVal;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// Open has no null or state checks here. Opening twice, or opening after Close, is left to the
    /// session.
    /// </summary>
    internal static unsafe int Open(AdminObject* pthisBIO)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).Open();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// FinalRelease also calls the session's Close when the object is released, whether or not this
    /// method has already run.
    /// </summary>
    internal static unsafe int Close(AdminObject* pthisBIO)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).Close();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// ScanUnknownDocument works on the session as a whole. ScanUnknownDocumentOnDevice is the form
    /// that takes a device name.
    /// </summary>
    internal static unsafe int ScanUnknownDocument(AdminObject* pthisBIO)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).ScanUnknownDocument();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// CancelDocument and CancelDocumentFlip both forward with no arguments. Any effect on the
    /// current document is decided by the session.
    /// </summary>
    internal static unsafe int CancelDocument(AdminObject* pthisBIO)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).CancelDocument();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// The platform state enum is written as an int, with 0 kept if the getter throws.
    /// </summary>
    internal static unsafe int GetPlatformStatus(AdminObject* pthisBIO, PlatformState* pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *(int*)pVal = 0;
        try
        {
            *(int*)pVal = (int)GetSession((SessionRoot*)((nint)pthisBIO + 40)).PlatformStatus;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int SetReaderAccessKey(AdminObject* pthisBIO, char* accessKey)
    {
        // A null BSTR is rejected with E_INVALIDARG instead of being passed on as a null string.
        if (accessKey == null) return E_INVALIDARG;
        try
        {
            // An empty BSTR is not rejected. It becomes an empty managed string and reaches the
            // session as such.
            IntPtr __temp_0001 = (IntPtr)accessKey;
            // PtrToStringBSTR copies the BSTR into a managed string. The caller keeps ownership of
            // the original BSTR and must free it.
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).SetReaderAccessKey(Marshal.PtrToStringBSTR(__temp_0001));
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int GetOrientationCorrection(AdminObject* pthisBIO, short* pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *pVal = 0;
        try
        {
            short __retVal;
            __retVal = -1;
            if (!GetSession((SessionRoot*)((nint)pthisBIO + 40)).OrientationCorrection) __retVal = (short)~__retVal;
            *pVal = __retVal;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int PutOrientationCorrection(AdminObject* pthisBIO, short val)
    {
        try
        {
            bool __temp_0001;
            __temp_0001 = val == -1;
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).OrientationCorrection = __temp_0001;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// The returned BSTR comes from Marshal.StringToBSTR, so the caller owns it and must free it
    /// with SysFreeString. If the version lookup or ToString(3) throws, no string is allocated and
    /// *pVal stays zeroed.
    /// </summary>
    internal static unsafe int GetSoftwareVersion(AdminObject* pthisBIO, char** pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *(int*)pVal = 0;
        try
        {
            IntPtr __retVal = Marshal.StringToBSTR(GetSession((SessionRoot*)((nint)pthisBIO + 40)).SoftwareVersion.ToString(3));
            *pVal = (char*)__retVal.ToPointer();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// This mirrors GetSoftwareVersion for the library version, including caller ownership of the
    /// BSTR.
    /// </summary>
    internal static unsafe int GetLibraryVersion(AdminObject* pthisBIO, char** pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *(int*)pVal = 0;
        try
        {
            IntPtr __retVal = Marshal.StringToBSTR(GetSession((SessionRoot*)((nint)pthisBIO + 40)).LibraryVersion.ToString(3));
            *pVal = (char*)__retVal.ToPointer();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// A session without license information yields S_OK and a null interface, the same as
    /// GetCurrentTransaction.
    /// </summary>
    internal static unsafe int GetLicenseInfo(AdminObject* pthisBIO, LicenseInfoInterface** pVal)
    {
        int __hresult = 0;
        if (pVal == null) return E_POINTER;
        *(int*)pVal = 0;
        try
        {
            SessionRoot* __sthis = (SessionRoot*)((nint)pthisBIO + 40);
            if (GetSession(__sthis).LicenseInfo != null)
                __hresult = CreateWrapper(GetSession(__sthis).LicenseInfo, pVal);
        }
        catch (Exception ex)
        {
            __hresult = Marshal.GetHRForException(ex);
        }
        return __hresult;
    }

    internal static unsafe int CancelDocumentFlip(AdminObject* pthisBIO)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).CancelDocumentFlip();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// Only a null pointer is rejected. An empty device name is converted to an empty string and
    /// passed on for the session to handle.
    /// </summary>
    internal static unsafe int ResetDevice(AdminObject* pthisBIO, char* deviceName)
    {
        if (deviceName == null) return E_INVALIDARG;
        try
        {
            IntPtr __temp_0001 = (IntPtr)deviceName;
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).ResetDevice(Marshal.PtrToStringBSTR(__temp_0001));
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// This is the per-device form of TriggerNewDocument and shares its device-name check with the
    /// other OnDevice methods.
    /// </summary>
    internal static unsafe int TriggerNewDocumentOnDevice(AdminObject* pthisBIO, char* deviceName)
    {
        if (deviceName == null) return E_INVALIDARG;
        try
        {
            IntPtr __temp_0001 = (IntPtr)deviceName;
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).TriggerNewDocumentOnDevice(Marshal.PtrToStringBSTR(__temp_0001));
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// This is the per-device form of ScanUnknownDocument, with the same null-name rejection as the
    /// other per-device calls.
    /// </summary>
    internal static unsafe int ScanUnknownDocumentOnDevice(AdminObject* pthisBIO, char* deviceName)
    {
        if (deviceName == null) return E_INVALIDARG;
        try
        {
            IntPtr __temp_0001 = (IntPtr)deviceName;
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).ScanUnknownDocumentOnDevice(Marshal.PtrToStringBSTR(__temp_0001));
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// Unlike the DocumentTriggerMode property, this takes a device name and passes triggerMode
    /// through unvalidated.
    /// </summary>
    internal static unsafe int SetDocumentTriggerMode(AdminObject* pthisBIO, char* deviceName, DocumentTriggerType triggerMode)
    {
        if (deviceName == null) return E_INVALIDARG;
        try
        {
            IntPtr __temp_0001 = (IntPtr)deviceName;
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).SetDocumentTriggerMode(Marshal.PtrToStringBSTR(__temp_0001), triggerMode);
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int SetDocumentDetectEnabled(AdminObject* pthisBIO, char* deviceName, short enabled)
    {
        if (deviceName == null) return E_INVALIDARG;
        try
        {
            // Unlike the property setters, this treats any nonzero value as enabled. For example,
            // 1 and -1 both mean true here.
            bool __temp_0002 = enabled != 0;
            // The bool is computed before the name is converted, but neither step can fail for a
            // non-null pointer, so the order has no visible effect.
            IntPtr __temp_0001 = (IntPtr)deviceName;
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).SetDocumentDetectEnabled(Marshal.PtrToStringBSTR(__temp_0001), __temp_0002);
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// Only a per-device setter exists for duplex mode. There is no matching getter in this set.
    /// </summary>
    internal static unsafe int SetDuplexMode(AdminObject* pthisBIO, char* deviceName, DuplexModeType duplexMode)
    {
        if (deviceName == null) return E_INVALIDARG;
        try
        {
            IntPtr __temp_0001 = (IntPtr)deviceName;
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).SetDuplexMode(Marshal.PtrToStringBSTR(__temp_0001), duplexMode);
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int GetReaderInfo(AdminObject* pthisBIO, char* deviceName, ReaderInfoInterface** pVal)
    {
        int __hresult = 0;
        // The device name is validated before the out pointer, so a call with both arguments null
        // reports E_INVALIDARG rather than E_POINTER.
        if (deviceName == null) return E_INVALIDARG;
        if (pVal == null) return E_POINTER;
        *(int*)pVal = 0;
        try
        {
            // Unlike the property-based getters, the session is called only once and its result is
            // kept in _retVal for both the null test and the wrap.
            ReaderInfo _retVal;
            IntPtr __temp_0001 = (IntPtr)deviceName;
            _retVal = GetSession((SessionRoot*)((nint)pthisBIO + 40)).GetReaderInfo(Marshal.PtrToStringBSTR(__temp_0001));
            // An unknown device that yields null comes back as S_OK with a null interface, not as
            // an error.
            if (_retVal != null)
                __hresult = CreateWrapper(_retVal, pVal);
        }
        catch (Exception ex)
        {
            __hresult = Marshal.GetHRForException(ex);
        }
        return __hresult;
    }

    /// <summary>
    /// A null collection from the session gives S_OK and a null interface. An empty but non-null
    /// collection is still wrapped.
    /// </summary>
    internal static unsafe int GetActiveReaders(AdminObject* pthisBIO, ReaderInfosInterface** pVal)
    {
        int __hresult = 0;
        if (pVal == null) return E_POINTER;
        *(int*)pVal = 0;
        try
        {
            ReaderInfoCollection _retVal;
            _retVal = GetSession((SessionRoot*)((nint)pthisBIO + 40)).GetActiveReaders();
            if (_retVal != null)
                __hresult = CreateWrapper(_retVal, pVal);
        }
        catch (Exception ex)
        {
            __hresult = Marshal.GetHRForException(ex);
        }
        return __hresult;
    }

    /// <summary>
    /// The preset here is 1, not 0, so a caller whose getter call fails finds 1 in *pVal alongside
    /// the failure HRESULT.
    /// </summary>
    internal static unsafe int GetAuthenticationSensitivity(AdminObject* pthisBIO, AuthenticationSensitivityType* pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *(int*)pVal = 1;
        try
        {
            *(int*)pVal = (int)GetSession((SessionRoot*)((nint)pthisBIO + 40)).AuthenticationSensitivity;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int PutAuthenticationSensitivity(AdminObject* pthisBIO, AuthenticationSensitivityType val)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).AuthenticationSensitivity = val;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// The collection is fetched once per call. Each call wraps whatever GetDocumentTypes returns
    /// at that moment.
    /// </summary>
    internal static unsafe int GetDocumentTypes(AdminObject* pthisBIO, DocumentTypesInterface** pVal)
    {
        int __hresult = 0;
        if (pVal == null) return E_POINTER;
        *(int*)pVal = 0;
        try
        {
            CaldaVel.AssureID.SDK.TransactionDocument.DocumentTypeCollection _retVal;
            _retVal = GetSession((SessionRoot*)((nint)pthisBIO + 40)).GetDocumentTypes();
            if (_retVal != null)
                __hresult = CreateWrapper(_retVal, pVal);
        }
        catch (Exception ex)
        {
            __hresult = Marshal.GetHRForException(ex);
        }
        return __hresult;
    }

    /// <summary>
    /// This getter presets 2 instead of 0. If the session getter throws, 2 remains in *pVal.
    /// </summary>
    internal static unsafe int GetClassificationMode(AdminObject* pthisBIO, ClassificationMode* pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *(int*)pVal = 2;
        try
        {
            *(int*)pVal = (int)GetSession((SessionRoot*)((nint)pthisBIO + 40)).ClassificationMode;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int PutClassificationMode(AdminObject* pthisBIO, ClassificationMode val)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).ClassificationMode = val;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// A null ManualDocumentType gives S_OK with a null interface, which matches the null that
    /// PutManualDocumentType accepts to clear it.
    /// </summary>
    internal static unsafe int GetManualDocumentType(AdminObject* pthisBIO, DocumentTypeInterface** pVal)
    {
        int __hresult = 0;
        if (pVal == null) return E_POINTER;
        *(int*)pVal = 0;
        try
        {
            SessionRoot* __sthis = (SessionRoot*)((nint)pthisBIO + 40);
            if (GetSession(__sthis).ManualDocumentType != null)
                __hresult = CreateWrapper(GetSession(__sthis).ManualDocumentType, pVal);
        }
        catch (Exception ex)
        {
            __hresult = Marshal.GetHRForException(ex);
        }
        return __hresult;
    }

    internal static unsafe int PutManualDocumentType(AdminObject* pthisBIO, DocumentTypeInterface* val)
    {
        try
        {
            // The pointer arithmetic assumes val came from this module's DocumentTypeObject, whose
            // COM base sits at offset 12. An interface built any other way would give a wrong root
            // address.
            if (val != null)
            {
                // The incoming interface pointer sits 12 bytes into its DocumentTypeObject, so
                // subtracting 12 gives the object start. The document-type root lies 48 bytes past
                // that start, for a net shift of +36.
                CaldaVel.AssureID.SDK.TransactionDocument.DocumentType __temppval = GetDocumentType((DocumentTypeRoot*)((nint)val - 12 + 48));
                GetSession((SessionRoot*)((nint)pthisBIO + 40)).ManualDocumentType = __temppval;
            }
            else
            {
                // A null interface clears the manual document type rather than being rejected, so
                // null is a valid "unset" value here.
                GetSession((SessionRoot*)((nint)pthisBIO + 40)).ManualDocumentType = null;
            }
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// ContactlessChipReadEnabled uses the same -1/0 VARIANT_BOOL mapping as the other boolean
    /// getters.
    /// </summary>
    internal static unsafe int GetContactlessChipReadEnabled(AdminObject* pthisBIO, short* pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *pVal = 0;
        try
        {
            short __retVal;
            __retVal = -1;
            if (!GetSession((SessionRoot*)((nint)pthisBIO + 40)).ContactlessChipReadEnabled) __retVal = (short)~__retVal;
            *pVal = __retVal;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int PutContactlessChipReadEnabled(AdminObject* pthisBIO, short val)
    {
        try
        {
            bool __temp_0001;
            __temp_0001 = val == -1;
            // As with AutoDispose, only -1 turns chip reading on. 1 and 0 both store false.
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).ContactlessChipReadEnabled = __temp_0001;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// ContinueDocument forwards with no arguments. Which document it resumes is decided by the
    /// session.
    /// </summary>
    internal static unsafe int ContinueDocument(AdminObject* pthisBIO)
    {
        try
        {
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).ContinueDocument();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// PresentationCorrection follows the same VARIANT_BOOL getter pattern as
    /// OrientationCorrection.
    /// </summary>
    internal static unsafe int GetPresentationCorrection(AdminObject* pthisBIO, short* pVal)
    {
        if (pVal == null) return E_INVALIDARG;
        *pVal = 0;
        try
        {
            short __retVal;
            __retVal = -1;
            if (!GetSession((SessionRoot*)((nint)pthisBIO + 40)).PresentationCorrection) __retVal = (short)~__retVal;
            *pVal = __retVal;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int PutPresentationCorrection(AdminObject* pthisBIO, short val)
    {
        try
        {
            bool __temp_0001;
            __temp_0001 = val == -1;
            // Tracing values: -1 enables presentation correction, and any other short, such as 1,
            // disables it.
            GetSession((SessionRoot*)((nint)pthisBIO + 40)).PresentationCorrection = __temp_0001;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// InitSessionRoot must have run on _this first. Otherwise the first four bytes hold no handle
    /// and the conversion to GCHandle fails.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe SessionRoot* SetSession(SessionRoot* _this, AssureIDSession va_manageable)
    {
        // The session root holds a GCHandle stored as a 32-bit integer in its first four bytes.
        // This reads that integer back as the handle and retargets it, so the native object keeps
        // one handle for its whole life and only the managed target changes.
        GCHandle h_manageable = (GCHandle)new IntPtr(*(int*)_this);
        // Assigning Target replaces whatever session the handle pointed to before. The old session
        // is not closed here, so callers must close it first if it should not linger.
        h_manageable.Target = va_manageable;
        // Returning the root lets a caller chain this directly after InitSessionRoot.
        return _this;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe AssureIDSession GetSession(SessionRoot* _this)
    {
        // This recovers the handle from the same 4-byte slot that InitSessionRoot wrote. If
        // FreeSessionRoot has already zeroed the slot, the cast yields an unallocated handle and
        // reading Target throws.
        GCHandle h_manageable = (GCHandle)new IntPtr(*(int*)_this);
        // Target stays null until SetSession has run, so every accessor below relies on a session
        // having been attached after InitSessionRoot.
        return (AssureIDSession)h_manageable.Target;
    }

    /// <summary>
    /// Event handlers receive a pointer 12 bytes into the event source. Stepping back 12 gives the
    /// AdminEventSource that FireEvent expects, and the same offset is used by every RaiseEvent
    /// helper below.
    /// </summary>
    internal static unsafe void RaiseEvent3(AdminEventSource* pthisBIO, Event3Args* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 3, (EventArgsBase*)args);

    /// <summary>
    /// Events 4, 5, 10, 11, 12 and 22 share CommonEventArgs. Only the numeric ID passed to
    /// FireEvent tells them apart.
    /// </summary>
    internal static unsafe void RaiseEvent4(AdminEventSource* pthisBIO, CommonEventArgs* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 4, (EventArgsBase*)args);

    internal static unsafe void RaiseEvent5(AdminEventSource* pthisBIO, CommonEventArgs* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 5, (EventArgsBase*)args);

    /// <summary>
    /// Event 22 is raised with the same argument type as events 4 and 5. Declaration order has no
    /// effect, because the ID literal is what FireEvent receives.
    /// </summary>
    internal static unsafe void RaiseEvent22(AdminEventSource* pthisBIO, CommonEventArgs* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 22, (EventArgsBase*)args);

    /// <summary>
    /// Events 6 through 9 each use their own argument struct. Each is reduced to EventArgsBase
    /// before FireEvent sees it, so its layout must begin with that base.
    /// </summary>
    internal static unsafe void RaiseEvent6(AdminEventSource* pthisBIO, Event6Args* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 6, (EventArgsBase*)args);

    internal static unsafe void RaiseEvent7(AdminEventSource* pthisBIO, Event7Args* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 7, (EventArgsBase*)args);

    internal static unsafe void RaiseEvent8(AdminEventSource* pthisBIO, Event8Args* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 8, (EventArgsBase*)args);

    internal static unsafe void RaiseEvent9(AdminEventSource* pthisBIO, Event9Args* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 9, (EventArgsBase*)args);

    internal static unsafe void RaiseEvent10(AdminEventSource* pthisBIO, CommonEventArgs* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 10, (EventArgsBase*)args);

    internal static unsafe void RaiseEvent11(AdminEventSource* pthisBIO, CommonEventArgs* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 11, (EventArgsBase*)args);

    internal static unsafe void RaiseEvent12(AdminEventSource* pthisBIO, CommonEventArgs* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 12, (EventArgsBase*)args);

    /// <summary>
    /// Event 13 passes its Event13Args, cast to EventArgsBase, with ID 13.
    /// </summary>
    internal static unsafe void RaiseEvent13(AdminEventSource* pthisBIO, Event13Args* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 13, (EventArgsBase*)args);

    /// <summary>
    /// Event 14 reuses the Event13Args layout, so both events share one argument shape.
    /// </summary>
    internal static unsafe void RaiseEvent14(AdminEventSource* pthisBIO, Event13Args* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 14, (EventArgsBase*)args);

    /// <summary>
    /// Events 15, 16, 17 and 20 carry no payload, so FireEvent gets a null argument block.
    /// </summary>
    internal static unsafe void RaiseEvent15(AdminEventSource* pthisBIO) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 15, null);

    /// <summary>
    /// Event 16 sends a null argument block, so FireEvent must tolerate null for this ID.
    /// </summary>
    internal static unsafe void RaiseEvent16(AdminEventSource* pthisBIO) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 16, null);

    internal static unsafe void RaiseEvent17(AdminEventSource* pthisBIO) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 17, null);

    /// <summary>
    /// RaiseEvent19 is declared ahead of RaiseEvent18. Each still sends its own ID, so the order
    /// does not matter.
    /// </summary>
    internal static unsafe void RaiseEvent19(AdminEventSource* pthisBIO, Event19Args* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 19, (EventArgsBase*)args);

    internal static unsafe void RaiseEvent18(AdminEventSource* pthisBIO, Event18Args* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 18, (EventArgsBase*)args);

    internal static unsafe void RaiseEvent20(AdminEventSource* pthisBIO) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 20, null);

    /// <summary>
    /// Event 21 is the last numbered event here. Its Event21Args is passed through the same
    /// base-pointer cast.
    /// </summary>
    internal static unsafe void RaiseEvent21(AdminEventSource* pthisBIO, Event21Args* args) => FireEvent((AdminEventSource*)((nint)pthisBIO - 12), 21, (EventArgsBase*)args);

    /// <summary>
    /// The wrapper is initialized through its base part only and returned so the call can be
    /// chained.
    /// </summary>
    internal static unsafe ComObjectWrapper* InitializeWrapper(ComObjectWrapper* _this)
    {
        // The cast requires ComObjectWrapper to start with its ComObjectBase, so the base
        // initializer writes into the wrapper's first bytes.
        InitializeBase((ComObjectBase*)_this);
        return _this;
    }

    /// <summary>
    /// This must run once for each session root before SetSession or GetSession, and
    /// FreeSessionRoot must be called exactly once to release the handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe SessionRoot* InitSessionRoot(SessionRoot* _this)
    {
        // A handle is allocated with a null target so the slot always holds a valid handle from
        // construction onward. SetSession can then retarget it without allocating.
        IntPtr h_manageable = (IntPtr)GCHandle.Alloc(null);
        *(int*)_this = h_manageable.ToInt32();
        // The root is returned so construction can continue with SetSession in one expression.
        return _this;
    }

    /// <summary>
    /// A second call reads the zeroed slot, and converting zero to a GCHandle throws
    /// InvalidOperationException, so double frees fail loudly rather than silently.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeSessionRoot(SessionRoot* _this)
    {
        // Free must run exactly once per InitSessionRoot. The slot is zeroed afterwards so a stale
        // value is not mistaken for a live handle.
        GCHandle h_manageable = (GCHandle)new IntPtr(*(int*)_this);
        // Freeing the handle does not close or dispose the attached session. It only drops this
        // reference, so the session must be closed beforehand if that matters.
        h_manageable.Free();
        *(int*)_this = 0;
    }
}
