/*
 * Bridges native callers to managed reader and recognized-text objects: each native object keeps a
 * GCHandle at a fixed offset, and the getters resolve it, copy one property into a caller-supplied
 * out pointer, and return 0 or an HRESULT. Booleans come back as -1 or 0, dates as OLE Automation
 * doubles, and strings as new BSTRs. Collection counts first call SynchronizeItems and then
 * measure a vector of 4-byte smart pointers. The vector helpers append, release and free that
 * storage. The handle helpers run a fixed life cycle: Construct allocates the handle, Assign sets
 * its target, Get or Dereference reads it, and Destruct frees it.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using CaldaVel.AssureID.SDK;
using CaldaVel.AssureID.SDK.Events;
using CaldaVel.AssureID.SDK.Text;

#nullable enable

unsafe internal partial class Module1 {

    /// <summary>
    /// Reports the reader's Calibrated flag as a 16-bit boolean, where true is -1 and false is 0.
    /// </summary>
    internal static int SDKReaderInfoIsCalibrated_(sdk_ReaderInfo* self, short* pbvis) {
        // A null out pointer is rejected with E_INVALIDARG before anything is written.
        if (pbvis == null) {
            return E_INVALIDARG;
        }

        *pbvis = 0;

        // The out value is zeroed before the try, so a caller that gets a failure code still reads
        // false rather than stale memory.
        try {
            // Starts with all bits set; a false flag flips it with ~, so -1 becomes 0. Example:
            // Calibrated true keeps -1, which casts to short -1; false gives 0.
            int num = -1;

            // The managed ReaderInfo is reached through the handle stored 36 bytes into the native
            // object, and every reader-info getter here uses that same offset.
            if (!GetReaderInfo((gcroot_ReaderInfo*)((byte*)self + 36)).Calibrated) {
                num = ~num;
            }

            var value = (short)num;
            *pbvis = value;
        } catch (Exception e) {
            // Any managed exception, including one thrown while resolving the handle, becomes an
            // HRESULT instead of reaching the native caller.
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Returns the calibration date as an OLE Automation date: a double holding whole days, with
    /// the time of day as the fraction.
    /// </summary>
    internal static int SDKReaderInfoGetDeviceCalibrationDate_(sdk_ReaderInfo* self, double* date) {
        if (date == null) {
            return E_INVALIDARG;
        }

        *date = 0.0;

        try {
            // If the property or ToOADate throws, the catch returns the HRESULT and *date keeps
            // the 0.0 written above.
            var value = GetReaderInfo((gcroot_ReaderInfo*)((byte*)self + 36)).CalibrationDate;
            *date = value.ToOADate();
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// The managed trigger mode is cast to the native enum, so its numeric value carries over
    /// unchanged; on failure *triggerMode stays 0.
    /// </summary>
    internal static int SDKReaderInfoGetDocumentTriggerMode_(sdk_ReaderInfo* self, DocumentTriggerType* triggerMode) {
        if (triggerMode == null) {
            return E_INVALIDARG;
        }

        *triggerMode = 0;

        try {
            *triggerMode = (DocumentTriggerType)GetReaderInfo((gcroot_ReaderInfo*)((byte*)self + 36)).DocumentTriggerMode;
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Uses the same -1/0 encoding as SDKReaderInfoIsCalibrated_, here for DocumentDetectEnabled.
    /// </summary>
    internal static int SDKReaderInfoIsDocumentDetectEnabled_(sdk_ReaderInfo* self, short* pbvis) {
        if (pbvis == null) {
            return E_INVALIDARG;
        }

        *pbvis = 0;

        try {
            int num = -1;

            if (!GetReaderInfo((gcroot_ReaderInfo*)((byte*)self + 36)).DocumentDetectEnabled) {
                num = ~num;
            }

            var value = (short)num;
            *pbvis = value;
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Copies the duplex mode across by numeric cast; *duplexMode stays 0 if the lookup throws.
    /// </summary>
    internal static int SDKReaderInfoGetDuplexMode_(sdk_ReaderInfo* self, DuplexModeType* duplexMode) {
        if (duplexMode == null) {
            return E_INVALIDARG;
        }

        *duplexMode = 0;

        try {
            *duplexMode = (DuplexModeType)GetReaderInfo((gcroot_ReaderInfo*)((byte*)self + 36)).DuplexMode;
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Reads the reader's status by numeric cast; the out value is 0 when an exception is turned
    /// into an HRESULT.
    /// </summary>
    internal static int SDKReaderInfoGetStatus_(sdk_ReaderInfo* self, ReaderStatus* status) {
        if (status == null) {
            return E_INVALIDARG;
        }

        *status = 0;

        try {
            *status = (ReaderStatus)GetReaderInfo((gcroot_ReaderInfo*)((byte*)self + 36)).ReaderStatus;
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Reports DocumentPresent as -1 when a document is present and 0 otherwise.
    /// </summary>
    internal static int SDKReaderInfoHasDocument_(sdk_ReaderInfo* self, short* pbvis) {
        if (pbvis == null) {
            return E_INVALIDARG;
        }

        *pbvis = 0;

        try {
            int num = -1;

            if (!GetReaderInfo((gcroot_ReaderInfo*)((byte*)self + 36)).DocumentPresent) {
                num = ~num;
            }

            var value = (short)num;
            *pbvis = value;
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Returns the device version as a newly allocated BSTR whose ownership passes to the caller,
    /// who must free it.
    /// </summary>
    internal static int SDKReaderInfoGetDeviceVersion_(sdk_ReaderInfo* self, char** bstrDeviceVersion) {
        if (bstrDeviceVersion == null) {
            return E_INVALIDARG;
        }

        *(int*)bstrDeviceVersion = 0;

        // The out slot was cleared as a 32-bit value beforehand, so it stays null if the string
        // conversion throws.
        try {
            // StringToBSTR allocates the string, and its address is stored as a 32-bit integer in
            // the caller's slot.
            var value = Marshal.StringToBSTR(GetReaderInfo((gcroot_ReaderInfo*)((byte*)self + 36)).DeviceVersion);
            *(int*)bstrDeviceVersion = value.ToInt32();
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Reads the 4-byte handle value at self, turns it back into a GCHandle and casts its Target. A
    /// target of another type makes the cast throw, and the exported getters above catch that.
    /// </summary>
    [SecuritySafeCritical]
    internal static ReaderInfo GetReaderInfo(gcroot_ReaderInfo* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        return (ReaderInfo)handle.Target!;
    }

    /// <summary>
    /// Counts readers only after SynchronizeItems succeeds (non-negative status); on failure its
    /// code is returned and *pnCount stays 0.
    /// </summary>
    internal static int SDKReaderInfoCollectionGetCount_(sdk_ReaderInfoCollection* self, int* pnCount) {
        if (pnCount == null) {
            return E_INVALIDARG;
        }

        *pnCount = 0;

        // SynchronizeItems gets the pointer moved back 12 bytes, while the vector below is read
        // relative to self itself. Both offsets must change together if the layout changes.
        int status = SynchronizeItems((sdk_ReaderInfoCollection*)((byte*)self - 12));

        if (status >= 0) {
            // Begin and end of the item vector sit at offsets 44 and 48, and each element is a
            // 4-byte pointer. Example: begin 0x1000 and end 0x100C give 12 >> 2 = 3 items.
            int finish = *(int*)((byte*)self + 44 + 4);
            int start = *(int*)((byte*)self + 44 + 0);

            *pnCount = (finish - start) >> 2;
        }

        return status;
    }

    /// <summary>
    /// Appends a copy of *value to a vector laid out as three 4-byte pointers: begin at offset 0,
    /// end at 4 and capacity end at 8.
    /// </summary>
    internal static void PushBack(std.vector_ReaderInfo* self, ATL.ReaderInfoPtr* value) {
        uint last = (uint)*(int*)((byte*)self + 4);
        // Checks whether value points into the vector's own storage (begin <= value < end),
        // because Reserve may move that storage and leave value pointing at freed memory.
        bool isInside = (uint)value < last && (uint)*(int*)self <= (uint)value;

        if (isInside) {
            // The position is saved as an index before Reserve and then rebuilt from the current
            // begin. Example: begin 0x2000 and value 0x2008 give index 2; if storage moves to
            // 0x3000, source becomes 0x3008.
            int index = ((int)value - *(int*)self) >> 2;

            // Reserve runs only when end has reached capacity end; otherwise the slot at end is
            // already allocated.
            if ((int)last == *(int*)((byte*)self + 8)) {
                Reserve(self, 1u);
            }

            var source = (ATL.ReaderInfoPtr*)(index * 4 + *(int*)self);
            var end = (ATL.ReaderInfoPtr*)*(int*)((byte*)self + 4);
            // Prepares the raw 4-byte slot at the current end, and the element is then built there
            // by copy construction.
            var slot = (ATL.ReaderInfoPtr*)PlacementNew(4u, end);

            // Tracks whether CopyConstruct finished. If it throws, the finally block calls
            // PlacementDelete on the slot and the end pointer is never advanced.
            bool constructed = false;

            try {
                if (slot != null) {
                    CopyConstruct(slot, source);
                }

                constructed = true;
            } finally {
                if (!constructed) {
                    PlacementDelete(slot, end);
                }
            }

            *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 4;
        } else {
            // Here value lies outside the buffer and stays valid across Reserve, so it is copied
            // directly without the index round trip.
            if ((int)last == *(int*)((byte*)self + 8)) {
                Reserve(self, 1u);
            }

            var end = (ATL.ReaderInfoPtr*)*(int*)((byte*)self + 4);
            var slot = (ATL.ReaderInfoPtr*)PlacementNew(4u, end);

            if (slot != null) {
                CopyConstruct(slot, value);
            }

            *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 4;
        }
    }

    /// <summary>
    /// Returns the event's UncorrectedKey as a new caller-owned BSTR, read through the handle 36
    /// bytes into the native event object.
    /// </summary>
    internal static int SDKReaderKeyRequestEventArgsGetUncorrectedKey_(sdk_ReaderKeyRequestEventArgs* self, char** bstrUncorrectedKey) {
        if (bstrUncorrectedKey == null) {
            return E_INVALIDARG;
        }

        *(int*)bstrUncorrectedKey = 0;

        try {
            var value = Marshal.StringToBSTR(GetReaderKeyRequestEventArgs((gcroot_ReaderKeyRequestEventArgs*)((byte*)self + 36)).UncorrectedKey);
            *(int*)bstrUncorrectedKey = value.ToInt32();
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Resolves the handle the same way as GetReaderInfo, but casts the target to
    /// ReaderKeyRequestEventArgs.
    /// </summary>
    [SecuritySafeCritical]
    internal static ReaderKeyRequestEventArgs GetReaderKeyRequestEventArgs(gcroot_ReaderKeyRequestEventArgs* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        return (ReaderKeyRequestEventArgs)handle.Target!;
    }

    /// <summary>
    /// Copies the status carried by a reader-status event into the native enum; it stays 0 on
    /// failure.
    /// </summary>
    internal static int SDKReaderStatusEventArgsGetStatus_(sdk_ReaderStatusEventArgs* self, ReaderStatus* status) {
        if (status == null) {
            return E_INVALIDARG;
        }

        *status = 0;

        try {
            *status = (ReaderStatus)GetReaderStatusEventArgs((gcroot_ReaderStatusEventArgs*)((byte*)self + 36)).ReaderStatus;
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Hands out a native reader-info wrapper for the event's ReaderInfo, kept 40 bytes into the
    /// event object and shared by later calls.
    /// </summary>
    internal static int SDKReaderStatusEventArgsGetReaderInfo_(sdk_ReaderStatusEventArgs* self, ISDKReaderInfo** ppReaderInfo) {
        int status = 0;

        if (ppReaderInfo == null) {
            // A null out pointer yields E_POINTER here, not the E_INVALIDARG returned by the
            // scalar getters.
            return E_POINTER;
        }

        *(int*)ppReaderInfo = 0;

        var readerInfo = (ATL.ReaderInfoObject*)((byte*)self + 40);

        // The managed object is attached only when CreateIfEmpty returns true. When it returns
        // false, the wrapper already stored at offset 40 is handed out unchanged.
        if (CreateIfEmpty(readerInfo, 0)) {
            try {
                var handle = (gcroot_ReaderStatusEventArgs*)((byte*)self + 36);

                // A null managed ReaderInfo leaves status at 0, so the wrapper is still returned
                // with success but with nothing attached.
                if (GetReaderStatusEventArgs(handle).ReaderInfo != null) {
                    status = Attach(GetReaderStatusEventArgs(handle).ReaderInfo, GetRawObject(readerInfo));
                }
            } catch (Exception e) {
                status = Marshal.GetHRForException(e);
            }

            // An Attach failure or a caught exception returns before CopyTo, so *ppReaderInfo
            // stays null.
            if (status < 0) {
                return status;
            }
        }

        // CopyTo fills the caller's out pointer, and its result becomes the method's return value.
        return CopyTo(readerInfo, ppReaderInfo);
    }

    [SecuritySafeCritical]
    internal static ReaderStatusEventArgs GetReaderStatusEventArgs(gcroot_ReaderStatusEventArgs* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        return (ReaderStatusEventArgs)handle.Target!;
    }

    /// <summary>
    /// Returns the character's text as a new caller-owned BSTR; the slot stays null if the lookup
    /// or conversion throws.
    /// </summary>
    internal static int SDKTextCharacterGetContents_(sdk_TextCharacter* self, char** bstrContent) {
        if (bstrContent == null) {
            return E_INVALIDARG;
        }

        *(int*)bstrContent = 0;

        try {
            var text = GetTextCharacter((gcroot_TextCharacter*)((byte*)self + 36)).Text;
            IntPtr ptr = Marshal.StringToBSTR(text);
            *(int*)bstrContent = ptr.ToInt32();
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Copies the character's confidence as a double; it stays 0.0 when an exception is mapped to
    /// an HRESULT.
    /// </summary>
    internal static int SDKTextCharacterGetConfidenceLevel_(sdk_TextCharacter* self, double* pdConfidence) {
        if (pdConfidence == null) {
            return E_INVALIDARG;
        }

        *pdConfidence = 0.0;

        try {
            *pdConfidence = GetTextCharacter((gcroot_TextCharacter*)((byte*)self + 36)).Confidence;
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Reads the 4-byte handle value at self and casts its target to TextCharacter.
    /// </summary>
    [SecuritySafeCritical]
    internal static TextCharacter GetTextCharacter(gcroot_TextCharacter* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        return (TextCharacter)handle.Target!;
    }

    /// <summary>
    /// The object-root part of a text character begins 12 bytes into the native object.
    /// </summary>
    internal static sdk_ObjectRoot* GetObjectRoot(sdk_TextCharacter* self) {
        return (sdk_ObjectRoot*)((byte*)self + 12);
    }

    /// <summary>
    /// Enters the critical section 16 bytes into the object, and each call must be paired with
    /// Unlock on the same object.
    /// </summary>
    internal static void Lock(sdk_TextCharacter* self) {
        Enter((ATL.CriticalSection*)((byte*)self + 16));
    }

    internal static void Unlock(sdk_TextCharacter* self) {
        Leave((ATL.CriticalSection*)((byte*)self + 16));
    }

    /// <summary>
    /// Needs no extra setup, so it reports success with 0.
    /// </summary>
    internal static int FinalConstruct(sdk_TextCharacter* self) {
        return 0;
    }

    internal static void FinalRelease(sdk_TextCharacter* self) { }

    /// <summary>
    /// Counts characters the same way as readers: it synchronizes through the pointer moved back
    /// 12, then takes (end - begin) &gt;&gt; 2 from offsets 48 and 44.
    /// </summary>
    internal static int SDKTextCharacterCollectionGetCount_(sdk_TextCharacterCollection* self, int* pnCharacters) {
        if (pnCharacters == null) {
            return E_INVALIDARG;
        }

        *pnCharacters = 0;

        int status = SynchronizeItems((sdk_TextCharacterCollection*)((byte*)self - 12));

        if (status >= 0) {
            int finish = *(int*)((byte*)self + 44 + 4);
            int start = *(int*)((byte*)self + 44 + 0);

            *pnCharacters = (finish - start) >> 2;
        }

        return status;
    }

    /// <summary>
    /// Releases the reference held by a single smart-pointer element.
    /// </summary>
    internal static void Destroy(ATL.TextCharacterPtr* self) {
        Release((ATL.TextCharacterPtrBase*)self);
    }

    [SecuritySafeCritical]
    internal static TextCharacterCollection GetTextCharacterCollection(gcroot_TextCharacterCollection* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        return (TextCharacterCollection)handle.Target!;
    }

    /// <summary>
    /// Appends to a text-character vector with the same layout and self-reference handling as the
    /// reader-info PushBack.
    /// </summary>
    internal static void PushBack(std.vector_TextCharacter* self, ATL.TextCharacterPtr* value) {
        uint last = (uint)*(int*)((byte*)self + 4);
        bool isInside = (uint)value < last && (uint)*(int*)self <= (uint)value;

        if (isInside) {
            // Example: begin 0x4000 and value 0x400C give index 3, so the copy reads element 3
            // even if Reserve moves the buffer.
            int index = ((int)value - *(int*)self) >> 2;

            if ((int)last == *(int*)((byte*)self + 8)) {
                Reserve(self, 1u);
            }

            var source = (ATL.TextCharacterPtr*)(index * 4 + *(int*)self);
            var end = (ATL.TextCharacterPtr*)*(int*)((byte*)self + 4);
            var slot = (ATL.TextCharacterPtr*)PlacementNew(4u, end);

            bool constructed = false;

            try {
                if (slot != null) {
                    CopyConstruct(slot, source);
                }

                constructed = true;
            } finally {
                if (!constructed) {
                    PlacementDelete(slot, end);
                }
            }

            *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 4;
        } else {
            if ((int)last == *(int*)((byte*)self + 8)) {
                Reserve(self, 1u);
            }

            var end = (ATL.TextCharacterPtr*)*(int*)((byte*)self + 4);
            var slot = (ATL.TextCharacterPtr*)PlacementNew(4u, end);

            if (slot != null) {
                CopyConstruct(slot, value);
            }

            *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 4;
        }
    }

    /// <summary>
    /// Allocates a GCHandle with a null target and stores its value in the first 4 bytes. Assign
    /// sets the target later, and Destruct frees the handle.
    /// </summary>
    [SecuritySafeCritical][DebuggerStepThrough]
    internal static gcroot_TextCharacter* Construct(gcroot_TextCharacter* self) {
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(int*)self = handle.ToInt32();
        return self;
    }

    /// <summary>
    /// Frees the handle and zeroes the stored value, so the slot no longer refers to a live handle.
    /// </summary>
    [SecurityCritical][DebuggerStepThrough]
    internal static void Destruct(gcroot_TextCharacter* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle target = (GCHandle)ptr;
        target.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Performs the same lookup as GetTextCharacter.
    /// </summary>
    [SecuritySafeCritical]
    internal static TextCharacter DereferenceTextCharacter(gcroot_TextCharacter* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        return (TextCharacter)handle.Target!;
    }

    /// <summary>
    /// Releases each 4-byte element from first up to, but not including, last. An empty range
    /// (first == last) releases nothing, and the buffer itself is left allocated.
    /// </summary>
    internal static void DestroyRange(std.vector_TextCharacter* self, ATL.TextCharacterPtr* first, ATL.TextCharacterPtr* last) {
        ATL.TextCharacterPtr* iter = first;

        if (first != last) {
            do {
                Release((ATL.TextCharacterPtrBase*)iter);
                iter = (ATL.TextCharacterPtr*)((byte*)iter + 4);
            } while (iter != last);
        }
    }

    /// <summary>
    /// Replaces the target of the existing handle in place, leaving the stored handle value
    /// unchanged, so Construct must have run first.
    /// </summary>
    [DebuggerStepThrough][SecurityCritical]
    internal static gcroot_TextCharacter* Assign(gcroot_TextCharacter* self, TextCharacter value) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        handle.Target = value;
        return self;
    }

    /// <summary>
    /// The collection's object root is also 12 bytes in, the same offset as for single text items.
    /// </summary>
    internal static sdk_ObjectRoot* GetObjectRoot(sdk_TextCharacterCollection* self) {
        return (sdk_ObjectRoot*)((byte*)self + 12);
    }

    /// <summary>
    /// The collection's critical section is at offset 20, four bytes further in than in the single
    /// text objects.
    /// </summary>
    internal static void Lock(sdk_TextCharacterCollection* self) {
        Enter((ATL.CriticalSection*)((byte*)self + 20));
    }

    internal static void Unlock(sdk_TextCharacterCollection* self) {
        Leave((ATL.CriticalSection*)((byte*)self + 20));
    }

    /// <summary>
    /// Needs no extra setup and returns success.
    /// </summary>
    internal static int FinalConstruct(sdk_TextCharacterCollection* self) {
        return 0;
    }

    internal static void FinalRelease(sdk_TextCharacterCollection* self) { }

    /// <summary>
    /// Returns the line's full text as a new BSTR owned by the caller.
    /// </summary>
    internal static int SDKTextLineGetContents_(sdk_TextLine* self, char** bstrContent) {
        if (bstrContent == null) {
            return E_INVALIDARG;
        }

        *(int*)bstrContent = 0;

        try {
            var text = GetTextLine((gcroot_TextLine*)((byte*)self + 36)).Text;
            IntPtr ptr = Marshal.StringToBSTR(text);
            *(int*)bstrContent = ptr.ToInt32();
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Reports the line's confidence, which stays 0.0 on failure.
    /// </summary>
    internal static int SDKTextLineGetConfidenceLevel_(sdk_TextLine* self, double* pdConfidence) {
        if (pdConfidence == null) {
            return E_INVALIDARG;
        }

        *pdConfidence = 0.0;

        try {
            *pdConfidence = GetTextLine((gcroot_TextLine*)((byte*)self + 36)).Confidence;
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Returns the line's character collection through a wrapper kept at offset 40, using the same
    /// CreateIfEmpty, Attach and CopyTo steps as the reader-info getter.
    /// </summary>
    internal static int SDKTextLineGetCharacters_(sdk_TextLine* self, ISDKTextCharacterCollection** ppCharacters) {
        int status = 0;

        if (ppCharacters == null) {
            return E_POINTER;
        }

        *(int*)ppCharacters = 0;

        var characters = (ATL.TextCharacterCollectionObject*)((byte*)self + 40);

        if (CreateIfEmpty(characters, 0)) {
            try {
                var handle = (gcroot_TextLine*)((byte*)self + 36);

                // If Characters is null, nothing is attached and the empty wrapper is still
                // returned with success.
                if (GetTextLine(handle).Characters != null) {
                    status = Attach(GetTextLine(handle).Characters, GetRawObject(characters));
                }
            } catch (Exception e) {
                status = Marshal.GetHRForException(e);
            }

            // On failure the method returns early, so *ppCharacters keeps the null written above.
            if (status < 0) {
                return status;
            }
        }

        return CopyTo(characters, ppCharacters);
    }

    [SecuritySafeCritical]
    internal static TextLine GetTextLine(gcroot_TextLine* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        return (TextLine)handle.Target!;
    }

    /// <summary>
    /// Allocates an empty handle for a character collection; Assign sets its target afterwards.
    /// </summary>
    [DebuggerStepThrough][SecuritySafeCritical]
    internal static gcroot_TextCharacterCollection* Construct(gcroot_TextCharacterCollection* self) {
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(int*)self = handle.ToInt32();
        return self;
    }

    /// <summary>
    /// Frees the collection handle and zeroes the stored value.
    /// </summary>
    [SecurityCritical][DebuggerStepThrough]
    internal static void Destruct(gcroot_TextCharacterCollection* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle target = (GCHandle)ptr;
        target.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Frees a text-character vector only when begin is non-null. It calls OrphanAll, releases
    /// every element from begin to end, deletes the buffer and zeroes all three pointers, so a
    /// second call does nothing.
    /// </summary>
    internal static void Tidy(std.vector_TextCharacter* self) {
        if (*(int*)self != 0) {
            OrphanAll((std.container_base*)self);
            DestroyRange(self, (ATL.TextCharacterPtr*)*(int*)self, (ATL.TextCharacterPtr*)*(int*)((byte*)self + 4));
            OperatorDelete((void*)*(int*)self);
            *(int*)self = 0;
            *(int*)((byte*)self + 4) = 0;
            *(int*)((byte*)self + 8) = 0;
        }
    }

    /// <summary>
    /// Points the existing collection handle at a new managed object without changing the handle
    /// value.
    /// </summary>
    [DebuggerStepThrough][SecurityCritical]
    internal static gcroot_TextCharacterCollection* Assign(gcroot_TextCharacterCollection* self, TextCharacterCollection value) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        handle.Target = value;
        return self;
    }

    /// <summary>
    /// The text line's object root starts 12 bytes in.
    /// </summary>
    internal static sdk_ObjectRoot* GetObjectRoot(sdk_TextLine* self) {
        return (sdk_ObjectRoot*)((byte*)self + 12);
    }

    /// <summary>
    /// Enters the line's critical section at offset 16; pair each call with Unlock.
    /// </summary>
    internal static void Lock(sdk_TextLine* self) {
        Enter((ATL.CriticalSection*)((byte*)self + 16));
    }

    internal static void Unlock(sdk_TextLine* self) {
        Leave((ATL.CriticalSection*)((byte*)self + 16));
    }

    /// <summary>
    /// Needs no setup and succeeds with 0.
    /// </summary>
    internal static int FinalConstruct(sdk_TextLine* self) {
        return 0;
    }

    internal static void FinalRelease(sdk_TextLine* self) { }

    /// <summary>
    /// Counts lines once SynchronizeItems succeeds, dividing the byte span between offsets 48 and
    /// 44 by 4 with a right shift of 2.
    /// </summary>
    internal static int SDKTextLineCollectionGetCount_(sdk_TextLineCollection* self, int* pnLines) {
        if (pnLines == null) {
            return E_INVALIDARG;
        }

        *pnLines = 0;

        int status = SynchronizeItems((sdk_TextLineCollection*)((byte*)self - 12));

        if (status >= 0) {
            int finish = *(int*)((byte*)self + 44 + 4);
            int start = *(int*)((byte*)self + 44 + 0);

            *pnLines = (finish - start) >> 2;
        }

        return status;
    }

    /// <summary>
    /// Releases the reference held by one text-line element.
    /// </summary>
    internal static void Destroy(ATL.TextLinePtr* self) {
        Release((ATL.TextLinePtrBase*)self);
    }

    /// <summary>
    /// Casts the handle target to TextLineCollection and throws if it is another type.
    /// </summary>
    [SecuritySafeCritical]
    internal static TextLineCollection GetTextLineCollection(gcroot_TextLineCollection* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        return (TextLineCollection)handle.Target!;
    }

    /// <summary>
    /// Appends to a text-line vector with the same three-pointer layout and in-buffer check as the
    /// other PushBack methods.
    /// </summary>
    internal static void PushBack(std.vector_TextLine* self, ATL.TextLinePtr* value) {
        uint last = (uint)*(int*)((byte*)self + 4);
        bool isInside = (uint)value < last && (uint)*(int*)self <= (uint)value;

        if (isInside) {
            // Saving the index first lets a value taken from this vector survive a reallocation by
            // Reserve.
            int index = ((int)value - *(int*)self) >> 2;

            if ((int)last == *(int*)((byte*)self + 8)) {
                Reserve(self, 1u);
            }

            var source = (ATL.TextLinePtr*)(index * 4 + *(int*)self);
            var end = (ATL.TextLinePtr*)*(int*)((byte*)self + 4);
            var slot = (ATL.TextLinePtr*)PlacementNew(4u, end);

            bool constructed = false;

            try {
                if (slot != null) {
                    CopyConstruct(slot, source);
                }

                constructed = true;
            } finally {
                if (!constructed) {
                    PlacementDelete(slot, end);
                }
            }

            *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 4;
        } else {
            if ((int)last == *(int*)((byte*)self + 8)) {
                Reserve(self, 1u);
            }

            var end = (ATL.TextLinePtr*)*(int*)((byte*)self + 4);
            var slot = (ATL.TextLinePtr*)PlacementNew(4u, end);

            if (slot != null) {
                CopyConstruct(slot, value);
            }

            *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 4;
        }
    }

    /// <summary>
    /// Allocates a null-target handle for a text line and stores it in the first 4 bytes.
    /// </summary>
    [DebuggerStepThrough][SecuritySafeCritical]
    internal static gcroot_TextLine* Construct(gcroot_TextLine* self) {
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(int*)self = handle.ToInt32();
        return self;
    }

    /// <summary>
    /// Frees the text-line handle and zeroes the slot.
    /// </summary>
    [SecurityCritical][DebuggerStepThrough]
    internal static void Destruct(gcroot_TextLine* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle target = (GCHandle)ptr;
        target.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Performs the same lookup as GetTextLine.
    /// </summary>
    [SecuritySafeCritical]
    internal static TextLine DereferenceTextLine(gcroot_TextLine* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        return (TextLine)handle.Target!;
    }

    /// <summary>
    /// Releases each text-line element in [first, last); an empty range does nothing.
    /// </summary>
    internal static void DestroyRange(std.vector_TextLine* self, ATL.TextLinePtr* first, ATL.TextLinePtr* last) {
        ATL.TextLinePtr* iter = first;

        if (first != last) {
            do {
                Release((ATL.TextLinePtrBase*)iter);
                iter = (ATL.TextLinePtr*)((byte*)iter + 4);
            } while (iter != last);
        }
    }

    /// <summary>
    /// Sets the handle's target to value in place.
    /// </summary>
    [DebuggerStepThrough][SecurityCritical]
    internal static gcroot_TextLine* Assign(gcroot_TextLine* self, TextLine value) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        handle.Target = value;
        return self;
    }

    /// <summary>
    /// The line collection's object root is 12 bytes in.
    /// </summary>
    internal static sdk_ObjectRoot* GetObjectRoot(sdk_TextLineCollection* self) {
        return (sdk_ObjectRoot*)((byte*)self + 12);
    }

    /// <summary>
    /// The line collection locks through the critical section at offset 20, like the character
    /// collection.
    /// </summary>
    internal static void Lock(sdk_TextLineCollection* self) {
        Enter((ATL.CriticalSection*)((byte*)self + 20));
    }

    internal static void Unlock(sdk_TextLineCollection* self) {
        Leave((ATL.CriticalSection*)((byte*)self + 20));
    }

    /// <summary>
    /// No setup is needed, so it returns success.
    /// </summary>
    internal static int FinalConstruct(sdk_TextLineCollection* self) {
        return 0;
    }

    internal static void FinalRelease(sdk_TextLineCollection* self) { }

    /// <summary>
    /// Returns the paragraph text as a new caller-owned BSTR, which is null on failure.
    /// </summary>
    internal static int SDKTextParagraphGetContents_(sdk_TextParagraph* self, char** bstrContent) {
        if (bstrContent == null) {
            return E_INVALIDARG;
        }

        *(int*)bstrContent = 0;

        try {
            var text = GetTextParagraph((gcroot_TextParagraph*)((byte*)self + 36)).Text;
            IntPtr ptr = Marshal.StringToBSTR(text);
            *(int*)bstrContent = ptr.ToInt32();
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Copies the paragraph's confidence, which stays 0.0 if an exception is mapped.
    /// </summary>
    internal static int SDKTextParagraphGetConfidenceLevel_(sdk_TextParagraph* self, double* pdConfidence) {
        if (pdConfidence == null) {
            return E_INVALIDARG;
        }

        *pdConfidence = 0.0;

        try {
            *pdConfidence = GetTextParagraph((gcroot_TextParagraph*)((byte*)self + 36)).Confidence;
        } catch (Exception e) {
            return Marshal.GetHRForException(e);
        }

        return 0;
    }

    /// <summary>
    /// Returns the paragraph's line collection through the wrapper at offset 40, attaching the
    /// managed Lines only when CreateIfEmpty returns true.
    /// </summary>
    internal static int SDKTextParagraphGetLines_(sdk_TextParagraph* self, ISDKTextLineCollection** ppLines) {
        int status = 0;

        if (ppLines == null) {
            return E_POINTER;
        }

        *(int*)ppLines = 0;

        var lines = (ATL.TextLineCollectionObject*)((byte*)self + 40);

        if (CreateIfEmpty(lines, 0)) {
            try {
                var handle = (gcroot_TextParagraph*)((byte*)self + 36);

                // A null Lines leaves status at 0, so an empty wrapper is returned with success.
                if (GetTextParagraph(handle).Lines != null) {
                    status = Attach(GetTextParagraph(handle).Lines, GetRawObject(lines));
                }
            } catch (Exception e) {
                status = Marshal.GetHRForException(e);
            }

            if (status < 0) {
                return status;
            }
        }

        return CopyTo(lines, ppLines);
    }

    /// <summary>
    /// Reads the handle value at self and casts its target to TextParagraph.
    /// </summary>
    [SecuritySafeCritical]
    internal static TextParagraph GetTextParagraph(gcroot_TextParagraph* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        return (TextParagraph)handle.Target!;
    }

    /// <summary>
    /// Allocates an empty handle for a line collection, which must be set with Assign before it is
    /// read.
    /// </summary>
    [SecuritySafeCritical][DebuggerStepThrough]
    internal static gcroot_TextLineCollection* Construct(gcroot_TextLineCollection* self) {
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(int*)self = handle.ToInt32();
        return self;
    }

    /// <summary>
    /// Frees the line-collection handle and zeroes the stored value.
    /// </summary>
    [DebuggerStepThrough][SecurityCritical]
    internal static void Destruct(gcroot_TextLineCollection* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle target = (GCHandle)ptr;
        target.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Releases and frees a text-line vector in the same order as the text-character Tidy, and
    /// zeroes begin, end and capacity end so a repeat call does nothing.
    /// </summary>
    internal static void Tidy(std.vector_TextLine* self) {
        if (*(int*)self != 0) {
            OrphanAll((std.container_base*)self);
            DestroyRange(self, (ATL.TextLinePtr*)*(int*)self, (ATL.TextLinePtr*)*(int*)((byte*)self + 4));
            OperatorDelete((void*)*(int*)self);
            *(int*)self = 0;
            *(int*)((byte*)self + 4) = 0;
            *(int*)((byte*)self + 8) = 0;
        }
    }

    /// <summary>
    /// Replaces the line-collection handle's target in place.
    /// </summary>
    [SecurityCritical][DebuggerStepThrough]
    internal static gcroot_TextLineCollection* Assign(gcroot_TextLineCollection* self, TextLineCollection value) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        handle.Target = value;
        return self;
    }

    /// <summary>
    /// The paragraph's object root begins 12 bytes in.
    /// </summary>
    internal static sdk_ObjectRoot* GetObjectRoot(sdk_TextParagraph* self) {
        return (sdk_ObjectRoot*)((byte*)self + 12);
    }

    /// <summary>
    /// Enters the paragraph's critical section at offset 16; each Lock needs a matching Unlock.
    /// </summary>
    internal static void Lock(sdk_TextParagraph* self) {
        Enter((ATL.CriticalSection*)((byte*)self + 16));
    }

    internal static void Unlock(sdk_TextParagraph* self) {
        Leave((ATL.CriticalSection*)((byte*)self + 16));
    }

    /// <summary>
    /// No setup is needed, so it reports success.
    /// </summary>
    internal static int FinalConstruct(sdk_TextParagraph* self) {
        return 0;
    }

    internal static void FinalRelease(sdk_TextParagraph* self) { }

    /// <summary>
    /// Counts paragraphs after a successful SynchronizeItems. Example: begin 0x5000 and end 0x5010
    /// give 16 &gt;&gt; 2 = 4.
    /// </summary>
    internal static int SDKTextParagraphCollectionGetCount_(sdk_TextParagraphCollection* self, int* pnParagraphs) {
        if (pnParagraphs == null) {
            return E_INVALIDARG;
        }

        *pnParagraphs = 0;

        int status = SynchronizeItems((sdk_TextParagraphCollection*)((byte*)self - 12));

        if (status >= 0) {
            int finish = *(int*)((byte*)self + 44 + 4);
            int start = *(int*)((byte*)self + 44 + 0);

            *pnParagraphs = (finish - start) >> 2;
        }

        return status;
    }

    /// <summary>
    /// Appends a text-paragraph pointer using the same layout and self-append handling as the other
    /// PushBack methods.
    /// </summary>
    internal static void PushBack(std.vector_TextParagraph* self, ATL.TextParagraphPtr* value) {
        uint last = (uint)*(int*)((byte*)self + 4);
        bool isInside = (uint)value < last && (uint)*(int*)self <= (uint)value;

        if (isInside) {
            // The index is kept across Reserve so the source address can be rebuilt from the new
            // begin.
            int index = ((int)value - *(int*)self) >> 2;

            if ((int)last == *(int*)((byte*)self + 8)) {
                Reserve(self, 1u);
            }

            var source = (ATL.TextParagraphPtr*)(index * 4 + *(int*)self);
            var end = (ATL.TextParagraphPtr*)*(int*)((byte*)self + 4);
            var slot = (ATL.TextParagraphPtr*)PlacementNew(4u, end);

            bool constructed = false;

            try {
                if (slot != null) {
                    CopyConstruct(slot, source);
                }

                constructed = true;
            } finally {
                if (!constructed) {
                    PlacementDelete(slot, end);
                }
            }

            *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 4;
        } else {
            if ((int)last == *(int*)((byte*)self + 8)) {
                Reserve(self, 1u);
            }

            var end = (ATL.TextParagraphPtr*)*(int*)((byte*)self + 4);
            var slot = (ATL.TextParagraphPtr*)PlacementNew(4u, end);

            if (slot != null) {
                CopyConstruct(slot, value);
            }

            *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 4;
        }
    }

    /// <summary>
    /// Allocates a null-target handle for a paragraph; Destruct must free it once.
    /// </summary>
    [SecuritySafeCritical][DebuggerStepThrough]
    internal static gcroot_TextParagraph* Construct(gcroot_TextParagraph* self) {
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(int*)self = handle.ToInt32();
        return self;
    }

    /// <summary>
    /// Frees the paragraph handle and sets the stored value to 0.
    /// </summary>
    [SecurityCritical][DebuggerStepThrough]
    internal static void Destruct(gcroot_TextParagraph* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle target = (GCHandle)ptr;
        target.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Performs the same lookup as GetTextParagraph.
    /// </summary>
    [SecuritySafeCritical]
    internal static TextParagraph DereferenceTextParagraph(gcroot_TextParagraph* self) {
        var ptr = new IntPtr(*(int*)self);
        GCHandle handle = (GCHandle)ptr;
        return (TextParagraph)handle.Target!;
    }
}

#nullable restore
