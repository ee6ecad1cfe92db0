/*
 * Lets native code refer to managed SDK objects by storing a GCHandle value in the first eight
 * bytes of each native handle struct. Each handle kind has an Alloc method that creates an empty
 * Normal handle and writes its value into the slot, a Get method that turns the slot back into the
 * handle and casts its target, and a Free method that releases the handle and zeroes the slot;
 * most kinds also have a Set method that attaches the object. Calls on one slot must run as Alloc,
 * then any Set and Get calls, then exactly one Free. While allocated, the handle keeps its target
 * reachable for the garbage collector.
 */
using System;

using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;


using CaldaVel.AssureID.SDK;
using CaldaVel.AssureID.SDK.TransactionDocument;


internal partial class Module1
{

    #region E_AssureIDSession
    /// <summary>
    /// Points the allocated handle in the session slot at target and returns the same pointer, so
    /// the call can wrap the allocation, as in SetSessionTarget(AllocSessionHandle(p), session).
    /// Passing null keeps the handle but drops its reference to the previous session.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static SessionHandle* SetSessionTarget(SessionHandle* handle, AssureIDSession target)
    {
        // The slot is read as a 64-bit integer; the struct serves only as raw storage for the
        // value AllocSessionHandle wrote.
        IntPtr h = new System.IntPtr(*(long*)handle);
        // The explicit cast goes through GCHandle.FromIntPtr, which throws
        // InvalidOperationException on zero, so a slot cleared by FreeSessionHandle fails here
        // instead of reaching a released handle.
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        // GCHandle is a struct, but setting Target on this copy updates the runtime handle table
        // entry it refers to, so later reads of the same slot see the new object.
        h2.Target = target;
        return handle;
    }


