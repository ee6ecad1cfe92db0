/*
 * Keeps managed SDK objects reachable from native structures by storing a GCHandle value in the
 * first 4-byte word of each marshaler or event-args root. Each slot goes through a fixed
 * lifecycle: CreateHandle writes an empty handle into it, SetTarget attaches a managed object,
 * GetTarget reads that object back with a cast, and FreeHandle releases the handle and zeroes the
 * word. A slot must be created before it is set or read, and must not be touched after it is
 * freed. TidyVector and DestroyRange take apart native vectors of document types and reader infos,
 * element by element, over a begin/end range. The remaining members serve the event-argument COM
 * objects: they find the object root and critical section at fixed byte offsets, pair Lock with
 * Unlock, report success from FinalConstruct, and forward each ComObjectN to a for destruction.
 */
using System;
using CaldaVel.AssureID.SDK;
using CaldaVel.AssureID.SDK.Events;
using CaldaVel.AssureID.SDK.TransactionDocument;

#nullable disable
namespace COMSDK
{
  internal static partial class Module1
  {
    /// <summary>
    /// Recovers the session behind a native marshaler. The first word of the structure holds a
    /// GCHandle value, which is turned back into a handle, and its Target is cast to
    /// AssureIDSession. The cast throws InvalidCastException if the handle holds a different type,
    /// and it yields null if no object was ever attached.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe AssureIDSession GetTarget(AssureIDSessionmarshaler* pManaged)
    {
      // A zero word, such as FreeHandle leaves behind, makes GCHandle.FromIntPtr throw
      // InvalidOperationException. This read must therefore run only on a slot that has been
      // created and not yet freed.
      return (AssureIDSession) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Gives a native Transaction marshaler its managed anchor. A Normal GCHandle with no target is
    /// allocated and its value is written into the structure's first word. The same pointer is
    /// returned so construction code can chain on it. Until SetTarget runs, GetTarget on this slot
    /// returns null.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe TransactionMarshaler* CreateHandle(TransactionMarshaler* pUnmanaged)
    {
      // The handle is allocated empty so the native structure can exist before any Transaction is
      // available. At this point the handle keeps no managed object alive.
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      // Returning the input pointer lets callers treat the result as the initialised structure.
      return pUnmanaged;
    }

    /// <summary>
    /// Releases the handle stored in the first word and then writes 0 there. Every CreateHandle
    /// needs exactly one matching FreeHandle. Without it, the handle and whatever target it holds
    /// stay rooted for the life of the process. A second call finds 0 in the word, and
    /// GCHandle.FromIntPtr throws InvalidOperationException.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeHandle(TransactionMarshaler* pUnmanaged)
    {
      // Free must run before the word is zeroed, because the handle value is read from that same
      // word. Zeroing it afterwards marks the slot as released.
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Uses the same read path as the session lookup, typed to Transaction. The result is whatever
    /// SetTarget last stored, or null straight after CreateHandle.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe Transaction GetTarget(TransactionMarshaler* pManaged)
    {
      return (Transaction) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a Document marshaler. The slot holds an empty handle until
    /// SetTarget(DocumentMarshaler*, Document) fills it.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe DocumentMarshaler* CreateHandle(DocumentMarshaler* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the Document handle. Afterwards the slot reads 0, and any GetTarget or SetTarget on it
    /// throws until CreateHandle runs again.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeHandle(DocumentMarshaler* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Returns the Document last attached through SetTarget. It is null if only CreateHandle has
    /// run.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe Document GetTarget(DocumentMarshaler* pManaged)
    {
      return (Document) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a DocumentType marshaler, with the same empty-handle start as the
    /// Transaction case.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe DocumentTypeMarshaler* CreateHandle(DocumentTypeMarshaler* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the DocumentType handle and clears the word, which ends the managed object's rooting
    /// through this slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeHandle(DocumentTypeMarshaler* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Casts the stored target to DocumentType. A handle that was filled with a different type
    /// throws InvalidCastException here.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe DocumentType GetTarget(DocumentTypeMarshaler* pManaged)
    {
      return (DocumentType) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a DocumentTypeCollection marshaler. This collection handle is separate from
    /// the native _nc_DTypes vector that TidyVector empties.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe DocumentTypeCollectionMarshaler* CreateHandle(
      DocumentTypeCollectionMarshaler* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the DocumentTypeCollection handle and zeroes its word.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeHandle(DocumentTypeCollectionMarshaler* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Reads the DocumentTypeCollection attached by SetTarget back out of the handle.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe DocumentTypeCollection GetTarget(
      DocumentTypeCollectionMarshaler* pManaged)
    {
      return (DocumentTypeCollection) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Empties a native document-type vector laid out as three 4-byte words. Offset 0 holds the
    /// first element, offset 4 points one past the last, and offset 8 is a third word that is
    /// cleared as well. The method first hands the vector to a, then destroys every element in the
    /// range, passes the start address to cvh, and finally zeroes all three words.
    /// </summary>
    internal static unsafe void TidyVector(_nc_DTypes* pUnmanaged)
    {
      // A zero start word covers both a vector that was never filled and one that was already
      // tidied. In that case nothing else is touched.
      if (*(int*) pUnmanaged == 0)
        return;
      Module1.a((VectorStorage*) pUnmanaged);
      // The start and end are read from the structure at this point rather than cached beforehand.
      // That is why this step must come before the zeroing below.
      Module1.DestroyRange(pUnmanaged, (_nc_DType*) *(int*) pUnmanaged, (_nc_DType*) *(int*) ((IntPtr) pUnmanaged + 4));
      // After cvh receives the start address, all three words are zeroed. This leaves exactly the
      // state the check above treats as empty, so a second TidyVector call does nothing.
      Module1.cvh(*(int*) pUnmanaged);
      *(int*) pUnmanaged = 0;
      *(int*) ((IntPtr) pUnmanaged + 4) = 0;
      *(int*) ((IntPtr) pUnmanaged + 8) = 0;
    }

    /// <summary>
    /// Create step for a LicenseInfo marshaler. Like every CreateHandle here, it writes only the
    /// first word of the structure.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe LicenseInfoMarshaler* CreateHandle(LicenseInfoMarshaler* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the LicenseInfo handle. The word is set to 0 after Free so that a stale handle value
    /// is never left in the structure.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeHandle(LicenseInfoMarshaler* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Returns the LicenseInfo stored by SetTarget, or null if none has been attached yet.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe LicenseInfo GetTarget(LicenseInfoMarshaler* pManaged)
    {
      return (LicenseInfo) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a ReaderInfo marshaler, which holds a single managed reader entry.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ReaderInfoMarshaler* CreateHandle(ReaderInfoMarshaler* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the ReaderInfo handle and zeroes its word.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeHandle(ReaderInfoMarshaler* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Casts the stored target to ReaderInfo.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe ReaderInfo GetTarget(ReaderInfoMarshaler* pManaged)
    {
      return (ReaderInfo) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a ReaderInfoCollection marshaler. It is independent of the native
    /// _nc_ReaderInfos vector handled by TidyVector.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ReaderInfoCollectionMarshaler* CreateHandle(
      ReaderInfoCollectionMarshaler* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the ReaderInfoCollection handle and zeroes its word.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeHandle(ReaderInfoCollectionMarshaler* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Reads the ReaderInfoCollection back from the handle.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe ReaderInfoCollection GetTarget(
      ReaderInfoCollectionMarshaler* pManaged)
    {
      return (ReaderInfoCollection) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Applies the same teardown to a reader-info vector: the zero-start check, then a, then
    /// DestroyRange over the words at offsets 0 and 4, then cvh, then three zeroed words.
    /// </summary>
    internal static unsafe void TidyVector(_nc_ReaderInfos* pUnmanaged)
    {
      if (*(int*) pUnmanaged == 0)
        return;
      Module1.a((VectorStorage*) pUnmanaged);
      // Example: with a start of 0x1000 and an end of 0x100C, the range holds three 4-byte
      // elements, at 0x1000, 0x1004 and 0x1008.
      Module1.DestroyRange(pUnmanaged, (_nc_ReaderInfo*) *(int*) pUnmanaged, (_nc_ReaderInfo*) *(int*) ((IntPtr) pUnmanaged + 4));
      Module1.cvh(*(int*) pUnmanaged);
      *(int*) pUnmanaged = 0;
      *(int*) ((IntPtr) pUnmanaged + 4) = 0;
      *(int*) ((IntPtr) pUnmanaged + 8) = 0;
    }

    /// <summary>
    /// Walks the half-open range [first, last) in 4-byte steps and passes each element to a as a
    /// DocType_t. When first equals last the range is empty, and the method returns before any
    /// call. last must be first plus a multiple of 4, because the loop stops only on exact
    /// equality.
    /// </summary>
    internal static unsafe void DestroyRange(
      _nc_DTypes* pUnmanaged_vector,
      _nc_DType* pUnmanaged_first,
      _nc_DType* pUnmanaged_last)
    {
      _nc_DType* pUnmanaged = pUnmanaged_first;
      if (pUnmanaged_first == pUnmanaged_last)
        return;
      do
      {
        Module1.a((DocType_t*) pUnmanaged);
        // Example: first 0x2000 and last 0x2008 give calls at 0x2000 and 0x2004. The pointer then
        // reaches 0x2008 and the loop ends.
        pUnmanaged = (_nc_DType*) ((IntPtr) pUnmanaged + 4);
      }
      while (pUnmanaged != pUnmanaged_last);
    }

    /// <summary>
    /// Reader-info form of the same walk. Each 4-byte element is passed to a as a ReaderInfo_t.
    /// </summary>
    internal static unsafe void DestroyRange(
      _nc_ReaderInfos* pUnmanaged_vector,
      _nc_ReaderInfo* pUnmanaged_first,
      _nc_ReaderInfo* pUnmanaged_last)
    {
      _nc_ReaderInfo* pUnmanaged = pUnmanaged_first;
      if (pUnmanaged_first == pUnmanaged_last)
        return;
      do
      {
        Module1.a((ReaderInfo_t*) pUnmanaged);
        // The step is fixed at 4 bytes, matching the element spacing that TidyVector's offsets
        // assume.
        pUnmanaged = (_nc_ReaderInfo*) ((IntPtr) pUnmanaged + 4);
      }
      while (pUnmanaged != pUnmanaged_last);
    }

    /// <summary>
    /// Initialises a ComObjectRoot by passing it to cvg, viewed as ComObjectRootBase. It returns
    /// the same pointer so the call can sit inside an initialiser chain.
    /// </summary>
    internal static unsafe ComObjectRoot* ConstructObjectRoot(ComObjectRoot* pUnmanaged)
    {
      Module1.cvg((ComObjectRootBase*) pUnmanaged);
      return pUnmanaged;
    }

    /// <summary>
    /// Attaches a Transaction to the handle made by CreateHandle. The GCHandle here is a struct
    /// copy, but assigning Target writes into the shared handle entry, so later GetTarget calls on
    /// the same slot see the new object. Any previous target stops being rooted by this handle.
    /// Assigning null detaches the object while the handle stays allocated.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe TransactionMarshaler* SetTarget(
      TransactionMarshaler* pUnmanaged,
      Transaction value)
    {
      // The word must hold a live handle. A zero word, whether never created or already freed,
      // makes the conversion below throw InvalidOperationException.
      IntPtr ptr = new IntPtr(*(int*) pUnmanaged);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle) ptr;
      gcHandle.Target = (object) value;
      return pUnmanaged;
    }

    /// <summary>
    /// Attaches a Document to its slot. It overwrites rather than adds, so one marshaler always
    /// refers to at most one Document.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe DocumentMarshaler* SetTarget(
      DocumentMarshaler* pUnmanaged,
      Document value)
    {
      IntPtr ptr = new IntPtr(*(int*) pUnmanaged);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle) ptr;
      gcHandle.Target = (object) value;
      return pUnmanaged;
    }

    /// <summary>
    /// Attaches a DocumentType. The pointer is returned unchanged so the call can be chained after
    /// CreateHandle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe DocumentTypeMarshaler* SetTarget(
      DocumentTypeMarshaler* pUnmanaged,
      DocumentType value)
    {
      IntPtr ptr = new IntPtr(*(int*) pUnmanaged);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle) ptr;
      gcHandle.Target = (object) value;
      return pUnmanaged;
    }

    /// <summary>
    /// Attaches a DocumentTypeCollection to its marshaler's handle.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe DocumentTypeCollectionMarshaler* SetTarget(
      DocumentTypeCollectionMarshaler* pUnmanaged,
      DocumentTypeCollection value)
    {
      IntPtr ptr = new IntPtr(*(int*) pUnmanaged);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle) ptr;
      gcHandle.Target = (object) value;
      return pUnmanaged;
    }

    /// <summary>
    /// Attaches a LicenseInfo. GetTarget on the same slot then returns this object.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe LicenseInfoMarshaler* SetTarget(
      LicenseInfoMarshaler* pUnmanaged,
      LicenseInfo value)
    {
      IntPtr ptr = new IntPtr(*(int*) pUnmanaged);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle) ptr;
      gcHandle.Target = (object) value;
      return pUnmanaged;
    }

    /// <summary>
    /// Attaches a ReaderInfo to its marshaler's handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ReaderInfoMarshaler* SetTarget(
      ReaderInfoMarshaler* pUnmanaged,
      ReaderInfo value)
    {
      IntPtr ptr = new IntPtr(*(int*) pUnmanaged);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle) ptr;
      gcHandle.Target = (object) value;
      return pUnmanaged;
    }

    /// <summary>
    /// Attaches a ReaderInfoCollection to its marshaler's handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ReaderInfoCollectionMarshaler* SetTarget(
      ReaderInfoCollectionMarshaler* pUnmanaged,
      ReaderInfoCollection value)
    {
      IntPtr ptr = new IntPtr(*(int*) pUnmanaged);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle) ptr;
      gcHandle.Target = (object) value;
      return pUnmanaged;
    }

