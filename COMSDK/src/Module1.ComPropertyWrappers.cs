/*
 * Exposes properties of managed objects to COM callers through flat static functions, each taking
 * a raw pointer to a native wrapper object. In each wrapper the word at offset 36 is a 32-bit int
 * holding a GCHandle to the managed object, and small helpers turn that int back into a handle and
 * cast its Target. Scalar and string getters read one property and convert it to a COM shape: a
 * BSTR, a -1/0 flag, an OLE Automation date or an enum as int. They also turn any thrown exception
 * into an HRESULT. Object getters fill a second slot lazily and then copy it out, and further
 * helpers allocate, retarget and free the handles and append to or tear down vectors of 4-byte
 * elements.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Returns the wrapper held in the slot at offset 44. It first builds that wrapper from the
    /// event args' DocumentInfo when the check a(cached, 0) returns true. If DocumentInfo is null,
    /// nothing is built and hr stays 0, so the final copy still runs. A negative hr, whether from
    /// the build call or from a caught exception, returns early and leaves *result zeroed.
    /// </summary>
    internal static unsafe int a(ed* self, d5** result)
    {
        int hr = 0;
        if (result == null)
            return E_POINTER;
        *(int*)result = 0;
        ed* cached = (ed*)((nint)self + 44);
        if (a((ATL.y*)cached, 0))
        {
            try
            {
                // Offset 36 holds the GCHandle int for the event args. col resolves it on every
                // call, so the args are looked up twice here.
                ed* args = (ed*)((nint)self + 36);
                if (col((ex*)args).DocumentInfo != null)
                    hr = a(col((ex*)args).DocumentInfo, cwb((ATL.y*)cached));
            }
            catch (Exception ex)
            {
                // Managed exceptions must not cross into the COM caller. GetHRForException maps
                // them to a failing HRESULT, which the check below returns.
                hr = Marshal.GetHRForException(ex);
            }
            if (hr < 0)
                return hr;
        }
        // This is reached when the slot needed no build or the build succeeded. It copies the slot
        // at 44 into *result.
        hr = a((ATL.y*)((nint)self + 44), result);
        return hr;
    }

    /// <summary>
    /// Uses the same build-then-copy pattern as the DocumentInfo getter, but for TransactionInfo.
    /// Its slot is at offset 48 and is treated as ATL.v.
    /// </summary>
    internal static unsafe int a(ed* self, d7** result)
    {
        int hr = 0;
        if (result == null)
            return E_POINTER;
        *(int*)result = 0;
        ed* cached = (ed*)((nint)self + 48);
        if (a((ATL.v*)cached, 0))
        {
            try
            {
                ed* args = (ed*)((nint)self + 36);
                if (col((ex*)args).TransactionInfo != null)
                    hr = a(col((ex*)args).TransactionInfo, cvz((ATL.v*)cached));
            }
            catch (Exception ex)
            {
                hr = Marshal.GetHRForException(ex);
            }
            if (hr < 0)
                return hr;
        }
        hr = a((ATL.v*)((nint)self + 48), result);
        return hr;
    }

    /// <summary>
    /// Reads the first 32-bit word at self as a GCHandle and casts its Target to the event-args
    /// type. The word must hold a live handle, and a target of another type makes the cast throw.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe CaldaVel.AssureID.SDK.Events.DocumentRegionEventArgs col(ex* self)
    {
        var handle = (GCHandle)new IntPtr(*(int*)self);
        return (CaldaVel.AssureID.SDK.Events.DocumentRegionEventArgs)handle.Target;
    }

    /// <summary>
    /// Returns the interior address 12 bytes into the object, not a copy.
    /// </summary>
    internal static unsafe ae* ctf(h9* self)
        => (ae*)((nint)self + 12);

    /// <summary>
    /// d and c forward to a and b on the ATL.be member at offset 20. The id overloads further down
    /// do the same at offset 16.
    /// </summary>
    internal static unsafe void d(h9* self)
    {
        a((ATL.be*)((nint)self + 20));
    }

    internal static unsafe void c(h9* self)
    {
        b((ATL.be*)((nint)self + 20));
    }

    /// <summary>
    /// Always reports 0 and does not read the object.
    /// </summary>
    internal static unsafe int b(h9* self)
        => 0;

    internal static unsafe void cti(h9* self)
    { }

    /// <summary>
    /// Converts the region text's Text to a newly allocated BSTR. Under COM rules the caller owns
    /// it and frees it with SysFreeString.
    /// </summary>
    internal static unsafe int a(h5* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            // Offset 36 holds the handle for the region text object, which ctd resolves.
            var bstr = Marshal.StringToBSTR(ctd((h7*)((nint)self + 36)).Text);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// Copies Confidence unchanged as a double. Because *result is reset to 0.0 first, a throwing
    /// getter still leaves a defined value.
    /// </summary>
    internal static unsafe int a(h5* self, double* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *result = 0.0;
        try
        {
            *result = ctd((h7*)((nint)self + 36)).Confidence;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// Returns the Paragraphs collection using the same lazy build-then-copy pattern, with its slot
    /// at offset 40. Like the other object-returning getters, it answers a null out pointer with
    /// E_POINTER instead of E_INVALIDARG.
    /// </summary>
    internal static unsafe int a(h5* self, h8** result)
    {
        int hr = 0;
        if (result == null)
            return E_POINTER;
        *(int*)result = 0;
        h5* cached = (h5*)((nint)self + 40);
        if (a((ATL.ed*)cached, 0))
        {
            try
            {
                h5* text = (h5*)((nint)self + 36);
                if (ctd((h7*)text).Paragraphs != null)
                    hr = a(ctd((h7*)text).Paragraphs, cyx((ATL.ed*)cached));
            }
            catch (Exception ex)
            {
                hr = Marshal.GetHRForException(ex);
            }
            if (hr < 0)
                return hr;
        }
        hr = a((ATL.ed*)((nint)self + 40), result);
        return hr;
    }

    /// <summary>
    /// Resolves the handle word at self to the region text object, with the same cast rule as col.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe CaldaVel.AssureID.SDK.Text.DocumentRegionText ctd(h7* self)
    {
        var handle = (GCHandle)new IntPtr(*(int*)self);
        return (CaldaVel.AssureID.SDK.Text.DocumentRegionText)handle.Target;
    }

    /// <summary>
    /// Allocates a normal GCHandle whose Target is null and stores it as a 32-bit int in the first
    /// word. The target is set later through a(ib*, value). Each call makes a new handle, so each
    /// allocation needs exactly one matching ctj.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ib* a(ib* self)
    {
        var handle = (IntPtr)GCHandle.Alloc((object)null);
        *(int*)self = (int)handle;
        return self;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void ctj(ib* self)
    {
        // Frees the handle and then zeroes the word, so later reads find 0 rather than a freed
        // handle value.
        var pointer = new IntPtr(*(int*)self);
        var handle = (GCHandle)pointer;
        handle.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Reads the collection through the stored handle without freeing or changing it.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe CaldaVel.AssureID.SDK.Text.TextParagraphCollection ctk(ib* self)
    {
        var pointer = new IntPtr(*(int*)self);
        var handle = (GCHandle)pointer;
        return (CaldaVel.AssureID.SDK.Text.TextParagraphCollection)handle.Target;
    }

    /// <summary>
    /// Tears down a vector of 4-byte elements whose words are begin at offset 0, end at offset 4
    /// and a third word at offset 8. A vector whose begin is 0 is left alone. Otherwise, after
    /// a((std.f*)vector), each element from begin to end is destroyed and the buffer goes to cvh.
    /// All three words are then zeroed, so a second call returns at once.
    /// </summary>
    internal static unsafe void a(std.v* vector)
    {
        if (*(int*)vector == 0) return;
        a((std.f*)vector);
        a(vector, (ATL.eg*)*(int*)vector, (ATL.eg*)*(int*)((nint)vector + 4));
        cvh((void*)*(int*)vector);
        *(int*)vector = 0;
        *(int*)((nint)vector + 4) = 0;
        *(int*)((nint)vector + 8) = 0;
    }

    /// <summary>
    /// Walks [first, last) in 4-byte steps. For first 0x1000 and last 0x100C it visits 0x1000,
    /// 0x1004 and 0x1008. The first == last check keeps the do-while from touching an empty range.
    /// </summary>
    internal static unsafe void a(std.v* vector, ATL.eg* first, ATL.eg* last)
    {
        var current = first;
        if (first == last) return;
        do
        {
            a((ATL.ei*)current);
            current = (ATL.eg*)((nint)current + 4);
        }
        while (current != last);
    }

    /// <summary>
    /// Retargets the existing handle instead of allocating a new one, so the stored int stays the
    /// same. The handle must already exist from the allocator above.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ib* a(ib* self, CaldaVel.AssureID.SDK.Text.TextParagraphCollection value)
    {
        var pointer = new IntPtr(*(int*)self);
        var handle = (GCHandle)pointer;
        handle.Target = value;
        return self;
    }

    /// <summary>
    /// Forwards one element to the same cleanup that the vector teardown applies to each element.
    /// </summary>
    internal static unsafe void a(ATL.eg* self)
    {
        a((ATL.ei*)self);
    }

    /// <summary>
    /// Each av getter reads one property of the document type resolved through clx at offset 36.
    /// String properties come back as fresh caller-owned BSTRs, and a thrown exception becomes the
    /// HRESULT.
    /// </summary>
    internal static unsafe int k(av* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(clx((b0*)((nint)self + 36)).Id);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int j(av* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(clx((b0*)((nint)self + 36)).Name);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int i(av* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(clx((b0*)((nint)self + 36)).ClassCode);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int h(av* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(clx((b0*)((nint)self + 36)).ClassName);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int g(av* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(clx((b0*)((nint)self + 36)).Guid);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// Returns IsGenericType as a VARIANT_BOOL. The flag starts at -1 for true, and ~(-1) gives 0
    /// for false, so callers see -1 or 0 and never 1.
    /// </summary>
    internal static unsafe int a(av* self, short* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *result = 0;
        try
        {
            int flag = -1;
            if (!clx((b0*)((nint)self + 36)).IsGenericType)
                flag = ~flag;
            *result = (short)flag;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int f(av* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(clx((b0*)((nint)self + 36)).Issue);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int e(av* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(clx((b0*)((nint)self + 36)).IssuerCode);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int d(av* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(clx((b0*)((nint)self + 36)).IssuerName);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int c(av* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(clx((b0*)((nint)self + 36)).TypeOfIssue);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int b(av* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(clx((b0*)((nint)self + 36)).KeesingCode);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// Writes the enum property as its underlying int by casting the out pointer. IssuerType below
    /// is handled the same way.
    /// </summary>
    internal static unsafe int a(av* self, DocumentClass* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            *(int*)result = (int)clx((b0*)((nint)self + 36)).Class;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int a(av* self, DocumentIssuerType* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            *(int*)result = (int)clx((b0*)((nint)self + 36)).IssuerType;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int a(av* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(clx((b0*)((nint)self + 36)).CountryCode);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// Resolves the handle word at self to the document type, with the same cast rule as the other
    /// resolvers.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe CaldaVel.AssureID.SDK.TransactionDocument.DocumentType clx(b0* self)
    {
        var handle = (GCHandle)new IntPtr(*(int*)self);
        return (CaldaVel.AssureID.SDK.TransactionDocument.DocumentType)handle.Target;
    }

    /// <summary>
    /// Runs cle on the address 12 bytes before self. Only if that succeeds does it derive a count
    /// from the words at offset 44 and 48. With 0x5000 and 0x5010 there, the difference of 16
    /// shifted right by 2 gives 4 elements of 4 bytes.
    /// </summary>
    internal static unsafe int a(az* self, int* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *result = 0;
        int hr = cle((az*)((nint)self - 12));
        if (hr >= 0)
        {
            *result = (*(int*)((nint)self + 44 + 4) - *(int*)((nint)self + 44)) >> 2;
        }
        // A failing hr from cle is passed through with *result left at 0.
        return hr;
    }

    /// <summary>
    /// Appends a copy of *element at the vector's end. The element may lie inside the vector's own
    /// storage, so that case is handled separately.
    /// </summary>
    internal static unsafe void a(std.b* vector, ATL.aq* element)
    {
        uint last = (uint)*(int*)((nint)vector + 4);
        // True when begin <= element < end, with both comparisons made on unsigned addresses.
        bool insideVector = !((nuint)(nint)element >= last) && !((uint)*(int*)vector > (nuint)(nint)element);
        if (insideVector)
        {
            // Keeps the position as an index and rebuilds the source from the re-read begin after
            // b runs. For example, begin 0x2000 and element 0x2008 give index 2, and if begin is
            // then 0x3000 the source becomes 0x3008.
            nint index = ((nint)element - *(int*)vector) >> 2;
            // When end equals the word at offset 8, b(vector, 1) runs before any slot is written.
            if ((int)last == *(int*)((nint)vector + 8))
            {
                b(vector, 1u);
            }
            var source = (ATL.aq*)(index * 4 + *(int*)vector);
            var slotAddress = (ATL.aq*)*(int*)((nint)vector + 4);
            // The slot is the current end address. When a(4, slot) yields null, the copy is
            // skipped, but end is still advanced by 4.
            var slot = (ATL.aq*)a(4u, (void*)slotAddress);
            // If the copy throws, constructed stays false and the finally block calls a(slot,
            // slotAddress) while the exception propagates. End is not advanced in that case.
            var constructed = false;
            try
            {
                if (slot != null)
                    a(slot, source);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    a((void*)slot, (void*)slotAddress);
            }
            *(int*)((nint)vector + 4) = *(int*)((nint)vector + 4) + 4;
        }
        else
        {
            // An element outside the storage is copied straight from its own address, with the
            // same growth check first.
            if ((int)last == *(int*)((nint)vector + 8))
            {
                b(vector, 1u);
            }
            var slotAddress = (ATL.aq*)*(int*)((nint)vector + 4);
            var slot = (ATL.aq*)a(4u, (void*)slotAddress);
            if (slot != null)
            {
                a(slot, element);
            }
            *(int*)((nint)vector + 4) = *(int*)((nint)vector + 4) + 4;
        }
    }

    /// <summary>
    /// Returns the interior address 12 bytes into the object, as ctf does.
    /// </summary>
    internal static unsafe ae* ctn(id* self)
        => (ae*)((nint)self + 12);

    internal static unsafe void d(id* self)
    {
        a((ATL.be*)((nint)self + 16));
    }

    internal static unsafe void c(id* self)
    {
        b((ATL.be*)((nint)self + 16));
    }

    internal static unsafe int cto(id* self)
        => 0;

    internal static unsafe void b(id* self)
    { }

    /// <summary>
    /// Returns the wrapped exception's InnerException using the lazy slot at offset 40, typed
    /// ATL.bz. A null InnerException builds nothing, and the copy step runs on the slot as it
    /// stands.
    /// </summary>
    internal static unsafe int a(id* self, fm** result)
    {
        int hr = 0;
        if (result == null)
            return E_POINTER;
        *(int*)result = 0;
        id* cached = (id*)((nint)self + 40);
        if (a((ATL.bz*)cached, 0))
        {
            try
            {
                id* exception = (id*)((nint)self + 36);
                if (b((ig*)exception).InnerException != null)
                    hr = a(b((ig*)exception).InnerException, cwu((ATL.bz*)cached));
            }
            catch (Exception ex)
            {
                hr = Marshal.GetHRForException(ex);
            }
            if (hr < 0)
                return hr;
        }
        hr = a((ATL.bz*)((nint)self + 40), result);
        return hr;
    }

    /// <summary>
    /// Message here and Source below come from the wrapped exception as caller-owned BSTRs.
    /// </summary>
    internal static unsafe int b(id* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(b((ig*)((nint)self + 36)).Message);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int a(id* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(b((ig*)((nint)self + 36)).Source);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// Resolves the handle word at offset 0 of self to an Exception. A target of any other type
    /// makes the cast throw.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe Exception b(ig* self)
    {
        var handle = (GCHandle)new IntPtr(*(int*)self);
        return (Exception)handle.Target;
    }

    /// <summary>
    /// Allocates an empty handle, under the same single-free pairing rule as the ib allocator.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ig* a(ig* self)
    {
        var handle = (IntPtr)GCHandle.Alloc((object)null);
        *(int*)self = (int)handle;
        return self;
    }

    /// <summary>
    /// Frees the exception handle and zeroes the word so it cannot be resolved again.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void ctq(ig* self)
    {
        var pointer = new IntPtr(*(int*)self);
        var handle = (GCHandle)pointer;
        handle.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Performs the same read as b(ig*), and reading never frees the handle.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe Exception ctr(ig* self)
    {
        var pointer = new IntPtr(*(int*)self);
        var handle = (GCHandle)pointer;
        return (Exception)handle.Target;
    }

    /// <summary>
    /// Points the existing handle at a new exception, leaving the stored int unchanged.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ig* a(ig* self, Exception value)
    {
        var pointer = new IntPtr(*(int*)self);
        var handle = (GCHandle)pointer;
        handle.Target = value;
        return self;
    }

    /// <summary>
    /// The a2 getters read the license info resolved through cmb at offset 36. Strings come back as
    /// BSTRs, flags as -1/0 and dates as OLE Automation doubles.
    /// </summary>
    internal static unsafe int c(a2* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(cmb((b2*)((nint)self + 36)).LicenseKey);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int d(a2* self, short* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *result = 0;
        try
        {
            // Uses the same -1/0 flag trick as IsGenericType, so Activated maps to -1 and not
            // activated to 0.
            int flag = -1;
            if (!cmb((b2*)((nint)self + 36)).Activated)
                flag = ~flag;
            *result = (short)flag;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int d(a2* self, double* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *result = 0.0;
        try
        {
            // ToOADate gives days since the OLE epoch with the time of day as a fraction, so noon
            // adds 0.5. A value that cannot be represented throws OverflowException, and the catch
            // turns that into an HRESULT.
            var date = cmb((b2*)((nint)self + 36)).ActivationDate;
            *result = date.ToOADate();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int b(a2* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(cmb((b2*)((nint)self + 36)).ActivationId);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int c(a2* self, short* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *result = 0;
        try
        {
            int flag = -1;
            if (!cmb((b2*)((nint)self + 36)).AnnualLicense)
                flag = ~flag;
            *result = (short)flag;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int c(a2* self, double* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *result = 0.0;
        try
        {
            var date = cmb((b2*)((nint)self + 36)).AnnualExpirationDate;
            *result = date.ToOADate();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int b(a2* self, short* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *result = 0;
        try
        {
            int flag = -1;
            if (!cmb((b2*)((nint)self + 36)).EvalLicense)
                flag = ~flag;
            *result = (short)flag;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int b(a2* self, double* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *result = 0.0;
        try
        {
            var date = cmb((b2*)((nint)self + 36)).EvalExpirationDate;
            *result = date.ToOADate();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int a(a2* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(cmb((b2*)((nint)self + 36)).CustomerName);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int a(a2* self, short* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *result = 0;
        try
        {
            int flag = -1;
            if (!cmb((b2*)((nint)self + 36)).HasAuthenticationSupport)
                flag = ~flag;
            *result = (short)flag;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int a(a2* self, double* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *result = 0.0;
        try
        {
            var date = cmb((b2*)((nint)self + 36)).MaintenanceExpirationDate;
            *result = date.ToOADate();
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// Resolves the handle word at self to the license info object.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe CaldaVel.AssureID.SDK.LicenseInfo cmb(b2* self)
    {
        var handle = (GCHandle)new IntPtr(*(int*)self);
        return (CaldaVel.AssureID.SDK.LicenseInfo)handle.Target;
    }

    /// <summary>
    /// Returns ErrorInfo from the platform error args, using the same lazy slot at offset 40 and
    /// the same ATL.bz handling as the InnerException getter.
    /// </summary>
    internal static unsafe int a(ea* self, fm** result)
    {
        int hr = 0;
        if (result == null)
            return E_POINTER;
        *(int*)result = 0;
        ea* cached = (ea*)((nint)self + 40);
        if (a((ATL.bz*)cached, 0))
        {
            try
            {
                ea* args = (ea*)((nint)self + 36);
                if (cof((eu*)args).ErrorInfo != null)
                    hr = a(cof((eu*)args).ErrorInfo, cwu((ATL.bz*)cached));
            }
            catch (Exception ex)
            {
                hr = Marshal.GetHRForException(ex);
            }
            if (hr < 0)
                return hr;
        }
        hr = a((ATL.bz*)((nint)self + 40), result);
        return hr;
    }

    /// <summary>
    /// Resolves the handle word at self to the platform error event args.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe CaldaVel.AssureID.SDK.Events.PlatformErrorEventArgs cof(eu* self)
    {
        var handle = (GCHandle)new IntPtr(*(int*)self);
        return (CaldaVel.AssureID.SDK.Events.PlatformErrorEventArgs)handle.Target;
    }

    /// <summary>
    /// The old status here and the new status below are copied out as their int enum values.
    /// </summary>
    internal static unsafe int b(ei* self, PlatformState* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            *(int*)result = (int)cov((e2*)((nint)self + 36)).OldPlatformStatus;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int a(ei* self, PlatformState* result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            *(int*)result = (int)cov((e2*)((nint)self + 36)).NewPlatformStatus;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    /// <summary>
    /// Resolves the handle word at self to the platform status event args.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe CaldaVel.AssureID.SDK.Events.PlatformStatusEventArgs cov(e2* self)
    {
        var handle = (GCHandle)new IntPtr(*(int*)self);
        return (CaldaVel.AssureID.SDK.Events.PlatformStatusEventArgs)handle.Target;
    }

    /// <summary>
    /// DeviceClass, DeviceName and SerialNumber come from the object at offset 36 as caller-owned
    /// BSTRs. They use the same zero-first and exception-to-HRESULT handling.
    /// </summary>
    internal static unsafe int d(a4* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(cmd((b3*)((nint)self + 36)).DeviceClass);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int c(a4* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(cmd((b3*)((nint)self + 36)).DeviceName);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }

    internal static unsafe int b(a4* self, char** result)
    {
        if (result == null)
            return E_INVALIDARG;
        *(int*)result = 0;
        try
        {
            var bstr = Marshal.StringToBSTR(cmd((b3*)((nint)self + 36)).SerialNumber);
            *(int*)result = (int)bstr;
        }
        catch (Exception ex)
        {
            return Marshal.GetHRForException(ex);
        }
        return 0;
    }
}