    /// <summary>
    /// Returns the session the slot's handle points at, or null if no target has been set since
    /// AllocSessionHandle. A target that is not an AssureIDSession throws InvalidCastException at
    /// the cast.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static AssureIDSession GetSessionTarget(SessionHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        // A freed slot reads zero, so this conversion throws rather than returning null; null
        // comes back only from an allocated handle with no target.
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (AssureIDSession)h2.Target;
    }


    /// <summary>
    /// Creates a Normal GCHandle with no target, writes its value into the caller's SessionHandle
    /// struct and returns the same pointer. The handle occupies a runtime handle table entry until
    /// FreeSessionHandle runs, even while its target is null.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static SessionHandle* AllocSessionHandle(SessionHandle* handle)
    {
        // Alloc(null) gives an empty handle; the object is attached later with SetSessionTarget,
        // so allocation and assignment can happen at different times.
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Releases the session handle and clears the slot. After this the slot no longer keeps the
    /// session alive; a second call on the same slot reaches FromIntPtr with zero and throws
    /// InvalidOperationException.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeSessionHandle(SessionHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        // The handle is freed before the slot is cleared, because the value just read is the only
        // way back to it; the zero written next is what makes later Get, Set or Free calls on this
        // slot throw.
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Does the same read as GetSessionTarget. Example sequence on one slot: after
    /// AllocSessionHandle this returns null, after SetSessionTarget(p, s) it returns s, and after
    /// FreeSessionHandle the slot holds 0 and this call throws.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static AssureIDSession ReadSessionTarget(SessionHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (AssureIDSession)h2.Target;
    }
    #endregion

    #region E_Transaction

    /// <summary>
    /// Gives a TransactionHandle slot an empty handle in the same eight-byte layout as the session
    /// slot; SetTransactionTarget, further down, attaches the Transaction.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static TransactionHandle* AllocTransactionHandle(TransactionHandle* handle)
    {
        // The slot holds one handle value, so a second Alloc on the same slot replaces the first
        // and only the newer handle can then be freed through it; pair each call with one
        // FreeTransactionHandle.
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }


    /// <summary>
    /// Frees the transaction handle and zeroes the slot, so the Transaction is no longer rooted
    /// through it; repeating the call throws at the cast because the slot then reads zero.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeTransactionHandle(TransactionHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        // Free only ends the handle's reference; it does not dispose or otherwise touch the
        // Transaction object.
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the Transaction referenced by the slot, or null when SetTransactionTarget has not
    /// run since allocation.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static Transaction GetTransactionTarget(TransactionHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (Transaction)h2.Target;
    }
    #endregion


    #region E_TransactionDocument

    /// <summary>
    /// Allocates the DocumentHandle slot's handle with a null target; the returned pointer is the
    /// input pointer, so it can be passed straight to SetDocumentTarget.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static DocumentHandle* AllocDocumentHandle(DocumentHandle* handle)
    {
        // The value is written through a 64-bit pointer cast, so the struct behind handle must
        // provide at least eight writable bytes.
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Releases the document handle and writes zero to the slot; the Document becomes collectable
    /// once nothing else refers to it.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeDocumentHandle(DocumentHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the Document in the slot, or null when the handle was allocated without a target; a
    /// freed slot throws InvalidOperationException.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static Document GetDocumentTarget(DocumentHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (Document)h2.Target;
    }
    #endregion

    #region E_TransactionDocumentType

    /// <summary>
    /// Allocates the handle for a DocumentType slot; it starts with a null target, so
    /// GetDocumentTypeTarget returns null until SetDocumentTypeTarget runs.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static DocumentTypeHandle* AllocDocumentTypeHandle(DocumentTypeHandle* handle)
    {
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the DocumentType handle and zeroes the slot; the slot can be given a fresh handle by
    /// calling AllocDocumentTypeHandle again.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeDocumentTypeHandle(DocumentTypeHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Casts the slot's target to DocumentType; on a freed slot the GCHandle conversion throws
    /// before the cast is reached.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static DocumentType GetDocumentTypeTarget(DocumentTypeHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (DocumentType)h2.Target;
    }
    #endregion

    #region E_TransactionDocumentTypeCollection

    /// <summary>
    /// Allocates a Normal handle with no target for a DocumentTypeCollection slot and stores its
    /// value in the struct's first eight bytes.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static DocumentTypeCollectionHandle* AllocDocumentTypeCollectionHandle(DocumentTypeCollectionHandle* handle)
    {
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the collection handle and zeroes the slot; each slot owns its own handle, so this has
    /// no effect on handles held in any other slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeDocumentTypeCollectionHandle(DocumentTypeCollectionHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the DocumentTypeCollection held by the slot, or null if no target has been set.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static DocumentTypeCollection GetDocumentTypeCollectionTarget(DocumentTypeCollectionHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (DocumentTypeCollection)h2.Target;
    }
    #endregion

    #region E_LicenseInfo

    /// <summary>
    /// Allocates the LicenseInfo slot's handle with a null target; SetLicenseInfoTarget later
    /// points it at the object.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static LicenseInfoHandle* AllocLicenseInfoHandle(LicenseInfoHandle* handle)
    {
        // The LicenseInfoHandle slot follows the same eight-byte layout as the other handle structs.
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }


    /// <summary>
    /// Frees the LicenseInfo handle; the zero left in the slot makes any further Get, Set or Free
    /// on it throw InvalidOperationException.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeLicenseInfoHandle(LicenseInfoHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Reads back the LicenseInfo target, null when unset; a target of another type throws
    /// InvalidCastException.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static LicenseInfo GetLicenseInfoTarget(LicenseInfoHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (LicenseInfo)h2.Target;
    }
    #endregion

    #region E_ReaderInfo

    /// <summary>
    /// Gives a ReaderInfo slot an empty handle and returns the same pointer for chaining into
    /// SetReaderInfoTarget.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static ReaderInfoHandle* AllocReaderInfoHandle(ReaderInfoHandle* handle)
    {
        // The ReaderInfoHandle slot follows the same eight-byte layout and the same Alloc/Free pairing.
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }


    /// <summary>
    /// Frees the ReaderInfo handle and zeroes the slot; it must run once per allocation, since the
    /// zeroed slot makes a repeat call throw.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeReaderInfoHandle(ReaderInfoHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the ReaderInfo referenced by the slot, or null when allocated but unset.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static ReaderInfo GetReaderInfoTarget(ReaderInfoHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (ReaderInfo)h2.Target;
    }
    #endregion


    #region E_ReaderInfoCollection

    /// <summary>
    /// Allocates the ReaderInfoCollection slot's handle with no target; until
    /// SetReaderInfoCollectionTarget runs, reads return null.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static ReaderInfoCollectionHandle* AllocReaderInfoCollectionHandle(ReaderInfoCollectionHandle* handle)
    {
        // The ReaderInfoCollectionHandle slot follows the same eight-byte layout and the same Alloc/Free pairing.
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the collection handle and clears the slot; other slots keep their own handles and are
    /// freed separately.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeReaderInfoCollectionHandle(ReaderInfoCollectionHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the ReaderInfoCollection target or null; a cleared slot throws at the conversion.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static ReaderInfoCollection GetReaderInfoCollectionTarget(ReaderInfoCollectionHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (ReaderInfoCollection)h2.Target;
    }
    #endregion


    /// <summary>
    /// Attaches a Transaction to an already allocated handle and returns the same pointer. The slot
    /// must hold a live handle value: on a zeroed slot the cast throws, and the handle keeps the
    /// Transaction reachable until it is replaced or freed.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static TransactionHandle* SetTransactionTarget(TransactionHandle* handle, Transaction target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }


    /// <summary>
    /// Points the document slot's handle at target; assigning null releases the handle's reference
    /// to the previous Document but keeps the handle allocated.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static DocumentHandle* SetDocumentTarget(DocumentHandle* handle, Document target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }

    /// <summary>
    /// Sets the DocumentType target of an allocated slot; calling it again simply replaces the
    /// referenced object in the same handle table entry.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static DocumentTypeHandle* SetDocumentTypeTarget(DocumentTypeHandle* handle, DocumentType target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }

    /// <summary>
    /// Attaches a DocumentTypeCollection to an allocated slot and returns the input pointer
    /// unchanged.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static DocumentTypeCollectionHandle* SetDocumentTypeCollectionTarget(DocumentTypeCollectionHandle* handle, DocumentTypeCollection target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }


    /// <summary>
    /// Points the LicenseInfo slot's handle at target; requires a prior AllocLicenseInfoHandle on
    /// the same slot.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static LicenseInfoHandle* SetLicenseInfoTarget(LicenseInfoHandle* handle, LicenseInfo target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }


    /// <summary>
    /// Sets the ReaderInfo target; the change is visible to every later GetReaderInfoTarget on the
    /// same slot, since they all resolve to the same handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static ReaderInfoHandle* SetReaderInfoTarget(ReaderInfoHandle* handle, ReaderInfo target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }


    /// <summary>
    /// Attaches a ReaderInfoCollection to an allocated slot; on a freed slot the conversion throws
    /// InvalidOperationException.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static ReaderInfoCollectionHandle* SetReaderInfoCollectionTarget(ReaderInfoCollectionHandle* handle, ReaderInfoCollection target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }

    /// <summary>
    /// Allocates an empty handle for a PlatformErrorEventArgs slot in the same layout as the object
    /// slots above.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static PlatformErrorEventArgsHandle* AllocPlatformErrorEventArgsHandle(PlatformErrorEventArgsHandle* handle)
    {
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the PlatformErrorEventArgs handle and zeroes the slot, ending the handle's reference
    /// to the event arguments.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreePlatformErrorEventArgsHandle(PlatformErrorEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the PlatformErrorEventArgs target, or null when unset; the fully qualified type is
    /// the one the cast checks.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static CaldaVel.AssureID.SDK.Events.PlatformErrorEventArgs GetPlatformErrorEventArgsTarget(PlatformErrorEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (CaldaVel.AssureID.SDK.Events.PlatformErrorEventArgs)h2.Target;
    }


    /// <summary>
    /// Allocates an empty handle for a DocumentEventArgs slot; SetDocumentEventArgsTarget attaches
    /// the arguments.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static DocumentEventArgsHandle* AllocDocumentEventArgsHandle(DocumentEventArgsHandle* handle)
    {
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the DocumentEventArgs handle and clears the slot; a second call on the same slot
    /// throws.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeDocumentEventArgsHandle(DocumentEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the DocumentEventArgs held by the slot, or null when none was set.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static CaldaVel.AssureID.SDK.Events.DocumentEventArgs GetDocumentEventArgsTarget(DocumentEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (CaldaVel.AssureID.SDK.Events.DocumentEventArgs)h2.Target;
    }


    /// <summary>
    /// Allocates an empty handle for a DocumentImageEventArgs slot and returns the same pointer.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static DocumentImageEventArgsHandle* AllocDocumentImageEventArgsHandle(DocumentImageEventArgsHandle* handle)
    {
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }


    /// <summary>
    /// Frees the DocumentImageEventArgs handle and writes zero so the slot cannot reach the
    /// released handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeDocumentImageEventArgsHandle(DocumentImageEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Casts the slot's target to DocumentImageEventArgs; null passes the cast, a different type
    /// throws InvalidCastException.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static CaldaVel.AssureID.SDK.Events.DocumentImageEventArgs GetDocumentImageEventArgsTarget(DocumentImageEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (CaldaVel.AssureID.SDK.Events.DocumentImageEventArgs)h2.Target;
    }


    /// <summary>
    /// Allocates an empty handle for a DocumentRegionEventArgs slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static DocumentRegionEventArgsHandle* AllocDocumentRegionEventArgsHandle(DocumentRegionEventArgsHandle* handle)
    {
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the DocumentRegionEventArgs handle and zeroes the slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeDocumentRegionEventArgsHandle(DocumentRegionEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the DocumentRegionEventArgs target or null; throws on a freed slot.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static CaldaVel.AssureID.SDK.Events.DocumentRegionEventArgs GetDocumentRegionEventArgsTarget(DocumentRegionEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (CaldaVel.AssureID.SDK.Events.DocumentRegionEventArgs)h2.Target;
    }


    /// <summary>
    /// Allocates an empty handle for a DocumentFieldEventArgs slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static DocumentFieldEventArgsHandle* AllocDocumentFieldEventArgsHandle(DocumentFieldEventArgsHandle* handle)
    {
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the DocumentFieldEventArgs handle and clears the slot to zero.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeDocumentFieldEventArgsHandle(DocumentFieldEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the DocumentFieldEventArgs in the slot, or null if unset.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static CaldaVel.AssureID.SDK.Events.DocumentFieldEventArgs GetDocumentFieldEventArgsTarget(DocumentFieldEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (CaldaVel.AssureID.SDK.Events.DocumentFieldEventArgs)h2.Target;
    }


    /// <summary>
    /// Allocates an empty handle for a DocumentAlertEventArgs slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static DocumentAlertEventArgsHandle* AllocDocumentAlertEventArgsHandle(DocumentAlertEventArgsHandle* handle)
    {
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the DocumentAlertEventArgs handle and zeroes the slot, so later use of the slot
    /// throws.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeDocumentAlertEventArgsHandle(DocumentAlertEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the DocumentAlertEventArgs target, or null when the handle has none.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static CaldaVel.AssureID.SDK.Events.DocumentAlertEventArgs GetDocumentAlertEventArgsTarget(DocumentAlertEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (CaldaVel.AssureID.SDK.Events.DocumentAlertEventArgs)h2.Target;
    }

    /// <summary>
    /// Allocates an empty handle for a TransactionEventArgs slot with the same eight-byte layout.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static TransactionEventArgsHandle* AllocTransactionEventArgsHandle(TransactionEventArgsHandle* handle)
    {
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }


    /// <summary>
    /// Frees the TransactionEventArgs handle and clears the slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeTransactionEventArgsHandle(TransactionEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the TransactionEventArgs target; this handle starts with a null target, so the
    /// result stays null until a target is assigned.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static CaldaVel.AssureID.SDK.Events.TransactionEventArgs GetTransactionEventArgsTarget(TransactionEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (CaldaVel.AssureID.SDK.Events.TransactionEventArgs)h2.Target;
    }


    /// <summary>
    /// Allocates an empty handle for a ReaderKeyRequestEventArgs slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static ReaderKeyRequestEventArgsHandle* AllocReaderKeyRequestEventArgsHandle(ReaderKeyRequestEventArgsHandle* handle)
    {
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the ReaderKeyRequestEventArgs handle and zeroes the slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeReaderKeyRequestEventArgsHandle(ReaderKeyRequestEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the ReaderKeyRequestEventArgs held by the slot, or null.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static CaldaVel.AssureID.SDK.Events.ReaderKeyRequestEventArgs GetReaderKeyRequestEventArgsTarget(ReaderKeyRequestEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (CaldaVel.AssureID.SDK.Events.ReaderKeyRequestEventArgs)h2.Target;
    }


    /// <summary>
    /// Allocates an empty handle for a PlatformStatusEventArgs slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    unsafe internal static PlatformStatusEventArgsHandle* AllocPlatformStatusEventArgsHandle(PlatformStatusEventArgsHandle* handle)
    {
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the PlatformStatusEventArgs handle and writes zero to the slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreePlatformStatusEventArgsHandle(PlatformStatusEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the PlatformStatusEventArgs target or null; a freed slot throws at the conversion.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static CaldaVel.AssureID.SDK.Events.PlatformStatusEventArgs GetPlatformStatusEventArgsTarget(PlatformStatusEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (CaldaVel.AssureID.SDK.Events.PlatformStatusEventArgs)h2.Target;
    }


    /// <summary>
    /// Allocates an empty handle for a ReaderStatusEventArgs slot.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static ReaderStatusEventArgsHandle* AllocReaderStatusEventArgsHandle(ReaderStatusEventArgsHandle* handle)
    {
        IntPtr h = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(long*)handle = (long)h.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the ReaderStatusEventArgs handle and clears the slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static void FreeReaderStatusEventArgsHandle(ReaderStatusEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Free();
        *(long*)handle = 0L;
    }


    /// <summary>
    /// Returns the ReaderStatusEventArgs in the slot, or null when unset.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static CaldaVel.AssureID.SDK.Events.ReaderStatusEventArgs GetReaderStatusEventArgsTarget(ReaderStatusEventArgsHandle* handle)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        return (CaldaVel.AssureID.SDK.Events.ReaderStatusEventArgs)h2.Target;
    }


    /// <summary>
    /// Points an allocated PlatformErrorEventArgs handle at target and returns the same pointer, so
    /// it can wrap AllocPlatformErrorEventArgsHandle.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static PlatformErrorEventArgsHandle* SetPlatformErrorEventArgsTarget(PlatformErrorEventArgsHandle* handle, CaldaVel.AssureID.SDK.Events.PlatformErrorEventArgs target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }


    /// <summary>
    /// Sets the DocumentEventArgs target on an allocated slot; the handle keeps the arguments
    /// reachable until FreeDocumentEventArgsHandle runs.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static DocumentEventArgsHandle* SetDocumentEventArgsTarget(DocumentEventArgsHandle* handle, CaldaVel.AssureID.SDK.Events.DocumentEventArgs target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }


    /// <summary>
    /// Sets the DocumentImageEventArgs target on an allocated slot and returns the input pointer.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static DocumentImageEventArgsHandle* SetDocumentImageEventArgsTarget(DocumentImageEventArgsHandle* handle, CaldaVel.AssureID.SDK.Events.DocumentImageEventArgs target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }


    /// <summary>
    /// Sets the DocumentRegionEventArgs target; assigning null keeps the handle but drops its
    /// reference.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static DocumentRegionEventArgsHandle* SetDocumentRegionEventArgsTarget(DocumentRegionEventArgsHandle* handle, CaldaVel.AssureID.SDK.Events.DocumentRegionEventArgs target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }


    /// <summary>
    /// Sets the DocumentFieldEventArgs target on an allocated slot; throws if the slot was already
    /// freed.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static DocumentFieldEventArgsHandle* SetDocumentFieldEventArgsTarget(DocumentFieldEventArgsHandle* handle, CaldaVel.AssureID.SDK.Events.DocumentFieldEventArgs target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }


    /// <summary>
    /// Sets the DocumentAlertEventArgs target and returns the same pointer for chaining.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    unsafe internal static DocumentAlertEventArgsHandle* SetDocumentAlertEventArgsTarget(DocumentAlertEventArgsHandle* handle, CaldaVel.AssureID.SDK.Events.DocumentAlertEventArgs target)
    {
        IntPtr h = new System.IntPtr(*(long*)handle);
        System.Runtime.InteropServices.GCHandle h2 = (System.Runtime.InteropServices.GCHandle)h;
        h2.Target = target;
        return handle;
    }
}