    /// <summary>
    /// Same root initialisation as for ComObjectRoot, applied to a ComClassRoot through the shared
    /// ComObjectRootBase view.
    /// </summary>
    internal static unsafe ComClassRoot* ConstructObjectRoot(ComClassRoot* pUnmanaged)
    {
      Module1.cvg((ComObjectRootBase*) pUnmanaged);
      return pUnmanaged;
    }

    /// <summary>
    /// Destroys a single document-type element in place via a. DestroyRange performs the same call
    /// for every element of a range.
    /// </summary>
    internal static unsafe void DestroyElement(_nc_DType* pUnmanaged)
    {
      Module1.a((DocType_t*) pUnmanaged);
    }

    /// <summary>
    /// Destroys a single reader-info element in place via a.
    /// </summary>
    internal static unsafe void DestroyElement(_nc_ReaderInfo* pUnmanaged)
    {
      Module1.a((ReaderInfo_t*) pUnmanaged);
    }

    /// <summary>
    /// The COM object root of a PlatformStatusEventArgs marshaler lies 12 bytes into the structure.
    /// For a marshaler at 0x3000, this returns 0x300C. Every event-args marshaler below uses the
    /// same offset.
    /// </summary>
    internal static unsafe ComObjectRootBase* GetObjectRoot(PlatformStatusEventArgsMarshaler* pUnmanaged)
    {
      return (ComObjectRootBase*) ((IntPtr) pUnmanaged + 12);
    }

