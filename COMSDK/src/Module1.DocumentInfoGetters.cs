/*
 * Exposes SDK document, image, field and event-argument objects to native callers through
 * HRESULT-returning functions that read raw structures at fixed byte offsets. Each such structure
 * keeps a GCHandle at offset 36 that leads to the managed object. The Create/Free/Get/Set root
 * helpers allocate, free and retarget those handles, so a root must be created and targeted before
 * any getter reads it. Scalar and string getters copy one property into the caller's slot, turning
 * strings into BSTRs, bools into -1/0 and DateTime into an OLE date. Object-valued getters fill a
 * holder at a further offset from the managed value, then pass that holder on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using CaldaVel.AssureID.SDK.Events;
using CaldaVel.AssureID.SDK.TransactionDocument;

internal unsafe partial class Module1
{
	/// <summary>
	/// Returned by the object-valued getters when their out pointer is null; the scalar and string
	/// getters return E_INVALIDARG in that case instead.
	/// </summary>
	private const int E_POINTER = unchecked((int)0x80004003);
	private const int E_INVALIDARG = unchecked((int)0x80070057);

	/// <summary>
	/// Appends one 4-byte element to a vector stored as three 32-bit pointers: begin at offset 0,
	/// end at offset 4 and capacity end at offset 8. Either branch ends by advancing end by 4, so
	/// the size grows by exactly one element.
	/// </summary>
	internal static void PushBack(std.j* vector, ATL.bm* item)
	{
		ATL.bm* begin = (ATL.bm*)*(int*)vector;
		ATL.bm* end = (ATL.bm*)*(int*)((byte*)vector + 4);
		// Checks whether item points into the vector's own elements, from begin up to but not
		// including end. That case needs the element found again by index, not through the old
		// item pointer.
		if (item < end && begin <= item)
		{
			// Elements are 4 bytes, so the byte distance is shifted right by 2. For example, item
			// at begin + 12 gives index 3.
			int index = (int)(((byte*)item - (byte*)begin) >> 2);
			// b(vector, 1u) is called only when end already equals the capacity pointer, meaning
			// no spare slot remains.
			if (end == (ATL.bm*)*(int*)((byte*)vector + 8))
			{
				b(vector, 1u);
			}
			// The base pointer is read again after b rather than reusing begin, so source stays
			// correct if b has changed the stored base. With index 3 this is the current base +
			// 12.
			ATL.bm* source = (ATL.bm*)(*(int*)vector + index * 4);
			ATL.bm* slot = (ATL.bm*)*(int*)((byte*)vector + 4);
			// The new element is built in the slot at the current end; a null result skips the
			// copy but end is still advanced.
			ATL.bm* created = (ATL.bm*)a(4u, (void*)slot);
			bool constructed = false;
			try
			{
				if (created != null)
				{
					a(created, source);
				}
				constructed = true;
			}
			finally
			{
				// If the copy throws, constructed stays false, so a(created, slot) runs before the
				// exception propagates and end is never advanced.
				if (!constructed)
				{
					a((void*)created, (void*)slot);
				}
			}
		}
		else
		{
			// An item outside the vector needs no index bookkeeping; the same capacity check runs
			// before the slot at end is used.
			if (end == (ATL.bm*)*(int*)((byte*)vector + 8))
			{
				b(vector, 1u);
			}
			ATL.bm* slot = (ATL.bm*)*(int*)((byte*)vector + 4);
			ATL.bm* created = (ATL.bm*)a(4u, (void*)slot);
			if (created != null)
			{
				a(created, item);
			}
		}
		*(int*)((byte*)vector + 4) += 4;
	}

	/// <summary>
	/// Stores a new normal GCHandle with a null target in the first pointer-sized slot of root and
	/// returns root. SetFieldTarget can then point it at a DocumentField, which the handle keeps
	/// alive until FreeFieldRoot.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static hm* CreateFieldRoot(hm* root)
	{
		*(IntPtr*)root = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot. Any later Get or Set on the same root fails, because
	/// GCHandle.FromIntPtr throws InvalidOperationException for a zero value.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void FreeFieldRoot(hm* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
		handle.Free();
		*(IntPtr*)root = IntPtr.Zero;
	}

	/// <summary>
	/// Returns null when no target has been set yet; a target of another type raises
	/// InvalidCastException.
	/// </summary>
	[SecuritySafeCritical]
	internal static DocumentField GetFieldTarget(hm* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
		return (DocumentField)handle.Target;
	}

	/// <summary>
	/// Changes only the handle's target; the handle value stored in root stays the same, so no new
	/// handle is allocated.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static hm* SetFieldTarget(hm* root, DocumentField field)
	{
		GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
		handle.Target = field;
		return root;
	}

	/// <summary>
	/// The out pointer is cleared first so that a failure leaves null. The holder at offset 40 is
	/// filled from the managed Field only when a(holder, 0) returns true; otherwise control goes
	/// straight to cyl.
	/// </summary>
	internal static int GetField(ee* eventArgs, fj** result)
	{
		int hr = 0;
		if (result == null)
		{
			return E_POINTER;
		}
		*result = null;
		ATL.b7* holder = (ATL.b7*)((byte*)eventArgs + 40);
		if (a(holder, 0))
		{
			try
			{
				// The event-args structure keeps its GCHandle at offset 36.
				ey* args = (ey*)((byte*)eventArgs + 36);
				// A null Field leaves hr at 0 and the holder unfilled, and the call still ends in
				// cyl.
				if (GetFieldEventArgs(args).Field != null)
				{
					hr = a(GetFieldEventArgs(args).Field, cwz(holder));
				}
			}
			catch (Exception ex)
			{
				// Managed exceptions are turned into their HRESULT so that none crosses the native
				// boundary.
				hr = Marshal.GetHRForException(ex);
			}
			// A negative HRESULT means failure and is returned before the holder is read.
			if (hr < 0)
			{
				return hr;
			}
		}
		return cyl(holder, result);
	}

	/// <summary>
	/// Same flow as GetField, but it uses the holder at offset 44 and the DocumentInfo property.
	/// </summary>
	internal static int GetDocumentInfo(ee* eventArgs, d5** result)
	{
		int hr = 0;
		if (result == null)
		{
			return E_POINTER;
		}
		*result = null;
		ATL.y* holder = (ATL.y*)((byte*)eventArgs + 44);
		if (a(holder, 0))
		{
			try
			{
				ey* args = (ey*)((byte*)eventArgs + 36);
				if (GetFieldEventArgs(args).DocumentInfo != null)
				{
					hr = a(GetFieldEventArgs(args).DocumentInfo, cwb(holder));
				}
			}
			catch (Exception ex)
			{
				hr = Marshal.GetHRForException(ex);
			}
			if (hr < 0)
			{
				return hr;
			}
		}
		return a(holder, result);
	}

	/// <summary>
	/// Same flow as GetField, but it uses the holder at offset 48 and the TransactionInfo property.
	/// </summary>
	internal static int GetTransactionInfo(ee* eventArgs, d7** result)
	{
		int hr = 0;
		if (result == null)
		{
			return E_POINTER;
		}
		*result = null;
		ATL.v* holder = (ATL.v*)((byte*)eventArgs + 48);
		if (a(holder, 0))
		{
			try
			{
				ey* args = (ey*)((byte*)eventArgs + 36);
				if (GetFieldEventArgs(args).TransactionInfo != null)
				{
					hr = a(GetFieldEventArgs(args).TransactionInfo, cvz(holder));
				}
			}
			catch (Exception ex)
			{
				hr = Marshal.GetHRForException(ex);
			}
			if (hr < 0)
			{
				return hr;
			}
		}
		return a(holder, result);
	}

	/// <summary>
	/// Reads the handle at the root's first slot; casting a target of another type throws
	/// InvalidCastException.
	/// </summary>
	[SecuritySafeCritical]
	internal static DocumentFieldEventArgs GetFieldEventArgs(ey* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
		return (DocumentFieldEventArgs)handle.Target;
	}

	/// <summary>
	/// The string getters all follow this shape. They clear *result, copy the property with
	/// Marshal.StringToBSTR, and leave the caller owning the BSTR, which must be released with
	/// SysFreeString. A failed cast or read returns the exception's HRESULT and leaves *result
	/// null.
	/// </summary>
	internal static int GetId(hn* image, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(((DocumentObject)GetImageObject((hp*)((byte*)image + 36))).Id).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// Same string pattern as GetId, reading the image's Lighting.
	/// </summary>
	internal static int GetLighting(hn* image, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(GetImageObject((hp*)((byte*)image + 36)).Lighting).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// Same string pattern as GetId, reading the image's CaptureSettings.
	/// </summary>
	internal static int GetCaptureSettings(hn* image, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(GetImageObject((hp*)((byte*)image + 36)).CaptureSettings).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// Object-valued getter for the image: the handle is at offset 36 and the holder at offset 40.
	/// A null Bitmap skips the fill but still ends in a(holder, result).
	/// </summary>
	internal static int GetBitmap(hn* image, fo** result)
	{
		int hr = 0;
		if (result == null)
		{
			return E_POINTER;
		}
		*result = null;
		ATL.dx* holder = (ATL.dx*)((byte*)image + 40);
		if (a(holder, 0))
		{
			try
			{
				hp* root = (hp*)((byte*)image + 36);
				if (GetImageObject(root).Bitmap != null)
				{
					hr = a(GetImageObject(root).Bitmap, cyk(holder));
				}
			}
			catch (Exception ex)
			{
				hr = Marshal.GetHRForException(ex);
			}
			if (hr < 0)
			{
				return hr;
			}
		}
		return a(holder, result);
	}

	/// <summary>
	/// Converts the BSTR file name inside the try block, so conversion failures and SaveBitmap
	/// failures are both reported as HRESULTs.
	/// </summary>
	internal static int SaveBitmap(hn* image, char* fileName)
	{
		if (fileName == null)
		{
			return E_INVALIDARG;
		}
		try
		{
			GetImageObject((hp*)((byte*)image + 36)).SaveBitmap(Marshal.PtrToStringBSTR(new IntPtr(fileName)));
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// The holder is at offset 44. The reference collection is fetched once per call, and a null
	/// collection leaves the holder unfilled.
	/// </summary>
	internal static int GetReferences(hn* image, gy** result)
	{
		int hr = 0;
		if (result == null)
		{
			return E_POINTER;
		}
		*result = null;
		ATL.dm* holder = (ATL.dm*)((byte*)image + 44);
		if (a(holder, 0))
		{
			try
			{
				DocumentObjectCollection references = ((DocumentObject)GetImageObject((hp*)((byte*)image + 36))).GetReferences();
				if (references != null)
				{
					hr = a(references, a(holder));
				}
			}
			catch (Exception ex)
			{
				hr = Marshal.GetHRForException(ex);
			}
			if (hr < 0)
			{
				return hr;
			}
		}
		return a(holder, result);
	}

	/// <summary>
	/// The cast keeps the Side value's number unchanged, so both enums must share the same
	/// numbering.
	/// </summary>
	internal static int GetSide(hn* image, DocumentSide* result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = default(DocumentSide);
		try
		{
			*result = (DocumentSide)GetImageObject((hp*)((byte*)image + 36)).Side;
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	internal static int GetName(hn* image, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(((DocumentObject)GetImageObject((hp*)((byte*)image + 36))).Name).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// Saves the bitmap in the requested format and returns it as a data URL. *result is written
	/// only after the URL has been fully built.
	/// </summary>
	internal static int GetImageDataUrl(hn* image, char* mimeType, char** result)
	{
		if (mimeType == null)
		{
			return E_INVALIDARG;
		}
		try
		{
			// The table is rebuilt on every call. Lookup uses the default string comparer, so the
			// key must match exactly and is case-sensitive.
			Dictionary<string, ImageFormat> formats = new Dictionary<string, ImageFormat>();
			formats.Add("image/bmp", ImageFormat.Bmp);
			formats.Add("image/gif", ImageFormat.Gif);
			formats.Add("image/jpeg", ImageFormat.Jpeg);
			formats.Add("image/png", ImageFormat.Png);
			formats.Add("image/tiff", ImageFormat.Tiff);
			string type = Marshal.PtrToStringBSTR(new IntPtr(mimeType));
			// An unlisted type such as "image/jpg" or "IMAGE/PNG" throws KeyNotFoundException,
			// which is returned as its HRESULT.
			ImageFormat format = formats[type];
			MemoryStream stream = new MemoryStream();
			// A null Bitmap throws here and is likewise turned into an HRESULT.
			GetImageObject((hp*)((byte*)image + 36)).Bitmap.Save(stream, format);
			StringBuilder dataUrl = new StringBuilder();
			// For "image/png" the URL starts with "data:image/png;base64," and is followed by the
			// Base64 text of the saved bytes.
			dataUrl.AppendFormat("data:{0};base64,", type);
			dataUrl.Append(Convert.ToBase64String(stream.ToArray()));
			stream.Close();
			*result = (char*)Marshal.StringToBSTR(dataUrl.ToString()).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// Every image getter uses this to reach the DocumentImage through the handle at offset 36; it
	/// behaves like GetImageTarget.
	/// </summary>
	[SecuritySafeCritical]
	internal static DocumentImage GetImageObject(hp* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
		return (DocumentImage)handle.Target;
	}

	/// <summary>
	/// Computes the address 12 bytes into the image structure without reading memory.
	/// </summary>
	internal static ae* GetInterface(hn* image)
	{
		return (ae*)((byte*)image + 12);
	}

	/// <summary>
	/// Passes the field at offset 16 to a; Unlock passes the same field to b, so calls are expected
	/// to be paired.
	/// </summary>
	internal static void Lock(hn* image)
	{
		a((ATL.be*)((byte*)image + 16));
	}

	internal static void Unlock(hn* image)
	{
		b((ATL.be*)((byte*)image + 16));
	}

	/// <summary>
	/// Returns S_OK; the image structure needs no further setup after construction.
	/// </summary>
	internal static int FinalConstruct(hn* image)
	{
		return 0;
	}

	internal static void FinalRelease(hn* image)
	{
	}

	/// <summary>
	/// Returns cpi's HRESULT, and *count is written only when that HRESULT is not negative.
	/// </summary>
	internal static int GetCount(f4* collection, int* count)
	{
		if (count == null)
		{
			return E_INVALIDARG;
		}
		*count = 0;
		// cpi receives a pointer 12 bytes before collection, not collection itself.
		int hr = cpi((f4*)((byte*)collection - 12));
		if (hr >= 0)
		{
			*count = (*(int*)((byte*)collection + 48) - *(int*)((byte*)collection + 44)) >> 2;
		}
		return hr;
	}

	/// <summary>
	/// Same append algorithm as the ATL.bm overload, applied to 4-byte ATL.bk elements.
	/// </summary>
	internal static void PushBack(std.h* vector, ATL.bk* item)
	{
		ATL.bk* begin = (ATL.bk*)*(int*)vector;
		ATL.bk* end = (ATL.bk*)*(int*)((byte*)vector + 4);
		if (item < end && begin <= item)
		{
			int index = (int)(((byte*)item - (byte*)begin) >> 2);
			if (end == (ATL.bk*)*(int*)((byte*)vector + 8))
			{
				b(vector, 1u);
			}
			ATL.bk* source = (ATL.bk*)(*(int*)vector + index * 4);
			ATL.bk* slot = (ATL.bk*)*(int*)((byte*)vector + 4);
			ATL.bk* created = (ATL.bk*)a(4u, (void*)slot);
			bool constructed = false;
			try
			{
				if (created != null)
				{
					a(created, source);
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					a((void*)created, (void*)slot);
				}
			}
		}
		else
		{
			if (end == (ATL.bk*)*(int*)((byte*)vector + 8))
			{
				b(vector, 1u);
			}
			ATL.bk* slot = (ATL.bk*)*(int*)((byte*)vector + 4);
			ATL.bk* created = (ATL.bk*)a(4u, (void*)slot);
			if (created != null)
			{
				a(created, item);
			}
		}
		*(int*)((byte*)vector + 4) += 4;
	}

	/// <summary>
	/// Image counterpart of CreateFieldRoot: stores a null-target normal GCHandle in root.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static hp* CreateImageRoot(hp* root)
	{
		*(IntPtr*)root = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return root;
	}

	/// <summary>
	/// Frees the image handle and zeroes the slot, so GetImageTarget and SetImageTarget fail on
	/// this root afterward.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void FreeImageRoot(hp* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
		handle.Free();
		*(IntPtr*)root = IntPtr.Zero;
	}

	/// <summary>
	/// Returns null until SetImageTarget has run.
	/// </summary>
	[SecuritySafeCritical]
	internal static DocumentImage GetImageTarget(hp* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
		return (DocumentImage)handle.Target;
	}

	/// <summary>
	/// Retargets the existing handle; the value stored in root is unchanged.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static hp* SetImageTarget(hp* root, DocumentImage image)
	{
		GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
		handle.Target = image;
		return root;
	}

	/// <summary>
	/// Image-event counterpart of GetField: the handle is at offset 36 and the holder at offset 40,
	/// and a null Image skips the fill.
	/// </summary>
	internal static int GetImage(ec* eventArgs, fl** result)
	{
		int hr = 0;
		if (result == null)
		{
			return E_POINTER;
		}
		*result = null;
		ATL.b3* holder = (ATL.b3*)((byte*)eventArgs + 40);
		if (a(holder, 0))
		{
			try
			{
				ew* args = (ew*)((byte*)eventArgs + 36);
				if (GetImageEventArgs(args).Image != null)
				{
					hr = a(GetImageEventArgs(args).Image, cww(holder));
				}
			}
			catch (Exception ex)
			{
				hr = Marshal.GetHRForException(ex);
			}
			if (hr < 0)
			{
				return hr;
			}
		}
		return a(holder, result);
	}

	/// <summary>
	/// Same as the field-event GetDocumentInfo, with the holder at offset 44, read from image event
	/// args.
	/// </summary>
	internal static int GetDocumentInfo(ec* eventArgs, d5** result)
	{
		int hr = 0;
		if (result == null)
		{
			return E_POINTER;
		}
		*result = null;
		ATL.y* holder = (ATL.y*)((byte*)eventArgs + 44);
		if (a(holder, 0))
		{
			try
			{
				ew* args = (ew*)((byte*)eventArgs + 36);
				if (GetImageEventArgs(args).DocumentInfo != null)
				{
					hr = a(GetImageEventArgs(args).DocumentInfo, cwb(holder));
				}
			}
			catch (Exception ex)
			{
				hr = Marshal.GetHRForException(ex);
			}
			if (hr < 0)
			{
				return hr;
			}
		}
		return a(holder, result);
	}

	/// <summary>
	/// Same as the field-event GetTransactionInfo, with the holder at offset 48.
	/// </summary>
	internal static int GetTransactionInfo(ec* eventArgs, d7** result)
	{
		int hr = 0;
		if (result == null)
		{
			return E_POINTER;
		}
		*result = null;
		ATL.v* holder = (ATL.v*)((byte*)eventArgs + 48);
		if (a(holder, 0))
		{
			try
			{
				ew* args = (ew*)((byte*)eventArgs + 36);
				if (GetImageEventArgs(args).TransactionInfo != null)
				{
					hr = a(GetImageEventArgs(args).TransactionInfo, cvz(holder));
				}
			}
			catch (Exception ex)
			{
				hr = Marshal.GetHRForException(ex);
			}
			if (hr < 0)
			{
				return hr;
			}
		}
		return a(holder, result);
	}

	/// <summary>
	/// Reads the image event args through the handle in the root's first slot.
	/// </summary>
	[SecuritySafeCritical]
	internal static DocumentImageEventArgs GetImageEventArgs(ew* root)
	{
		GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
		return (DocumentImageEventArgs)handle.Target;
	}

	/// <summary>
	/// The document getters reach the managed object through cqe on the handle slot at offset 36.
	/// They follow the same null check, clear and exception-to-HRESULT shape as the image getters.
	/// </summary>
	internal static int GetId(f3* document, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(cqe((gf*)((byte*)document + 36)).Id).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// ToOADate gives whole days plus the time of day as a fraction; for example, 18:00 adds 0.75.
	/// </summary>
	internal static int GetTimestamp(f3* document, double* result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = 0d;
		try
		{
			DateTime timestamp = cqe((gf*)((byte*)document + 36)).Timestamp;
			*result = timestamp.ToOADate();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// ElapsedTime is copied as-is, with no unit conversion.
	/// </summary>
	internal static int GetElapsedTime(f3* document, int* result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = 0;
		try
		{
			*result = cqe((gf*)((byte*)document + 36)).ElapsedTime;
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	internal static int GetDocumentError(f3* document, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(cqe((gf*)((byte*)document + 36)).DocumentError).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	internal static int GetRiskFactor(f3* document, float* result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = 0f;
		try
		{
			*result = cqe((gf*)((byte*)document + 36)).RiskFactor;
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// Reports true as -1 and false as 0, the VARIANT_BOOL convention.
	/// </summary>
	internal static int GetIsGenericType(f3* document, short* result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = 0;
		try
		{
			*result = cqe((gf*)((byte*)document + 36)).IsGenericType ? (short)-1 : (short)0;
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	internal static int GetStandardSize(f3* document, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(cqe((gf*)((byte*)document + 36)).StandardSize).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// Numeric pass-through cast, so the SDK enum and DocumentCompletionStatus must share the same
	/// numbering.
	/// </summary>
	internal static int GetCompletionStatus(f3* document, DocumentCompletionStatus* result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = default(DocumentCompletionStatus);
		try
		{
			*result = (DocumentCompletionStatus)cqe((gf*)((byte*)document + 36)).CompletionStatus;
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// Numeric pass-through cast into AuthenticationResult.
	/// </summary>
	internal static int GetResult(f3* document, AuthenticationResult* result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = default(AuthenticationResult);
		try
		{
			*result = (AuthenticationResult)cqe((gf*)((byte*)document + 36)).Result;
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	internal static int GetSource(f3* document, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(cqe((gf*)((byte*)document + 36)).Source).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	internal static int GetIssuerCode(f3* document, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(cqe((gf*)((byte*)document + 36)).IssuerCode).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	internal static int GetName(f3* document, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(cqe((gf*)((byte*)document + 36)).Name).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	internal static int GetIssuerName(f3* document, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(cqe((gf*)((byte*)document + 36)).IssuerName).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	internal static int GetIssue(f3* document, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(cqe((gf*)((byte*)document + 36)).Issue).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	internal static int GetClassName(f3* document, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(cqe((gf*)((byte*)document + 36)).ClassName).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	internal static int GetTypeOfIssue(f3* document, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(cqe((gf*)((byte*)document + 36)).TypeOfIssue).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	internal static int GetClassCode(f3* document, char** result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = null;
		try
		{
			*result = (char*)Marshal.StringToBSTR(cqe((gf*)((byte*)document + 36)).ClassCode).ToPointer();
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// Object-valued getter: the holder is at offset 40, and a null DocumentType skips the fill but
	/// still ends in a(holder, result).
	/// </summary>
	internal static int GetDocumentType(f3* document, aw** result)
	{
		int hr = 0;
		if (result == null)
		{
			return E_POINTER;
		}
		*result = null;
		ATL.a3* holder = (ATL.a3*)((byte*)document + 40);
		if (a(holder, 0))
		{
			try
			{
				gf* root = (gf*)((byte*)document + 36);
				if (cqe(root).DocumentType != null)
				{
					hr = a(cqe(root).DocumentType, cwk(holder));
				}
			}
			catch (Exception ex)
			{
				hr = Marshal.GetHRForException(ex);
			}
			if (hr < 0)
			{
				return hr;
			}
		}
		return a(holder, result);
	}

	/// <summary>
	/// Same -1/0 mapping as GetIsGenericType.
	/// </summary>
	internal static int GetOrientationChanged(f3* document, short* result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = 0;
		try
		{
			*result = cqe((gf*)((byte*)document + 36)).OrientationChanged ? (short)-1 : (short)0;
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// The holder is at offset 44, and a null ReaderInfo leaves it unfilled.
	/// </summary>
	internal static int GetReaderInfo(f3* document, a5** result)
	{
		int hr = 0;
		if (result == null)
		{
			return E_POINTER;
		}
		*result = null;
		ATL.a4* holder = (ATL.a4*)((byte*)document + 44);
		if (a(holder, 0))
		{
			try
			{
				gf* root = (gf*)((byte*)document + 36);
				if (cqe(root).ReaderInfo != null)
				{
					hr = a(cqe(root).ReaderInfo, cwl(holder));
				}
			}
			catch (Exception ex)
			{
				hr = Marshal.GetHRForException(ex);
			}
			if (hr < 0)
			{
				return hr;
			}
		}
		return a(holder, result);
	}

	/// <summary>
	/// The integer is copied without change.
	/// </summary>
	internal static int GetOrientationCorrection(f3* document, int* result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = 0;
		try
		{
			*result = cqe((gf*)((byte*)document + 36)).OrientationCorrection;
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}

	/// <summary>
	/// The back-side counterpart, copied without change.
	/// </summary>
	internal static int GetOrientationCorrectionBack(f3* document, int* result)
	{
		if (result == null)
		{
			return E_INVALIDARG;
		}
		*result = 0;
		try
		{
			*result = cqe((gf*)((byte*)document + 36)).OrientationCorrectionBack;
		}
		catch (Exception ex)
		{
			return Marshal.GetHRForException(ex);
		}
		return 0;
	}
}
