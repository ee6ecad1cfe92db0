/*
 * Managed objects are bridged into native COM objects: each COM object keeps a managed object
 * reachable through a GCHandle whose value is stored as a 32-bit int at a fixed byte offset, and
 * the handle is allocated by Construct, retargeted by Assign, read by GetTarget or ToTarget and
 * freed by Release. The get_ methods are property getters called from the native side; each checks
 * its out pointer, reads the managed object through its handle and converts the value to a BSTR,
 * number or enum. Each getter turns every managed exception into an HRESULT. Getters that return
 * child objects create a COM wrapper on first call and cache it in a pointer slot of the object.
 * PushBack, DestroyRange and get_Count handle vectors of 4-byte pointer slots laid out as begin,
 * end and capacity words.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// Retargets an existing GCHandle without allocating a new one. The slot must already hold a
	/// handle from Construct: casting a zero IntPtr to GCHandle throws InvalidOperationException.
	/// The instance pointer is returned so calls can be chained.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe DocumentAlertCollectionHandle* Assign(DocumentAlertCollectionHandle* instance, CaldaVel.AssureID.SDK.TransactionDocument.DocumentAlertCollection className)
	{
		IntPtr value = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = className;
		return instance;
	}

	/// <summary>
	/// Same retargeting as the alert-collection overload, for the property-collection handle slot.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe DocumentPropertyCollectionHandle* Assign(DocumentPropertyCollectionHandle* instance, CaldaVel.AssureID.SDK.TransactionDocument.DocumentPropertyCollection className)
	{
		IntPtr value = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = className;
		return instance;
	}

	/// <summary>
	/// Same retargeting pattern for the classification-details handle slot.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ClassificationDetailsHandle* Assign(ClassificationDetailsHandle* instance, CaldaVel.AssureID.SDK.TransactionDocument.ClassificationDetails className)
	{
		IntPtr value = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = className;
		return instance;
	}

	/// <summary>
	/// The pointer is reinterpreted as its base type and destroyed through that overload, so the
	/// base type must sit at offset zero of the derived layout.
	/// </summary>
	internal static unsafe void Destroy(ATL.AlertPointer* instance)
	{
		Destroy((ATL.AlertPointerBase*)instance);
	}

	/// <summary>
	/// Only computes the address 12 bytes into the object. No lock is taken here.
	/// </summary>
	internal static unsafe ObjectLock* GetObjectLock(ClassificationDetailsComObject* instance)
	{
		return (ObjectLock*)((nint)instance + 12);
	}

	/// <summary>
	/// Enters the critical section stored 16 bytes into the object. Each call must be paired with
	/// Unlock on the same object, or other threads block on that section.
	/// </summary>
	internal static unsafe void Lock(ClassificationDetailsComObject* instance)
	{
		Lock((ATL.CriticalSection*)((nint)instance + 16));
	}

	internal static unsafe void Unlock(ClassificationDetailsComObject* instance)
	{
		Unlock((ATL.CriticalSection*)((nint)instance + 16));
	}

	/// <summary>
	/// Always reports success (0), so construction of this object never fails at this stage.
	/// </summary>
	internal static unsafe int FinalConstruct(ClassificationDetailsComObject* instance)
	{
		return 0;
	}

	/// <summary>
	/// Nothing needs freeing here, since the managed handle slot is released elsewhere.
	/// </summary>
	internal static unsafe void FinalRelease(ClassificationDetailsComObject* instance)
	{
	}

	internal static unsafe void Destroy(ATL.PropertyPointer* instance)
	{
		Destroy((ATL.PropertyPointerBase*)instance);
	}

	/// <summary>
	/// The out pointer is checked before anything else, and null is written to it first, so on any
	/// later failure the caller sees a null BSTR rather than stale memory. The managed handle sits
	/// 36 bytes into the object. The cast to DocumentObject selects that type's Id member. The BSTR
	/// from StringToBSTR belongs to the caller, who must free it; a null managed string yields a
	/// null BSTR with success.
	/// </summary>
	internal static unsafe int get_Id(DocumentAlertComObject* instance, char** propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				IntPtr intPtr = Marshal.StringToBSTR(((CaldaVel.AssureID.SDK.TransactionDocument.DocumentObject)GetTarget((DocumentAlertHandle*)((nint)instance + 36))).Id);
				*(int*)propertyValue = (int)intPtr;
			}
			catch (Exception ex)
			{
				// An exception from the managed getter or from the BSTR allocation is mapped to
				// its HRESULT and returned at once, leaving the out value null.
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Same null-check, clear, convert and map-exception flow as get_Id, reading Description
	/// directly from the alert without the base-type cast.
	/// </summary>
	internal static unsafe int get_Description(DocumentAlertComObject* instance, char** propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				IntPtr intPtr = Marshal.StringToBSTR(GetTarget((DocumentAlertHandle*)((nint)instance + 36)).Description);
				*(int*)propertyValue = (int)intPtr;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// The float is copied straight across, with no allocation. On an exception the caller keeps
	/// the 0 written first.
	/// </summary>
	internal static unsafe int get_RiskFactor(DocumentAlertComObject* instance, float* value)
	{
		int result;
		if (value == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*value = 0f;
			try
			{
				*value = GetTarget((DocumentAlertHandle*)((nint)instance + 36)).RiskFactor;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Returns DisplayName as a caller-owned BSTR, following the same flow as get_Id.
	/// </summary>
	internal static unsafe int get_DisplayName(DocumentAlertComObject* instance, char** propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				IntPtr intPtr = Marshal.StringToBSTR(GetTarget((DocumentAlertHandle*)((nint)instance + 36)).DisplayName);
				*(int*)propertyValue = (int)intPtr;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Lazily wraps the alert's references. The first successful call creates a COM wrapper and
	/// stores it in the cache slot 40 bytes in; later calls reuse that wrapper without asking the
	/// managed object again. A null out pointer gives E_POINTER here, where the scalar getters give
	/// E_INVALIDARG.
	/// </summary>
	internal static unsafe int get_References(DocumentAlertComObject* instance, IComDocumentObjectCollection** ppUnkCollection)
	{
		int num = 0;
		if (ppUnkCollection == null)
		{
			num = E_POINTER;
		}
		else
		{
			*(int*)ppUnkCollection = 0;
			ATL.DocumentObjectCollectionPointer* cached = (ATL.DocumentObjectCollectionPointer*)((nint)instance + 40);
			if (IsEqual(cached, null))
			{
				try
				{
					CaldaVel.AssureID.SDK.TransactionDocument.DocumentObjectCollection documentObjectCollection = ((CaldaVel.AssureID.SDK.TransactionDocument.DocumentObject)GetTarget((DocumentAlertHandle*)((nint)instance + 36))).GetReferences();
					// When GetReferences returns null, num stays 0 and the cache stays empty, so
					// the next call asks again.
					if (documentObjectCollection != null)
					{
						num = CreateWrapper(documentObjectCollection, GetAddress(cached));
					}
				}
				catch (Exception ex)
				{
					num = Marshal.GetHRForException(ex);
				}
				// A negative HRESULT means creating the wrapper failed. Returning here skips
				// CopyTo and leaves the caller's pointer null.
				if (num < 0)
				{
					return num;
				}
			}
			// Hands the cached wrapper to the caller; its HRESULT becomes the result.
			num = CopyTo(cached, ppUnkCollection);
		}
		return num;
	}

	internal static unsafe int get_Name(DocumentAlertComObject* instance, char** propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				IntPtr intPtr = Marshal.StringToBSTR(((CaldaVel.AssureID.SDK.TransactionDocument.DocumentObject)GetTarget((DocumentAlertHandle*)((nint)instance + 36))).Name);
				*(int*)propertyValue = (int)intPtr;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Writes -1 into the enum slot first, so a caller whose read fails sees -1 instead of a real
	/// member value. The enum is copied as its int value.
	/// </summary>
	internal static unsafe int get_Result(DocumentAlertComObject* instance, AuthenticationResult* propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = -1;
			try
			{
				*(int*)propertyValue = (int)GetTarget((DocumentAlertHandle*)((nint)instance + 36)).Result;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Same as get_Result, but the value written before the read is 0.
	/// </summary>
	internal static unsafe int get_DocumentElement(DocumentAlertComObject* instance, DocumentElement* propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				*(int*)propertyValue = (int)GetTarget((DocumentAlertHandle*)((nint)instance + 36)).DocumentElement;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Returns Information as a caller-owned BSTR, following the get_Id flow.
	/// </summary>
	internal static unsafe int get_Information(DocumentAlertComObject* instance, char** propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				IntPtr intPtr = Marshal.StringToBSTR(GetTarget((DocumentAlertHandle*)((nint)instance + 36)).Information);
				*(int*)propertyValue = (int)intPtr;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Returns Actions as a caller-owned BSTR, following the get_Id flow.
	/// </summary>
	internal static unsafe int get_Actions(DocumentAlertComObject* instance, char** propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				IntPtr intPtr = Marshal.StringToBSTR(GetTarget((DocumentAlertHandle*)((nint)instance + 36)).Actions);
				*(int*)propertyValue = (int)intPtr;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Returns Disposition as a caller-owned BSTR, following the get_Id flow.
	/// </summary>
	internal static unsafe int get_Disposition(DocumentAlertComObject* instance, char** propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				IntPtr intPtr = Marshal.StringToBSTR(GetTarget((DocumentAlertHandle*)((nint)instance + 36)).Disposition);
				*(int*)propertyValue = (int)intPtr;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Rebuilds the GCHandle from the stored int and casts its target. A target of another type
	/// throws InvalidCastException. A null target is returned as null, so the calling getter's
	/// member access throws and becomes an HRESULT.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe CaldaVel.AssureID.SDK.TransactionDocument.DocumentAlert GetTarget(DocumentAlertHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (CaldaVel.AssureID.SDK.TransactionDocument.DocumentAlert)gCHandle.Target;
	}

	/// <summary>
	/// Allocates a normal GCHandle whose target is null and stores its value in the slot, ready for
	/// Assign. Each Construct needs exactly one matching Release, or the handle is never freed.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe DocumentObjectCollectionHandle* Construct(DocumentObjectCollectionHandle* instance)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)instance = (int)value;
		return instance;
	}

	/// <summary>
	/// Frees the handle, then zeroes the slot. After this, Assign or GetTarget on the same slot
	/// throws, and so does a second Release, because the zero value cannot be cast back to a
	/// GCHandle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void Release(DocumentObjectCollectionHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)instance = 0;
	}

	/// <summary>
	/// Reads the object-collection handle slot back as its collection.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe CaldaVel.AssureID.SDK.TransactionDocument.DocumentObjectCollection GetTarget(DocumentObjectCollectionHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (CaldaVel.AssureID.SDK.TransactionDocument.DocumentObjectCollection)gCHandle.Target;
	}

	/// <summary>
	/// Retargets the object-collection handle in place.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe DocumentObjectCollectionHandle* Assign(DocumentObjectCollectionHandle* instance, CaldaVel.AssureID.SDK.TransactionDocument.DocumentObjectCollection className)
	{
		IntPtr value = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = className;
		return instance;
	}

	/// <summary>
	/// Lock, Unlock and the lock address for the alert object use the same 12 and 16 byte offsets
	/// as the classification-details object.
	/// </summary>
	internal static unsafe ObjectLock* GetObjectLock(DocumentAlertComObject* instance)
	{
		return (ObjectLock*)((nint)instance + 12);
	}

	internal static unsafe void Lock(DocumentAlertComObject* instance)
	{
		Lock((ATL.CriticalSection*)((nint)instance + 16));
	}

	internal static unsafe void Unlock(DocumentAlertComObject* instance)
	{
		Unlock((ATL.CriticalSection*)((nint)instance + 16));
	}

	/// <summary>
	/// Always succeeds; there is no extra setup.
	/// </summary>
	internal static unsafe int FinalConstruct(DocumentAlertComObject* instance)
	{
		return 0;
	}

	internal static unsafe void FinalRelease(DocumentAlertComObject* instance)
	{
	}

	/// <summary>
	/// The instance pointer points 12 bytes into the object, so it is shifted back to the object
	/// start before EnsureItems fills the item vector. The count is the vector's end minus its
	/// begin, divided by the 4-byte slot size: begin 0x1000 and end 0x100C give 12 &gt;&gt; 2 = 3.
	/// If EnsureItems fails, the count stays 0 and its HRESULT is returned.
	/// </summary>
	internal static unsafe int get_Count(DocumentObjectCollectionComObject* instance, int* pdwCount)
	{
		int result;
		if (pdwCount == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*pdwCount = 0;
			int num = EnsureItems((DocumentObjectCollectionComObject*)((nint)instance - 12));
			if (num >= 0)
			{
				*pdwCount = (*(int*)((nint)instance + 44 + 4) - *(int*)((nint)instance + 44)) >> 2;
			}
			result = num;
		}
		return result;
	}

	/// <summary>
	/// Appends one element the way std::vector push_back does. The vector's words are begin at +0,
	/// end at +4 and capacity end at +8. The item is tested against the range [begin, end) because
	/// it may be an element of this same vector.
	/// </summary>
	internal static unsafe void PushBack(std.ObjectPointerVector* vector, ATL.ObjectPointerAdapter* item)
	{
		uint last = (uint)(*(int*)((nint)vector + 4));
		bool isInside = (nuint)(nint)item < last && (uint)(*(int*)vector) <= (nuint)(nint)item;
		if (isInside)
		{
			// The item's index is saved before Grow, because Grow may move the storage and leave
			// the old item address dangling. Example: begin 0x2000 and item 0x2008 give index 2;
			// if storage moves to 0x3000, the source is rebuilt as 0x3008.
			nint index = ((nint)item - *(int*)vector) >> 2;
			if ((int)last == *(int*)((nint)vector + 8))
			{
				Grow(vector, 1u);
			}
			ATL.ObjectPointerAdapter* source = (ATL.ObjectPointerAdapter*)(index * 4 + *(int*)vector);
			void* slot = (void*)(*(int*)((nint)vector + 4));
			ATL.ObjectPointerAdapter* target = (ATL.ObjectPointerAdapter*)PlacementNew(4u, slot);
			bool constructed = false;
			// If copy construction throws, the finally block undoes the placement allocation. The
			// end word is then never advanced, so the vector keeps its old size.
			try
			{
				if (target != null)
				{
					CopyConstruct(target, source);
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					PlacementDelete((void*)target, slot);
				}
			}
			*(int*)((nint)vector + 4) = *(int*)((nint)vector + 4) + 4;
		}
		else
		{
			// The item lies outside the storage, so growing cannot invalidate it and its address
			// is used as given.
			if ((int)last == *(int*)((nint)vector + 8))
			{
				Grow(vector, 1u);
			}
			void* slot = (void*)(*(int*)((nint)vector + 4));
			ATL.ObjectPointerAdapter* target = (ATL.ObjectPointerAdapter*)PlacementNew(4u, slot);
			if (target != null)
			{
				CopyConstruct(target, item);
			}
			*(int*)((nint)vector + 4) = *(int*)((nint)vector + 4) + 4;
		}
	}

	/// <summary>
	/// Allocates the alert handle with a null target; it must be paired with one Release.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe DocumentAlertHandle* Construct(DocumentAlertHandle* instance)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)instance = (int)value;
		return instance;
	}

	/// <summary>
	/// Frees the alert handle and zeroes its slot.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void Release(DocumentAlertHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)instance = 0;
	}

	/// <summary>
	/// Performs the same conversion as the DocumentAlertHandle GetTarget overload.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe CaldaVel.AssureID.SDK.TransactionDocument.DocumentAlert ToTarget(DocumentAlertHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (CaldaVel.AssureID.SDK.TransactionDocument.DocumentAlert)gCHandle.Target;
	}

	/// <summary>
	/// Retargets the alert handle in place; the slot must already hold a handle.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe DocumentAlertHandle* Assign(DocumentAlertHandle* instance, CaldaVel.AssureID.SDK.TransactionDocument.DocumentAlert className)
	{
		IntPtr value = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = className;
		return instance;
	}

	/// <summary>
	/// Same lock layout (12 and 16 byte offsets) for the alert-collection object.
	/// </summary>
	internal static unsafe ObjectLock* GetObjectLock(DocumentAlertCollectionComObject* instance)
	{
		return (ObjectLock*)((nint)instance + 12);
	}

	internal static unsafe void Lock(DocumentAlertCollectionComObject* instance)
	{
		Lock((ATL.CriticalSection*)((nint)instance + 16));
	}

	internal static unsafe void Unlock(DocumentAlertCollectionComObject* instance)
	{
		Unlock((ATL.CriticalSection*)((nint)instance + 16));
	}

	/// <summary>
	/// Always succeeds; there is no extra setup.
	/// </summary>
	internal static unsafe int FinalConstruct(DocumentAlertCollectionComObject* instance)
	{
		return 0;
	}

	internal static unsafe void FinalRelease(DocumentAlertCollectionComObject* instance)
	{
	}

	/// <summary>
	/// Caches the alert wrapper 40 bytes in, with the event-args handle at 36. The managed Alert
	/// property is read twice, once for the null test and once for wrapping. When it is null, the
	/// call succeeds with a null result and no cache entry.
	/// </summary>
	internal static unsafe int get_Alert(DocumentAlertEventArgsComObject* instance, IComDocumentAlert** alert)
	{
		int num = 0;
		if (alert == null)
		{
			num = E_POINTER;
		}
		else
		{
			*(int*)alert = 0;
			ATL.DocumentAlertPointer* cached = (ATL.DocumentAlertPointer*)((nint)instance + 40);
			if (IsEqual(cached, null))
			{
				try
				{
					DocumentAlertEventArgsHandle* handle = (DocumentAlertEventArgsHandle*)((nint)instance + 36);
					if (GetTarget(handle).Alert != null)
					{
						num = CreateWrapper(GetTarget(handle).Alert, GetAddress(cached));
					}
				}
				catch (Exception ex)
				{
					num = Marshal.GetHRForException(ex);
				}
				if (num < 0)
				{
					return num;
				}
			}
			num = CopyTo(cached, alert);
		}
		return num;
	}

	/// <summary>
	/// Same lazy wrapping as get_Alert, with the cache slot at 44 bytes.
	/// </summary>
	internal static unsafe int get_DocumentInfo(DocumentAlertEventArgsComObject* instance, IComDocumentInfo** documentInfo)
	{
		int num = 0;
		if (documentInfo == null)
		{
			num = E_POINTER;
		}
		else
		{
			*(int*)documentInfo = 0;
			ATL.DocumentInfoPointer* cached = (ATL.DocumentInfoPointer*)((nint)instance + 44);
			if (IsEqual(cached, null))
			{
				try
				{
					DocumentAlertEventArgsHandle* handle = (DocumentAlertEventArgsHandle*)((nint)instance + 36);
					if (GetTarget(handle).DocumentInfo != null)
					{
						num = CreateWrapper(GetTarget(handle).DocumentInfo, GetAddress(cached));
					}
				}
				catch (Exception ex)
				{
					num = Marshal.GetHRForException(ex);
				}
				if (num < 0)
				{
					return num;
				}
			}
			num = CopyTo(cached, documentInfo);
		}
		return num;
	}

	/// <summary>
	/// Same lazy wrapping, with the cache slot at 48 bytes on this event-args object.
	/// </summary>
	internal static unsafe int get_TransactionInfo(DocumentAlertEventArgsComObject* instance, IComTransactionInfo** transactionInfo)
	{
		int num = 0;
		if (transactionInfo == null)
		{
			num = E_POINTER;
		}
		else
		{
			*(int*)transactionInfo = 0;
			ATL.TransactionInfoPointer* cached = (ATL.TransactionInfoPointer*)((nint)instance + 48);
			if (IsEqual(cached, null))
			{
				try
				{
					DocumentAlertEventArgsHandle* handle = (DocumentAlertEventArgsHandle*)((nint)instance + 36);
					if (GetTarget(handle).TransactionInfo != null)
					{
						num = CreateWrapper(GetTarget(handle).TransactionInfo, GetAddress(cached));
					}
				}
				catch (Exception ex)
				{
					num = Marshal.GetHRForException(ex);
				}
				if (num < 0)
				{
					return num;
				}
			}
			num = CopyTo(cached, transactionInfo);
		}
		return num;
	}

	/// <summary>
	/// Reads the alert event-args handle slot back as its managed object.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe CaldaVel.AssureID.SDK.Events.DocumentAlertEventArgs GetTarget(DocumentAlertEventArgsHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (CaldaVel.AssureID.SDK.Events.DocumentAlertEventArgs)gCHandle.Target;
	}

	/// <summary>
	/// Allocates the transaction-info handle with a null target.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe TransactionInfoHandle* Construct(TransactionInfoHandle* instance)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)instance = (int)value;
		return instance;
	}

	/// <summary>
	/// Frees the transaction-info handle and zeroes its slot.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void Release(TransactionInfoHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)instance = 0;
	}

	/// <summary>
	/// Reads the transaction-info handle slot back as its managed object.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe CaldaVel.AssureID.SDK.TransactionDocument.TransactionInfo GetTarget(TransactionInfoHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (CaldaVel.AssureID.SDK.TransactionDocument.TransactionInfo)gCHandle.Target;
	}

	/// <summary>
	/// Retargets the transaction-info handle in place.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe TransactionInfoHandle* Assign(TransactionInfoHandle* instance, CaldaVel.AssureID.SDK.TransactionDocument.TransactionInfo className)
	{
		IntPtr value = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = className;
		return instance;
	}

	/// <summary>
	/// Same count computation as the object-collection get_Count: shift back 12 bytes, fill the
	/// items, then divide the byte span by 4.
	/// </summary>
	internal static unsafe int get_Count(DocumentCollectionComObject* instance, int* pdwCount)
	{
		int result;
		if (pdwCount == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*pdwCount = 0;
			int num = EnsureItems((DocumentCollectionComObject*)((nint)instance - 12));
			if (num >= 0)
			{
				*pdwCount = (*(int*)((nint)instance + 44 + 4) - *(int*)((nint)instance + 44)) >> 2;
			}
			result = num;
		}
		return result;
	}

	/// <summary>
	/// Reads the document-collection handle slot back as its collection.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe CaldaVel.AssureID.SDK.TransactionDocument.DocumentCollection GetTarget(DocumentCollectionHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (CaldaVel.AssureID.SDK.TransactionDocument.DocumentCollection)gCHandle.Target;
	}

	/// <summary>
	/// Same push_back logic as the object-pointer overload, using document pointer slots.
	/// </summary>
	internal static unsafe void PushBack(std.DocumentPointerVector* vector, ATL.DocumentPointerAdapter* item)
	{
		uint last = (uint)(*(int*)((nint)vector + 4));
		bool isInside = (nuint)(nint)item < last && (uint)(*(int*)vector) <= (nuint)(nint)item;
		if (isInside)
		{
			nint index = ((nint)item - *(int*)vector) >> 2;
			if ((int)last == *(int*)((nint)vector + 8))
			{
				Grow(vector, 1u);
			}
			ATL.DocumentPointerAdapter* source = (ATL.DocumentPointerAdapter*)(index * 4 + *(int*)vector);
			void* slot = (void*)(*(int*)((nint)vector + 4));
			ATL.DocumentPointerAdapter* target = (ATL.DocumentPointerAdapter*)PlacementNew(4u, slot);
			bool constructed = false;
			try
			{
				if (target != null)
				{
					CopyConstruct(target, source);
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					PlacementDelete((void*)target, slot);
				}
			}
			*(int*)((nint)vector + 4) = *(int*)((nint)vector + 4) + 4;
		}
		else
		{
			if ((int)last == *(int*)((nint)vector + 8))
			{
				Grow(vector, 1u);
			}
			void* slot = (void*)(*(int*)((nint)vector + 4));
			ATL.DocumentPointerAdapter* target = (ATL.DocumentPointerAdapter*)PlacementNew(4u, slot);
			if (target != null)
			{
				CopyConstruct(target, item);
			}
			*(int*)((nint)vector + 4) = *(int*)((nint)vector + 4) + 4;
		}
	}

	/// <summary>
	/// Destroys each 4-byte slot in the half-open range [first, last) and frees no storage. When
	/// first equals last, nothing happens. Every slot is treated as a DocumentPointer for
	/// destruction.
	/// </summary>
	internal static unsafe void DestroyRange(std.DocumentPointerVector* vector, ATL.DocumentPointerAdapter* first, ATL.DocumentPointerAdapter* last)
	{
		ATL.DocumentPointerAdapter* current = first;
		while (current != last)
		{
			Destroy((ATL.DocumentPointer*)current);
			current = (ATL.DocumentPointerAdapter*)((nint)current + 4);
		}
	}

	/// <summary>
	/// Caches the document wrapper 40 bytes in, with the event-args handle at 36; a null managed
	/// Document leaves the cache empty and succeeds.
	/// </summary>
	internal static unsafe int get_Document(DocumentEventArgsComObject* instance, IComDocument** document)
	{
		int num = 0;
		if (document == null)
		{
			num = E_POINTER;
		}
		else
		{
			*(int*)document = 0;
			ATL.DocumentPointer* cached = (ATL.DocumentPointer*)((nint)instance + 40);
			if (IsEqual(cached, null))
			{
				try
				{
					DocumentEventArgsHandle* handle = (DocumentEventArgsHandle*)((nint)instance + 36);
					if (GetTarget(handle).Document != null)
					{
						num = CreateWrapper(GetTarget(handle).Document, GetAddress(cached));
					}
				}
				catch (Exception ex)
				{
					num = Marshal.GetHRForException(ex);
				}
				if (num < 0)
				{
					return num;
				}
			}
			num = CopyTo(cached, document);
		}
		return num;
	}

	/// <summary>
	/// For document event args the transaction-info cache is at 44 bytes, not the 48 used by the
	/// alert event args.
	/// </summary>
	internal static unsafe int get_TransactionInfo(DocumentEventArgsComObject* instance, IComTransactionInfo** transactionInfo)
	{
		int num = 0;
		if (transactionInfo == null)
		{
			num = E_POINTER;
		}
		else
		{
			*(int*)transactionInfo = 0;
			ATL.TransactionInfoPointer* cached = (ATL.TransactionInfoPointer*)((nint)instance + 44);
			if (IsEqual(cached, null))
			{
				try
				{
					DocumentEventArgsHandle* handle = (DocumentEventArgsHandle*)((nint)instance + 36);
					if (GetTarget(handle).TransactionInfo != null)
					{
						num = CreateWrapper(GetTarget(handle).TransactionInfo, GetAddress(cached));
					}
				}
				catch (Exception ex)
				{
					num = Marshal.GetHRForException(ex);
				}
				if (num < 0)
				{
					return num;
				}
			}
			num = CopyTo(cached, transactionInfo);
		}
		return num;
	}

	/// <summary>
	/// Reads the document event-args handle slot back as its managed object.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe CaldaVel.AssureID.SDK.Events.DocumentEventArgs GetTarget(DocumentEventArgsHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (CaldaVel.AssureID.SDK.Events.DocumentEventArgs)gCHandle.Target;
	}

	/// <summary>
	/// Same lock layout for the document-property object.
	/// </summary>
	internal static unsafe ObjectLock* GetObjectLock(DocumentPropertyComObject* instance)
	{
		return (ObjectLock*)((nint)instance + 12);
	}

	internal static unsafe void Lock(DocumentPropertyComObject* instance)
	{
		Lock((ATL.CriticalSection*)((nint)instance + 16));
	}

	internal static unsafe void Unlock(DocumentPropertyComObject* instance)
	{
		Unlock((ATL.CriticalSection*)((nint)instance + 16));
	}

	/// <summary>
	/// Always succeeds; there is no extra setup.
	/// </summary>
	internal static unsafe int FinalConstruct(DocumentPropertyComObject* instance)
	{
		return 0;
	}

	internal static unsafe void FinalRelease(DocumentPropertyComObject* instance)
	{
	}

	/// <summary>
	/// Returns the field's Id through the base-type view, following the alert get_Id flow.
	/// </summary>
	internal static unsafe int get_Id(DocumentFieldComObject* instance, char** propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				IntPtr intPtr = Marshal.StringToBSTR(((CaldaVel.AssureID.SDK.TransactionDocument.DocumentObject)GetTarget((DocumentFieldHandle*)((nint)instance + 36))).Id);
				*(int*)propertyValue = (int)intPtr;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Returns the field's Name through the base-type view as a caller-owned BSTR.
	/// </summary>
	internal static unsafe int get_Name(DocumentFieldComObject* instance, char** propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				IntPtr intPtr = Marshal.StringToBSTR(((CaldaVel.AssureID.SDK.TransactionDocument.DocumentObject)GetTarget((DocumentFieldHandle*)((nint)instance + 36))).Name);
				*(int*)propertyValue = (int)intPtr;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Destroys through the base type, which requires the base to sit at offset zero.
	/// </summary>
	internal static unsafe void Destroy(ATL.FieldPointer* instance)
	{
		Destroy((ATL.FieldPointerBase*)instance);
	}

	/// <summary>
	/// Returns the field's DisplayName as a caller-owned BSTR.
	/// </summary>
	internal static unsafe int get_DisplayName(DocumentFieldComObject* instance, char** propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				IntPtr intPtr = Marshal.StringToBSTR(GetTarget((DocumentFieldHandle*)((nint)instance + 36)).DisplayName);
				*(int*)propertyValue = (int)intPtr;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Same lazy caching as the alert get_References, but the field object keeps its cache slot 60
	/// bytes in.
	/// </summary>
	internal static unsafe int get_References(DocumentFieldComObject* instance, IComDocumentObjectCollection** opValue)
	{
		int num = 0;
		if (opValue == null)
		{
			num = E_POINTER;
		}
		else
		{
			*(int*)opValue = 0;
			ATL.DocumentObjectCollectionPointer* cached = (ATL.DocumentObjectCollectionPointer*)((nint)instance + 60);
			if (IsEqual(cached, null))
			{
				try
				{
					CaldaVel.AssureID.SDK.TransactionDocument.DocumentObjectCollection documentObjectCollection = ((CaldaVel.AssureID.SDK.TransactionDocument.DocumentObject)GetTarget((DocumentFieldHandle*)((nint)instance + 36))).GetReferences();
					if (documentObjectCollection != null)
					{
						num = CreateWrapper(documentObjectCollection, GetAddress(cached));
					}
				}
				catch (Exception ex)
				{
					num = Marshal.GetHRForException(ex);
				}
				if (num < 0)
				{
					return num;
				}
			}
			num = CopyTo(cached, opValue);
		}
		return num;
	}

	/// <summary>
	/// Returns only the Name of the field's ValueType object. A null ValueType throws inside the
	/// try, and that exception becomes the returned HRESULT.
	/// </summary>
	internal static unsafe int get_ValueType(DocumentFieldComObject* instance, char** propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				IntPtr intPtr = Marshal.StringToBSTR(GetTarget((DocumentFieldHandle*)((nint)instance + 36)).ValueType.Name);
				*(int*)propertyValue = (int)intPtr;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Copies the double directly; the caller sees 0.0 if the read throws.
	/// </summary>
	internal static unsafe int get_Reliability(DocumentFieldComObject* instance, double* propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*propertyValue = 0.0;
			try
			{
				*propertyValue = GetTarget((DocumentFieldHandle*)((nint)instance + 36)).Reliability;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Returns the field's Description as a caller-owned BSTR.
	/// </summary>
	internal static unsafe int get_Description(DocumentFieldComObject* instance, char** propertyValue)
	{
		int result;
		if (propertyValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)propertyValue = 0;
			try
			{
				IntPtr intPtr = Marshal.StringToBSTR(GetTarget((DocumentFieldHandle*)((nint)instance + 36)).Description);
				*(int*)propertyValue = (int)intPtr;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Writes 7 into the enum slot before reading, so a failed read leaves 7 rather than 0.
	/// </summary>
	internal static unsafe int get_DataSource(DocumentFieldComObject* instance, DocumentDataSource* opValue)
	{
		int result;
		if (opValue == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*(int*)opValue = 7;
			try
			{
				*(int*)opValue = (int)GetTarget((DocumentFieldHandle*)((nint)instance + 36)).DataSource;
			}
			catch (Exception ex)
			{
				result = Marshal.GetHRForException(ex);
				return result;
			}
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Reads the field handle slot back as its managed object; a wrong target type throws
	/// InvalidCastException.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe CaldaVel.AssureID.SDK.TransactionDocument.DocumentField GetTarget(DocumentFieldHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (CaldaVel.AssureID.SDK.TransactionDocument.DocumentField)gCHandle.Target;
	}

	/// <summary>
	/// Allocates a handle for a Bitmap with a null target. Assign later makes the Bitmap reachable
	/// through the handle.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe BitmapHandle* Construct(BitmapHandle* instance)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)instance = (int)value;
		return instance;
	}

	/// <summary>
	/// Frees the bitmap handle and zeroes its slot. The Bitmap itself is not disposed here.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void Release(BitmapHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		gCHandle.Free();
		*(int*)instance = 0;
	}

	/// <summary>
	/// Casts the bitmap handle's target back to Bitmap.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe System.Drawing.Bitmap GetTarget(BitmapHandle* instance)
	{
		IntPtr intPtr = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)intPtr;
		return (System.Drawing.Bitmap)gCHandle.Target;
	}

	/// <summary>
	/// Retargets the bitmap handle in place; the parameter is renamed value2 internally to avoid
	/// clashing with the argument.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe BitmapHandle* Assign(BitmapHandle* instance, System.Drawing.Bitmap value)
	{
		IntPtr value2 = new IntPtr(*(int*)instance);
		GCHandle gCHandle = (GCHandle)value2;
		gCHandle.Target = value;
		return instance;
	}

	/// <summary>
	/// Same lock layout for the field object.
	/// </summary>
	internal static unsafe ObjectLock* GetObjectLock(DocumentFieldComObject* instance)
	{
		return (ObjectLock*)((nint)instance + 12);
	}

	internal static unsafe void Lock(DocumentFieldComObject* instance)
	{
		Lock((ATL.CriticalSection*)((nint)instance + 16));
	}

	internal static unsafe void Unlock(DocumentFieldComObject* instance)
	{
		Unlock((ATL.CriticalSection*)((nint)instance + 16));
	}

	/// <summary>
	/// Always succeeds; there is no extra setup.
	/// </summary>
	internal static unsafe int FinalConstruct(DocumentFieldComObject* instance)
	{
		return 0;
	}

	internal static unsafe void FinalRelease(DocumentFieldComObject* instance)
	{
	}

	/// <summary>
	/// Same count computation for field collections: shift back 12 bytes, ensure the items, then
	/// (end − begin) &gt;&gt; 2.
	/// </summary>
	internal static unsafe int get_Count(DocumentFieldCollectionComObject* instance, int* pdwCount)
	{
		int result;
		if (pdwCount == null)
		{
			result = E_INVALIDARG;
		}
		else
		{
			*pdwCount = 0;
			int num = EnsureItems((DocumentFieldCollectionComObject*)((nint)instance - 12));
			if (num >= 0)
			{
				*pdwCount = (*(int*)((nint)instance + 44 + 4) - *(int*)((nint)instance + 44)) >> 2;
			}
			result = num;
		}
		return result;
	}
}