    /// <summary>
    /// Enters the object's critical section, which sits at offset 16, four bytes past the root. For
    /// the marshaler at 0x3000, that address is 0x3010. Each Lock must be matched by an Unlock on
    /// the same pointer.
    /// </summary>
    internal static unsafe void Lock(PlatformStatusEventArgsMarshaler* pUnmanaged)
    {
      Module1.a((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    /// <summary>
    /// Passes the same offset-16 address to b. This offset and the one in Lock must always change
    /// together.
    /// </summary>
    internal static unsafe void Unlock(PlatformStatusEventArgsMarshaler* pUnmanaged)
    {
      Module1.b((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    /// <summary>
    /// Returns 0, the COM success code, so construction of this event object never fails at this
    /// step.
    /// </summary>
    internal static unsafe int FinalConstruct(PlatformStatusEventArgsMarshaler* pUnmanaged)
    {
      return 0;
    }

    /// <summary>
    /// FinalConstruct acquires nothing, so there is nothing to release here.
    /// </summary>
    internal static unsafe void FinalRelease(PlatformStatusEventArgsMarshaler* pUnmanaged)
    {
    }

    /// <summary>
    /// Root of a PlatformErrorEventArgs marshaler, found at the same 12-byte offset.
    /// </summary>
    internal static unsafe ComObjectRootBase* GetObjectRoot(PlatformErrorEventArgsMarshaler* pUnmanaged)
    {
      return (ComObjectRootBase*) ((IntPtr) pUnmanaged + 12);
    }

    /// <summary>
    /// Takes the critical section at offset 16. The matching Unlock must follow before another
    /// thread can enter.
    /// </summary>
    internal static unsafe void Lock(PlatformErrorEventArgsMarshaler* pUnmanaged)
    {
      Module1.a((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe void Unlock(PlatformErrorEventArgsMarshaler* pUnmanaged)
    {
      Module1.b((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    /// <summary>
    /// Always reports success with 0.
    /// </summary>
    internal static unsafe int FinalConstruct(
      PlatformErrorEventArgsMarshaler* pUnmanaged)
    {
      return 0;
    }

    internal static unsafe void FinalRelease(PlatformErrorEventArgsMarshaler* pUnmanaged)
    {
    }

    /// <summary>
    /// Tears down a ComObject1 by handing it to a as a ComObjectImpl1. The later Destroy overloads
    /// differ only in their pair of types.
    /// </summary>
    internal static unsafe void Destroy(ComObject1* pUnmanaged)
    {
      Module1.a((ComObjectImpl1*) pUnmanaged);
    }

    /// <summary>
    /// Root of a ReaderKeyRequestEventArgs marshaler, at offset 12.
    /// </summary>
    internal static unsafe ComObjectRootBase* GetObjectRoot(ReaderKeyRequestEventArgsMarshaler* pUnmanaged)
    {
      return (ComObjectRootBase*) ((IntPtr) pUnmanaged + 12);
    }

    /// <summary>
    /// Lock and Unlock for this type use the same offset-16 critical section as the others.
    /// </summary>
    internal static unsafe void Lock(ReaderKeyRequestEventArgsMarshaler* pUnmanaged)
    {
      Module1.a((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe void Unlock(ReaderKeyRequestEventArgsMarshaler* pUnmanaged)
    {
      Module1.b((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    /// <summary>
    /// Always returns 0, so creating this object never fails here.
    /// </summary>
    internal static unsafe int FinalConstruct(
      ReaderKeyRequestEventArgsMarshaler* pUnmanaged)
    {
      return 0;
    }

    internal static unsafe void FinalRelease(ReaderKeyRequestEventArgsMarshaler* pUnmanaged)
    {
    }

    /// <summary>
    /// Passes a ComObject2 to a as a ComObjectImpl2.
    /// </summary>
    internal static unsafe void Destroy(ComObject2* pUnmanaged)
    {
      Module1.a((ComObjectImpl2*) pUnmanaged);
    }

    /// <summary>
    /// Root of a ReaderStatusEventArgs marshaler, at offset 12.
    /// </summary>
    internal static unsafe ComObjectRootBase* GetObjectRoot(ReaderStatusEventArgsMarshaler* pUnmanaged)
    {
      return (ComObjectRootBase*) ((IntPtr) pUnmanaged + 12);
    }

    /// <summary>
    /// Enters the offset-16 critical section of the reader-status object.
    /// </summary>
    internal static unsafe void Lock(ReaderStatusEventArgsMarshaler* pUnmanaged)
    {
      Module1.a((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe void Unlock(ReaderStatusEventArgsMarshaler* pUnmanaged)
    {
      Module1.b((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe int FinalConstruct(ReaderStatusEventArgsMarshaler* pUnmanaged)
    {
      return 0;
    }

    internal static unsafe void FinalRelease(ReaderStatusEventArgsMarshaler* pUnmanaged)
    {
    }

    /// <summary>
    /// Passes a ComObject3 to a as a ComObjectImpl3.
    /// </summary>
    internal static unsafe void Destroy(ComObject3* pUnmanaged)
    {
      Module1.a((ComObjectImpl3*) pUnmanaged);
    }

    /// <summary>
    /// Root of a DocumentEventArgs marshaler, at offset 12.
    /// </summary>
    internal static unsafe ComObjectRootBase* GetObjectRoot(DocumentEventArgsMarshaler* pUnmanaged)
    {
      return (ComObjectRootBase*) ((IntPtr) pUnmanaged + 12);
    }

    /// <summary>
    /// Enters the offset-16 critical section of the document event object.
    /// </summary>
    internal static unsafe void Lock(DocumentEventArgsMarshaler* pUnmanaged)
    {
      Module1.a((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe void Unlock(DocumentEventArgsMarshaler* pUnmanaged)
    {
      Module1.b((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    /// <summary>
    /// Always returns 0, the success code.
    /// </summary>
    internal static unsafe int FinalConstruct(DocumentEventArgsMarshaler* pUnmanaged)
    {
      return 0;
    }

    internal static unsafe void FinalRelease(DocumentEventArgsMarshaler* pUnmanaged)
    {
    }

    /// <summary>
    /// Passes a ComObject4 to a as a ComObjectImpl4.
    /// </summary>
    internal static unsafe void Destroy(ComObject4* pUnmanaged)
    {
      Module1.a((ComObjectImpl4*) pUnmanaged);
    }

    /// <summary>
    /// Root of a DocumentImageEventArgs marshaler, at offset 12.
    /// </summary>
    internal static unsafe ComObjectRootBase* GetObjectRoot(DocumentImageEventArgsMarshaler* pUnmanaged)
    {
      return (ComObjectRootBase*) ((IntPtr) pUnmanaged + 12);
    }

    /// <summary>
    /// Enters the offset-16 critical section of the image event object. It must be paired with
    /// Unlock.
    /// </summary>
    internal static unsafe void Lock(DocumentImageEventArgsMarshaler* pUnmanaged)
    {
      Module1.a((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe void Unlock(DocumentImageEventArgsMarshaler* pUnmanaged)
    {
      Module1.b((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe int FinalConstruct(DocumentImageEventArgsMarshaler* pUnmanaged)
    {
      return 0;
    }

    internal static unsafe void FinalRelease(DocumentImageEventArgsMarshaler* pUnmanaged)
    {
    }

    /// <summary>
    /// Passes a ComObject5 to a as a ComObjectImpl5.
    /// </summary>
    internal static unsafe void Destroy(ComObject5* pUnmanaged)
    {
      Module1.a((ComObjectImpl5*) pUnmanaged);
    }

    /// <summary>
    /// Root of a DocumentRegionEventArgs marshaler, at offset 12.
    /// </summary>
    internal static unsafe ComObjectRootBase* GetObjectRoot(DocumentRegionEventArgsMarshaler* pUnmanaged)
    {
      return (ComObjectRootBase*) ((IntPtr) pUnmanaged + 12);
    }

    /// <summary>
    /// Enters the offset-16 critical section of the region event object.
    /// </summary>
    internal static unsafe void Lock(DocumentRegionEventArgsMarshaler* pUnmanaged)
    {
      Module1.a((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe void Unlock(DocumentRegionEventArgsMarshaler* pUnmanaged)
    {
      Module1.b((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe int FinalConstruct(DocumentRegionEventArgsMarshaler* pUnmanaged)
    {
      return 0;
    }

    internal static unsafe void FinalRelease(DocumentRegionEventArgsMarshaler* pUnmanaged)
    {
    }

    /// <summary>
    /// Root of a DocumentFieldEventArgs marshaler, at offset 12.
    /// </summary>
    internal static unsafe ComObjectRootBase* GetObjectRoot(DocumentFieldEventArgsMarshaler* pUnmanaged)
    {
      return (ComObjectRootBase*) ((IntPtr) pUnmanaged + 12);
    }

    /// <summary>
    /// Enters the offset-16 critical section of the field event object.
    /// </summary>
    internal static unsafe void Lock(DocumentFieldEventArgsMarshaler* pUnmanaged)
    {
      Module1.a((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe void Unlock(DocumentFieldEventArgsMarshaler* pUnmanaged)
    {
      Module1.b((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe int FinalConstruct(DocumentFieldEventArgsMarshaler* pUnmanaged)
    {
      return 0;
    }

    internal static unsafe void FinalRelease(DocumentFieldEventArgsMarshaler* pUnmanaged)
    {
    }

    /// <summary>
    /// Root of a DocumentAlertEventArgs marshaler, at offset 12.
    /// </summary>
    internal static unsafe ComObjectRootBase* GetObjectRoot(DocumentAlertEventArgsMarshaler* pUnmanaged)
    {
      return (ComObjectRootBase*) ((IntPtr) pUnmanaged + 12);
    }

    /// <summary>
    /// Enters the offset-16 critical section of the alert event object.
    /// </summary>
    internal static unsafe void Lock(DocumentAlertEventArgsMarshaler* pUnmanaged)
    {
      Module1.a((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe void Unlock(DocumentAlertEventArgsMarshaler* pUnmanaged)
    {
      Module1.b((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe int FinalConstruct(DocumentAlertEventArgsMarshaler* pUnmanaged)
    {
      return 0;
    }

    internal static unsafe void FinalRelease(DocumentAlertEventArgsMarshaler* pUnmanaged)
    {
    }

    /// <summary>
    /// Root of a TransactionEventArgs marshaler, at offset 12.
    /// </summary>
    internal static unsafe ComObjectRootBase* GetObjectRoot(TransactionEventArgsMarshaler* pUnmanaged)
    {
      return (ComObjectRootBase*) ((IntPtr) pUnmanaged + 12);
    }

    /// <summary>
    /// Enters the offset-16 critical section of the transaction event object. Unlock below releases
    /// it.
    /// </summary>
    internal static unsafe void Lock(TransactionEventArgsMarshaler* pUnmanaged)
    {
      Module1.a((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    internal static unsafe void Unlock(TransactionEventArgsMarshaler* pUnmanaged)
    {
      Module1.b((ComCriticalSection*) ((IntPtr) pUnmanaged + 16));
    }

    /// <summary>
    /// Always returns 0, so construction never fails at this step.
    /// </summary>
    internal static unsafe int FinalConstruct(TransactionEventArgsMarshaler* pUnmanaged)
    {
      return 0;
    }

    internal static unsafe void FinalRelease(TransactionEventArgsMarshaler* pUnmanaged)
    {
    }

    /// <summary>
    /// Each overload from here to ComObject15 passes its object to a as the matching ComObjectImpl
    /// type, starting with ComObject6.
    /// </summary>
    internal static unsafe void Destroy(ComObject6* pUnmanaged)
    {
      Module1.a((ComObjectImpl6*) pUnmanaged);
    }

    internal static unsafe void Destroy(ComObject7* pUnmanaged)
    {
      Module1.a((ComObjectImpl7*) pUnmanaged);
    }

    internal static unsafe void Destroy(ComObject8* pUnmanaged)
    {
      Module1.a((ComObjectImpl8*) pUnmanaged);
    }

    internal static unsafe void Destroy(ComObject9* pUnmanaged)
    {
      Module1.a((ComObjectImpl9*) pUnmanaged);
    }

    internal static unsafe void Destroy(ComObject10* pUnmanaged)
    {
      Module1.a((ComObjectImpl10*) pUnmanaged);
    }

    internal static unsafe void Destroy(ComObject11* pUnmanaged)
    {
      Module1.a((ComObjectImpl11*) pUnmanaged);
    }

    internal static unsafe void Destroy(ComObject12* pUnmanaged)
    {
      Module1.a((ComObjectImpl12*) pUnmanaged);
    }

    internal static unsafe void Destroy(ComObject13* pUnmanaged)
    {
      Module1.a((ComObjectImpl13*) pUnmanaged);
    }

    internal static unsafe void Destroy(ComObject14* pUnmanaged)
    {
      Module1.a((ComObjectImpl14*) pUnmanaged);
    }

    internal static unsafe void Destroy(ComObject15* pUnmanaged)
    {
      Module1.a((ComObjectImpl15*) pUnmanaged);
    }

    /// <summary>
    /// Event-argument roots follow the same handle lifecycle as the SDK object marshalers.
    /// CreateHandle stores an empty handle in the first word, SetTarget attaches the
    /// PlatformErrorEventArgs, GetTarget reads it, and FreeHandle releases it.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe PlatformErrorEventArgsRoot* CreateHandle(PlatformErrorEventArgsRoot* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the PlatformErrorEventArgs handle and zeroes the word. After this the event data is no
    /// longer rooted through this root.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeHandle(PlatformErrorEventArgsRoot* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Returns the attached PlatformErrorEventArgs, or null before SetTarget has run.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PlatformErrorEventArgs GetTarget(PlatformErrorEventArgsRoot* pManaged)
    {
      return (PlatformErrorEventArgs) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a DocumentEventArgs root.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe DocumentEventArgsRoot* CreateHandle(DocumentEventArgsRoot* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the DocumentEventArgs handle. Any later read of this root throws until CreateHandle
    /// runs again.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeHandle(DocumentEventArgsRoot* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Casts the stored target to DocumentEventArgs.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe DocumentEventArgs GetTarget(DocumentEventArgsRoot* pManaged)
    {
      return (DocumentEventArgs) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a DocumentImageEventArgs root.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe DocumentImageEventArgsRoot* CreateHandle(DocumentImageEventArgsRoot* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the DocumentImageEventArgs handle and zeroes its word.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeHandle(DocumentImageEventArgsRoot* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Reads back the DocumentImageEventArgs attached by SetTarget.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe DocumentImageEventArgs GetTarget(DocumentImageEventArgsRoot* pManaged)
    {
      return (DocumentImageEventArgs) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a DocumentRegionEventArgs root.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe DocumentRegionEventArgsRoot* CreateHandle(DocumentRegionEventArgsRoot* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the DocumentRegionEventArgs handle and zeroes its word.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeHandle(DocumentRegionEventArgsRoot* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Casts the stored target to DocumentRegionEventArgs.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe DocumentRegionEventArgs GetTarget(DocumentRegionEventArgsRoot* pManaged)
    {
      return (DocumentRegionEventArgs) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a DocumentFieldEventArgs root.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe DocumentFieldEventArgsRoot* CreateHandle(DocumentFieldEventArgsRoot* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the DocumentFieldEventArgs handle and zeroes its word.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeHandle(DocumentFieldEventArgsRoot* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Casts the stored target to DocumentFieldEventArgs.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe DocumentFieldEventArgs GetTarget(DocumentFieldEventArgsRoot* pManaged)
    {
      return (DocumentFieldEventArgs) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a DocumentAlertEventArgs root.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe DocumentAlertEventArgsRoot* CreateHandle(DocumentAlertEventArgsRoot* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the DocumentAlertEventArgs handle and zeroes its word.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeHandle(DocumentAlertEventArgsRoot* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Casts the stored target to DocumentAlertEventArgs.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe DocumentAlertEventArgs GetTarget(DocumentAlertEventArgsRoot* pManaged)
    {
      return (DocumentAlertEventArgs) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a TransactionEventArgs root.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe TransactionEventArgsRoot* CreateHandle(TransactionEventArgsRoot* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the TransactionEventArgs handle and zeroes its word.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeHandle(TransactionEventArgsRoot* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Casts the stored target to TransactionEventArgs.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe TransactionEventArgs GetTarget(TransactionEventArgsRoot* pManaged)
    {
      return (TransactionEventArgs) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a ReaderKeyRequestEventArgs root.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ReaderKeyRequestEventArgsRoot* CreateHandle(ReaderKeyRequestEventArgsRoot* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the ReaderKeyRequestEventArgs handle and zeroes its word.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeHandle(ReaderKeyRequestEventArgsRoot* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Casts the stored target to ReaderKeyRequestEventArgs.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe ReaderKeyRequestEventArgs GetTarget(ReaderKeyRequestEventArgsRoot* pManaged)
    {
      return (ReaderKeyRequestEventArgs) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a PlatformStatusEventArgs root.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe PlatformStatusEventArgsRoot* CreateHandle(PlatformStatusEventArgsRoot* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the PlatformStatusEventArgs handle and zeroes its word.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeHandle(PlatformStatusEventArgsRoot* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Casts the stored target to PlatformStatusEventArgs.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe PlatformStatusEventArgs GetTarget(PlatformStatusEventArgsRoot* pManaged)
    {
      return (PlatformStatusEventArgs) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Create step for a ReaderStatusEventArgs root.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ReaderStatusEventArgsRoot* CreateHandle(ReaderStatusEventArgsRoot* pUnmanaged)
    {
      IntPtr ptr = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc((object) null);
      *(int*) pUnmanaged = (int) ptr.ToPointer();
      return pUnmanaged;
    }

    /// <summary>
    /// Frees the ReaderStatusEventArgs handle and zeroes its word.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeHandle(ReaderStatusEventArgsRoot* pUnmanaged)
    {
      System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pUnmanaged)).Free();
      *(int*) pUnmanaged = 0;
    }

    /// <summary>
    /// Casts the stored target to ReaderStatusEventArgs.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe ReaderStatusEventArgs GetTarget(ReaderStatusEventArgsRoot* pManaged)
    {
      return (ReaderStatusEventArgs) System.Runtime.InteropServices.GCHandle.FromIntPtr(new IntPtr(*(int*) pManaged)).Target;
    }

    /// <summary>
    /// Attaches PlatformErrorEventArgs to a root created by CreateHandle. The assignment reaches
    /// the shared handle entry even though the GCHandle value is a local copy.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe PlatformErrorEventArgsRoot* SetTarget(
      PlatformErrorEventArgsRoot* pUnmanaged,
      PlatformErrorEventArgs value)
    {
      IntPtr ptr = new IntPtr(*(int*) pUnmanaged);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle) ptr;
      gcHandle.Target = (object) value;
      return pUnmanaged;
    }

    /// <summary>
    /// Attaches DocumentEventArgs, replacing any earlier target held by the same root.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe DocumentEventArgsRoot* SetTarget(
      DocumentEventArgsRoot* pUnmanaged,
      DocumentEventArgs value)
    {
      IntPtr ptr = new IntPtr(*(int*) pUnmanaged);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle) ptr;
      gcHandle.Target = (object) value;
      return pUnmanaged;
    }

    /// <summary>
    /// Attaches DocumentImageEventArgs. The root must hold a live handle, or the conversion throws.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe DocumentImageEventArgsRoot* SetTarget(
      DocumentImageEventArgsRoot* pUnmanaged,
      DocumentImageEventArgs value)
    {
      IntPtr ptr = new IntPtr(*(int*) pUnmanaged);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle) ptr;
      gcHandle.Target = (object) value;
      return pUnmanaged;
    }

    /// <summary>
    /// Attaches DocumentRegionEventArgs and returns the root pointer unchanged for chaining.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe DocumentRegionEventArgsRoot* SetTarget(
      DocumentRegionEventArgsRoot* pUnmanaged,
      DocumentRegionEventArgs value)
    {
      IntPtr ptr = new IntPtr(*(int*) pUnmanaged);
      System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle) ptr;
      gcHandle.Target = (object) value;
      return pUnmanaged;
    }
  }
}
