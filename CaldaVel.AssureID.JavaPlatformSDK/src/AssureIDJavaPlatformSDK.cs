/*
 * Connects managed SDK objects to a Java VM through JNI, with a set of module-loading support
 * types alongside. SessionHandle is recovered from an integer GCHandle value, and all of its event
 * handlers feed into a single RaiseSessionEvent call. NativeInterop holds a static cache of global
 * class references that InitializeTypeCache builds once and ReleaseTypeCache tears down. It also
 * converts strings and byte arrays between .NET and Java in both directions. Every collection
 * serializer looks up its Java element class through FindNativeType, so the cache must be built
 * before any of them runs. The ModuleLoading types supply exceptions for module load failures and
 * a lock-guarded stack of handlers that runs on domain unload or process exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;
using CaldaVel.AssureID.SDK.Events;
namespace CaldaVel.AssureID.SDK
{
	internal sealed partial class SessionHandle : IDisposable
	{
		/// <summary>
		/// Releases native resources and then takes the object off the finalization queue, since
		/// nothing is left for a finalizer to do. DisposeCore reaches this path only when called
		/// with true.
		/// </summary>
		private void DisposeManaged()
		{
			ReleaseResources();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// A byte has the width of a JNI jboolean, whose false value is 0 and true value is 1.
		/// </summary>
		public byte DocumentDetectEnabled { get; set; }

		/// <summary>
		/// These are raw JNI object pointers. Under JNI a local reference lasts only until the
		/// native call that received it returns, so a value kept here across calls has to be a
		/// global reference.
		/// </summary>
		public unsafe _jobject* DocumentTriggerMode { get; set; }

		public unsafe _jobject* DuplexMode { get; set; }

		private AssureIDSession session;

		private unsafe pl* nativePointer;

		/// <summary>
		/// A raw JNI pointer like the two mode properties, so its lifetime follows the same JNI
		/// reference rules.
		/// </summary>
		private unsafe _jobject* nativeObject;

		/// <summary>
		/// Recovers the SessionHandle from an integer that holds a GCHandle value. The int widens
		/// to IntPtr, is cast to GCHandle, and its Target is cast back to this type.
		/// </summary>
		public static unsafe SessionHandle FromHandle(JNIEnv_* env, int handle)
		{
			try
			{
				// A zero or otherwise invalid value throws here, and so does a target that is not
				// a SessionHandle; either case lands in the catch below.
				GCHandle gcHandle = (GCHandle)(IntPtr)handle;
				return (SessionHandle)gcHandle.Target;
			}
			catch (System.Exception ex)
			{
				// Rather than letting a .NET exception cross into the JVM, the exception is
				// converted to a Java exception object and raised through env.
				global::Module1.Throw(env, NativeInterop.ToNativeException(env, ex));
			}
			// A JNI throw marks the exception pending and returns, so execution reaches this line.
			// Null is the result, and the Java caller sees the pending exception instead.
			return null;
		}

		/// <summary>
		/// Each On handler in this class passes its argument unchanged to RaiseSessionEvent, so
		/// every kind of event args goes out through that one method. The handlers differ only in
		/// the parameter type they accept.
		/// </summary>
		private void OnDocumentAlert(DocumentAlertEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnDocumentEvent6(DocumentEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnDocumentEvent5(DocumentEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnDocumentEvent4(DocumentEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnDocumentEvent3(DocumentEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnDocumentField(DocumentFieldEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnDocumentEvent2(DocumentEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnSessionEvent4(AssureIDSessionEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnDocumentImage(DocumentImageEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnDocumentEvent1(DocumentEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnDocumentRegion(DocumentRegionEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnPlatformError(PlatformErrorEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnPlatformStatus(PlatformStatusEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnSessionEvent3(AssureIDSessionEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnSessionEvent2(AssureIDSessionEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnSessionEvent1(AssureIDSessionEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnReaderKeyRequest(ReaderKeyRequestEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnReaderStatus(ReaderStatusEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnTransactionEvent2(TransactionEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		private void OnTransactionEvent1(TransactionEventArgs args)
		{
			RaiseSessionEvent(args);
		}

		/// <summary>
		/// With true, the call comes from Dispose and goes through DisposeManaged. With false, as
		/// from a finalizer, only ReleaseResources runs, because other managed objects may already
		/// have been finalized and must not be touched.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected void DisposeCore([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				DisposeManaged();
			}
			else
			{
				ReleaseResources();
			}
		}

		/// <summary>
		/// Passing true selects the managed branch. Finalization is suppressed here as well as in
		/// DisposeManaged, so after Dispose the object is not finalized.
		/// </summary>
		public void Dispose()
		{
			DisposeCore(true);
			GC.SuppressFinalize(this);
		}
	}
}
namespace CaldaVel.AssureID.SDK
{
	internal sealed partial class NativeInterop
	{
		/// <summary>
		/// Maps slash-separated JNI class names to global class references stored as IntPtr. Null
		/// means the cache has not been built or has been released, and then every lookup returns
		/// null.
		/// </summary>
		private static Dictionary<string, IntPtr> typeCache;

		/// <summary>
		/// Every member is static, and the private constructor keeps the class from being
		/// instantiated.
		/// </summary>
		private NativeInterop()
		{
		}

		/// <summary>
		/// Copies a managed byte array into a new Java byte[] of the same length by staging the
		/// bytes in unmanaged memory. For example, 3 bytes become a Java array of length 3 holding
		/// the same bits. A null data throws at data.Length before any allocation, so the finally
		/// block sees IntPtr.Zero and frees nothing.
		/// </summary>
		public static unsafe _jbyteArray* CreateNativeBuffer(JNIEnv_* env, byte[] data)
		{
			IntPtr buffer = IntPtr.Zero;
			_jbyteArray* array = null;
			try
			{
				buffer = Marshal.AllocHGlobal(data.Length);
				Marshal.Copy(data, 0, buffer, data.Length);
				array = global::Module1.NewByteArray(env, data.Length);
				// JNI's jbyte is signed, so each byte keeps its bits but Java reads values above
				// 127 as negative; 200 arrives as -56.
				global::Module1.SetByteArrayRegion(env, array, 0, data.Length, (sbyte*)buffer.ToPointer());
			}
			finally
			{
				// The staging buffer is freed even if NewByteArray or SetByteArrayRegion throws.
				// The Java array is returned as a local reference that the caller owns.
				if (buffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(buffer);
				}
			}
			return array;
		}

		/// <summary>
		/// Performs a plain dictionary lookup with no JNI call, so env is not used. It returns null
		/// when the cache is not built, has been released, or the class was not found when the
		/// cache was built. The name must match the list spelling exactly, with slashes rather than
		/// dots.
		/// </summary>
		public static unsafe _jclass* FindNativeType(JNIEnv_* env, string name)
		{
			_jclass* type = null;
			if (typeCache != null)
			{
				IntPtr reference;
				if (typeCache.TryGetValue(name, out reference))
				{
					type = (_jclass*)reference.ToPointer();
				}
			}
			return type;
		}

		/// <summary>
		/// A null Java string gives null. Otherwise the string's UTF-16 characters are fetched,
		/// copied into a .NET string by PtrToStringUni, and handed back in the finally block so the
		/// JVM buffer is released even if the conversion throws. The null third argument means the
		/// caller does not ask whether the JVM made a copy.
		/// </summary>
		public static unsafe string ReadNativeString(JNIEnv_* env, _jstring* value)
		{
			if (value == null)
			{
				return null;
			}
			char* chars = null;
			string result;
			try
			{
				chars = (char*)global::Module1.GetStringChars(env, value, null);
				result = Marshal.PtrToStringUni((IntPtr)chars);
			}
			finally
			{
				if (chars != null)
				{
					global::Module1.ReleaseStringChars(env, value, (ushort*)chars);
				}
			}
			return result;
		}

		/// <summary>
		/// A null .NET string gives a null Java reference. StringToHGlobalUni writes UTF-16 plus a
		/// terminator, but NewString is told value.Length, so the terminator is not part of the
		/// Java string: "abc" gives 3 units. Both sides count UTF-16 code units, so a surrogate
		/// pair counts as 2 on each side.
		/// </summary>
		public static unsafe _jstring* ToNativeString(JNIEnv_* env, string value)
		{
			if (value == null)
			{
				return null;
			}
			IntPtr buffer = IntPtr.Zero;
			_jstring* result;
			try
			{
				buffer = Marshal.StringToHGlobalUni(value);
				result = global::Module1.NewString(env, (ushort*)buffer.ToPointer(), value.Length);
			}
			finally
			{
				// NewString copies the characters into the new Java string, so the staging buffer
				// can be freed here whether or not that call succeeded.
				if (buffer != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(buffer);
				}
			}
			return result;
		}

		/// <summary>
		/// Deletes every global class reference, then nulls the cache so later lookups return null
		/// and a later InitializeTypeCache builds it again. A second call does nothing because the
		/// cache is already null.
		/// </summary>
		public static unsafe void ReleaseTypeCache(JNIEnv_* env)
		{
			if (typeCache != null)
			{
				foreach (IntPtr reference in typeCache.Values)
				{
					global::Module1.DeleteGlobalRef(env, (_jobject*)reference.ToPointer());
				}
				typeCache = null;
			}
		}

		/// <summary>
		/// Builds the cache only while it is null; once it exists, further calls return
		/// immediately. It must run before any serializer in this document, since each one gets its
		/// array element class through FindNativeType.
		/// </summary>
		public static unsafe void InitializeTypeCache(JNIEnv_* env)
		{
			if (typeCache == null)
			{
				// The names use JNI's internal form, with package parts separated by slashes. Each
				// name is also the exact key that FindNativeType callers must pass.
				string[] typeNames = new string[]
				{
					"CaldaVel/AssureID/SDK/AssureIDException",
					"CaldaVel/AssureID/SDK/AuthenticationSensitivityType",
					"CaldaVel/AssureID/SDK/ClassificationMode",
					"CaldaVel/AssureID/SDK/DocumentTriggerType",
					"CaldaVel/AssureID/SDK/DuplexModeType",
					"CaldaVel/AssureID/SDK/Events/AssureIDSessionEventType",
					"CaldaVel/AssureID/SDK/Events/DocumentAlertEvent",
					"CaldaVel/AssureID/SDK/Events/DocumentEvent",
					"CaldaVel/AssureID/SDK/Events/DocumentFieldEvent",
					"CaldaVel/AssureID/SDK/Events/DocumentImageEvent",
					"CaldaVel/AssureID/SDK/Events/DocumentRegionEvent",
					"CaldaVel/AssureID/SDK/Events/PlatformErrorEvent",
					"CaldaVel/AssureID/SDK/Events/PlatformStatusEvent",
					"CaldaVel/AssureID/SDK/Events/ReaderKeyRequestEvent",
					"CaldaVel/AssureID/SDK/Events/ReaderStatusEvent",
					"CaldaVel/AssureID/SDK/Events/TransactionEvent",
					"CaldaVel/AssureID/SDK/LicenseInfo",
					"CaldaVel/AssureID/SDK/PlatformState",
					"CaldaVel/AssureID/SDK/ReaderInfo",
					"CaldaVel/AssureID/SDK/ReaderStatus",
					"CaldaVel/AssureID/SDK/Text/DocumentRegionText",
					"CaldaVel/AssureID/SDK/Text/TextCharacter",
					"CaldaVel/AssureID/SDK/Text/TextLine",
					"CaldaVel/AssureID/SDK/Text/TextParagraph",
					"CaldaVel/AssureID/SDK/TransactionDocument/AuthenticationResult",
					"CaldaVel/AssureID/SDK/TransactionDocument/Bitmap",
					"CaldaVel/AssureID/SDK/TransactionDocument/Document",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentAlert",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentClass",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentCompletionStatus",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentDataSource",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentElement",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentField",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentImage",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentInfo",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentObject",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentProperty",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentRegion",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentSide",
					"CaldaVel/AssureID/SDK/TransactionDocument/DocumentType",
					"CaldaVel/AssureID/SDK/TransactionDocument/Transaction",
					"CaldaVel/AssureID/SDK/TransactionDocument/TransactionInfo",
					"CaldaVel/AssureID/SDK/TransactionDocument/ClassificationDetails",
					"CaldaVel/AssureID/SDK/TransactionModeType"
				};
				// The dictionary is assigned before the loop, so from this point the null check
				// above treats the cache as built.
				typeCache = new Dictionary<string, IntPtr>();
				foreach (string typeName in typeNames)
				{
					// FindClass takes a C string. These names are plain ASCII, which has the same
					// bytes in ANSI as in JNI's modified UTF-8.
					IntPtr ansiName = Marshal.StringToHGlobalAnsi(typeName);
					try
					{
						_jclass* type = global::Module1.FindClass(env, (sbyte*)ansiName.ToPointer());
						// A class that cannot be found is skipped, which leaves its name absent so
						// FindNativeType returns null for it.
						if (type != null)
						{
							// FindClass yields a local reference that is valid only during this
							// native call. The global reference keeps the class usable in later
							// calls until ReleaseTypeCache deletes it.
							IntPtr reference = (IntPtr)(void*)global::Module1.NewGlobalRef(env, (_jobject*)type);
							typeCache.Add(typeName, reference);
						}
					}
					finally
					{
						// The ANSI copy of the name is freed whether or not the lookup succeeded.
						Marshal.FreeHGlobal(ansiName);
					}
				}
			}
		}
	}
}
namespace CaldaVel.AssureID.SDK
{
	/// <summary>
	/// This class has only a private constructor and no other members, so nothing outside it can
	/// create one and it holds no state. The other classes here that have nothing but a private
	/// constructor are the same.
	/// </summary>
	internal sealed class ClassificationModeCodes
	{
		private ClassificationModeCodes()
		{
		}
	}

	internal sealed class DuplexModeCodes
	{
		private DuplexModeCodes()
		{
		}
	}

	internal sealed class PlatformStateCodes
	{
		private PlatformStateCodes()
		{
		}
	}

	internal sealed class ReaderStatusCodes
	{
		private ReaderStatusCodes()
		{
		}
	}

	internal sealed class ReaderInfoCodes
	{
		private ReaderInfoCodes()
		{
		}
	}

	internal sealed class DocumentTriggerCodes
	{
		private DocumentTriggerCodes()
		{
		}
	}

	internal sealed partial class ReaderInfoCollectionSerializer
	{
		/// <summary>
		/// The private constructor blocks instances; conversion runs through the static ToJobject
		/// methods.
		/// </summary>
		private ReaderInfoCollectionSerializer()
		{
		}

		/// <summary>
		/// Builds a Java ReaderInfo[] sized to Count, using the cached class, with every slot
		/// starting as null. Each slot is then filled with the element converted by the single-item
		/// ToJobject overload. Two readers give a length-2 array filled at slots 0 and 1, and an
		/// empty collection gives a zero-length array.
		/// </summary>
		internal static unsafe _jobjectArray* ToJobject(JNIEnv_* pjniEnv, ReaderInfoCollection readerInfoCollection)
		{
			int i = 0;
			_jclass* classDefinition = NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/ReaderInfo");
			_jobjectArray* jObject = global::Module1.NewObjectArray(pjniEnv, readerInfoCollection.Count, classDefinition, null);
			for (; i < readerInfoCollection.Count; i++)
			{
				_jobject* pNative = ToJobject(pjniEnv, readerInfoCollection[i]);
				global::Module1.SetObjectArrayElement(pjniEnv, jObject, i, pNative);
				// Once stored, the element is referenced by the array, so the local reference is
				// deleted right away. This keeps the number of live local references constant
				// rather than growing with the collection, which matters because JNI provides only
				// a limited number of them per call.
				global::Module1.DeleteLocalRef(pjniEnv, pNative);
			}
			return jObject;
		}
	}

	internal sealed class AuthenticationCodes
	{
		private AuthenticationCodes()
		{
		}
	}

	internal sealed class LicenseCodes
	{
		private LicenseCodes()
		{
		}
	}
}
namespace CaldaVel.AssureID.SDK.Events
{
	/// <summary>
	/// Like the code-holder classes above, this and the holder classes below it have nothing but a
	/// private constructor.
	/// </summary>
	internal sealed class SessionEventsHolder
	{
		private SessionEventsHolder()
		{
		}
	}

	internal sealed class ReaderEventsHolder
	{
		private ReaderEventsHolder()
		{
		}
	}

	internal sealed class DocumentEventsHolder
	{
		private DocumentEventsHolder()
		{
		}
	}

	internal sealed class FieldEventsHolder
	{
		private FieldEventsHolder()
		{
		}
	}

	internal sealed class ImageEventsHolder
	{
		private ImageEventsHolder()
		{
		}
	}

	internal sealed class RegionEventsHolder
	{
		private RegionEventsHolder()
		{
		}
	}

	internal sealed class StatusEventsHolder
	{
		private StatusEventsHolder()
		{
		}
	}

	internal sealed class TransactionEventsHolder
	{
		private TransactionEventsHolder()
		{
		}
	}

	internal sealed class KeyEventsHolder
	{
		private KeyEventsHolder()
		{
		}
	}

	internal sealed class ErrorEventsHolder
	{
		private ErrorEventsHolder()
		{
		}
	}

	internal sealed class AlertEventsHolder
	{
		private AlertEventsHolder()
		{
		}
	}
}
namespace CaldaVel.AssureID.SDK.TransactionDocument
{
	internal sealed partial class DocumentCollectionSerializer
	{
		private DocumentCollectionSerializer()
		{
		}

		/// <summary>
		/// Fills a Java Document[] in the same way, converting each document with the single-item
		/// overload before its slot is set.
		/// </summary>
		internal static unsafe _jobjectArray* ToJobject(JNIEnv_* pjniEnv, DocumentCollection documentCollection)
		{
			int i = 0;
			_jclass* classDefinition = NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/Document");
			_jobjectArray* jObject = global::Module1.NewObjectArray(pjniEnv, documentCollection.Count, classDefinition, null);
			for (; i < documentCollection.Count; i++)
			{
				_jobject* pNative = ToJobject(pjniEnv, documentCollection[i]);
				global::Module1.SetObjectArrayElement(pjniEnv, jObject, i, pNative);
				global::Module1.DeleteLocalRef(pjniEnv, pNative);
			}
			return jObject;
		}
	}

	internal sealed partial class DocumentTypeCollectionSerializer
	{
		private DocumentTypeCollectionSerializer()
		{
		}

		/// <summary>
		/// Uses the same fill pattern for document types, with DocumentType as the array's element
		/// class.
		/// </summary>
		internal static unsafe _jobjectArray* ToJobject(JNIEnv_* pjniEnv, DocumentTypeCollection documentTypeCollection)
		{
			int i = 0;
			_jclass* classDefinition = NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentType");
			_jobjectArray* jObject = global::Module1.NewObjectArray(pjniEnv, documentTypeCollection.Count, classDefinition, null);
			for (; i < documentTypeCollection.Count; i++)
			{
				_jobject* pNative = ToJobject(pjniEnv, documentTypeCollection[i]);
				global::Module1.SetObjectArrayElement(pjniEnv, jObject, i, pNative);
				global::Module1.DeleteLocalRef(pjniEnv, pNative);
			}
			return jObject;
		}
	}

	internal sealed class DocumentClassHolder
	{
		private DocumentClassHolder()
		{
		}
	}

	internal sealed partial class DocumentAlertCollectionSerializer
	{
		private DocumentAlertCollectionSerializer()
		{
		}

		/// <summary>
		/// Uses the same fill pattern for alerts, and DocumentObjectCollectionSerializer below
		/// calls its single-item overload.
		/// </summary>
		internal static unsafe _jobjectArray* ToJobject(JNIEnv_* pjniEnv, DocumentAlertCollection documentAlertCollection)
		{
			int i = 0;
			_jclass* classDefinition = NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentAlert");
			_jobjectArray* jObject = global::Module1.NewObjectArray(pjniEnv, documentAlertCollection.Count, classDefinition, null);
			for (; i < documentAlertCollection.Count; i++)
			{
				_jobject* pNative = ToJobject(pjniEnv, documentAlertCollection[i]);
				global::Module1.SetObjectArrayElement(pjniEnv, jObject, i, pNative);
				global::Module1.DeleteLocalRef(pjniEnv, pNative);
			}
			return jObject;
		}
	}

	internal sealed class DocumentCompletionHolder
	{
		private DocumentCompletionHolder()
		{
		}
	}

	internal sealed class DocumentDataSourceHolder
	{
		private DocumentDataSourceHolder()
		{
		}
	}

	internal sealed partial class DocumentFieldCollectionSerializer
	{
		private DocumentFieldCollectionSerializer()
		{
		}

		/// <summary>
		/// Uses the same fill pattern with DocumentField as the element class; its single-item
		/// overload is also reached from the DocumentObject dispatch.
		/// </summary>
		internal static unsafe _jobjectArray* ToJobject(JNIEnv_* pjniEnv, DocumentFieldCollection documentFieldCollection)
		{
			int i = 0;
			_jclass* classDefinition = NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentField");
			_jobjectArray* jObject = global::Module1.NewObjectArray(pjniEnv, documentFieldCollection.Count, classDefinition, null);
			for (; i < documentFieldCollection.Count; i++)
			{
				_jobject* pNative = ToJobject(pjniEnv, documentFieldCollection[i]);
				global::Module1.SetObjectArrayElement(pjniEnv, jObject, i, pNative);
				global::Module1.DeleteLocalRef(pjniEnv, pNative);
			}
			return jObject;
		}
	}

	internal sealed partial class DocumentImageCollectionSerializer
	{
		private DocumentImageCollectionSerializer()
		{
		}

		/// <summary>
		/// Uses the same fill pattern for images, whose single-item overload the DocumentObject
		/// dispatch also uses.
		/// </summary>
		internal static unsafe _jobjectArray* ToJobject(JNIEnv_* pjniEnv, DocumentImageCollection documentImageCollection)
		{
			int i = 0;
			_jclass* classDefinition = NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentImage");
			_jobjectArray* jObject = global::Module1.NewObjectArray(pjniEnv, documentImageCollection.Count, classDefinition, null);
			for (; i < documentImageCollection.Count; i++)
			{
				_jobject* pNative = ToJobject(pjniEnv, documentImageCollection[i]);
				global::Module1.SetObjectArrayElement(pjniEnv, jObject, i, pNative);
				global::Module1.DeleteLocalRef(pjniEnv, pNative);
			}
			return jObject;
		}
	}

	internal sealed partial class DocumentRegionCollectionSerializer
	{
		private DocumentRegionCollectionSerializer()
		{
		}

		/// <summary>
		/// Uses the same fill pattern for regions, whose single-item overload the DocumentObject
		/// dispatch also uses.
		/// </summary>
		internal static unsafe _jobjectArray* ToJobject(JNIEnv_* pjniEnv, DocumentRegionCollection documentRegionCollection)
		{
			int i = 0;
			_jclass* classDefinition = NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentRegion");
			_jobjectArray* jObject = global::Module1.NewObjectArray(pjniEnv, documentRegionCollection.Count, classDefinition, null);
			for (; i < documentRegionCollection.Count; i++)
			{
				_jobject* pNative = ToJobject(pjniEnv, documentRegionCollection[i]);
				global::Module1.SetObjectArrayElement(pjniEnv, jObject, i, pNative);
				global::Module1.DeleteLocalRef(pjniEnv, pNative);
			}
			return jObject;
		}
	}
}
namespace CaldaVel.AssureID.SDK.Text
{
	internal sealed class DocumentRegionTextHolder
	{
		private DocumentRegionTextHolder()
		{
		}
	}

	internal sealed partial class TextParagraphCollectionSerializer
	{
		private TextParagraphCollectionSerializer()
		{
		}

		/// <summary>
		/// Uses the same fill pattern for text paragraphs, with the element class taken from the
		/// Text package name.
		/// </summary>
		internal static unsafe _jobjectArray* ToJobject(JNIEnv_* pjniEnv, TextParagraphCollection textParagraphCollection)
		{
			int i = 0;
			_jclass* classDefinition = NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/Text/TextParagraph");
			_jobjectArray* jObject = global::Module1.NewObjectArray(pjniEnv, textParagraphCollection.Count, classDefinition, null);
			for (; i < textParagraphCollection.Count; i++)
			{
				_jobject* pNative = ToJobject(pjniEnv, textParagraphCollection[i]);
				global::Module1.SetObjectArrayElement(pjniEnv, jObject, i, pNative);
				global::Module1.DeleteLocalRef(pjniEnv, pNative);
			}
			return jObject;
		}
	}

	internal sealed partial class TextCharacterCollectionSerializer
	{
		private TextCharacterCollectionSerializer()
		{
		}

		/// <summary>
		/// Uses the same fill pattern for single text characters.
		/// </summary>
		internal static unsafe _jobjectArray* ToJobject(JNIEnv_* pjniEnv, TextCharacterCollection textCharacterCollection)
		{
			int i = 0;
			_jclass* classDefinition = NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/Text/TextCharacter");
			_jobjectArray* jObject = global::Module1.NewObjectArray(pjniEnv, textCharacterCollection.Count, classDefinition, null);
			for (; i < textCharacterCollection.Count; i++)
			{
				_jobject* pNative = ToJobject(pjniEnv, textCharacterCollection[i]);
				global::Module1.SetObjectArrayElement(pjniEnv, jObject, i, pNative);
				global::Module1.DeleteLocalRef(pjniEnv, pNative);
			}
			return jObject;
		}
	}

	internal sealed partial class TextLineCollectionSerializer
	{
		private TextLineCollectionSerializer()
		{
		}

		/// <summary>
		/// Uses the same fill pattern for text lines.
		/// </summary>
		internal static unsafe _jobjectArray* ToJobject(JNIEnv_* pjniEnv, TextLineCollection textLineCollection)
		{
			int i = 0;
			_jclass* classDefinition = NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/Text/TextLine");
			_jobjectArray* jObject = global::Module1.NewObjectArray(pjniEnv, textLineCollection.Count, classDefinition, null);
			for (; i < textLineCollection.Count; i++)
			{
				_jobject* pNative = ToJobject(pjniEnv, textLineCollection[i]);
				global::Module1.SetObjectArrayElement(pjniEnv, jObject, i, pNative);
				global::Module1.DeleteLocalRef(pjniEnv, pNative);
			}
			return jObject;
		}
	}
}
namespace CaldaVel.AssureID.SDK.TransactionDocument
{
	internal sealed class TransactionInfoHolder
	{
		private TransactionInfoHolder()
		{
		}
	}

	internal sealed class DocumentInfoHolder
	{
		private DocumentInfoHolder()
		{
		}
	}

	internal sealed class DocumentSideHolder
	{
		private DocumentSideHolder()
		{
		}
	}

	internal sealed class BitmapHolder
	{
		private BitmapHolder()
		{
		}
	}

	internal sealed class DocumentElementHolder
	{
		private DocumentElementHolder()
		{
		}
	}

	internal sealed class DocumentTypeHolder
	{
		private DocumentTypeHolder()
		{
		}
	}

	internal sealed class TransactionHolder
	{
		private TransactionHolder()
		{
		}
	}

	internal sealed class AuthenticationResultHolder
	{
		private AuthenticationResultHolder()
		{
		}
	}

	internal sealed class DocumentObjectCollectionSerializer
	{
		private DocumentObjectCollectionSerializer()
		{
		}

		/// <summary>
		/// Each element goes through the type-dispatching overload below, so the array can hold
		/// mixed element kinds. An element that overload does not recognize leaves its slot null.
		/// </summary>
		internal static unsafe _jobjectArray* ToJobject(JNIEnv_* pjniEnv, DocumentObjectCollection documentObjectCollection)
		{
			int i = 0;
			_jclass* classDefinition = NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentObject");
			_jobjectArray* jObject = global::Module1.NewObjectArray(pjniEnv, documentObjectCollection.Count, classDefinition, null);
			for (; i < documentObjectCollection.Count; i++)
			{
				_jobject* pNative = ToJobject(pjniEnv, documentObjectCollection[i]);
				global::Module1.SetObjectArrayElement(pjniEnv, jObject, i, pNative);
				global::Module1.DeleteLocalRef(pjniEnv, pNative);
			}
			return jObject;
		}

		/// <summary>
		/// Dispatches on the exact runtime type, so an instance of a subclass of DocumentAlert, for
		/// example, matches no branch and yields null, as does any type not listed. A null
		/// documentObject throws at GetType.
		/// </summary>
		internal static unsafe _jobject* ToJobject(JNIEnv_* pjniEnv, DocumentObject documentObject)
		{
			_jobject* pNative = null;
			Type type = documentObject.GetType();
			if (type == typeof(DocumentAlert))
			{
				// The cast makes overload resolution pick the single-item method that takes a
				// DocumentAlert, not the collection method.
				pNative = DocumentAlertCollectionSerializer.ToJobject(pjniEnv, (DocumentAlert)documentObject);
			}
			else if (type == typeof(DocumentImage))
			{
				pNative = DocumentImageCollectionSerializer.ToJobject(pjniEnv, (DocumentImage)documentObject);
			}
			else if (type == typeof(DocumentField))
			{
				pNative = DocumentFieldCollectionSerializer.ToJobject(pjniEnv, (DocumentField)documentObject);
			}
			else if (type == typeof(DocumentRegion))
			{
				pNative = DocumentRegionCollectionSerializer.ToJobject(pjniEnv, (DocumentRegion)documentObject);
			}
			return pNative;
		}
	}

	internal sealed class ClassificationDetailsHolder
	{
		private ClassificationDetailsHolder()
		{
		}
	}

	internal sealed partial class DocumentPropertyCollectionSerializer
	{
		private DocumentPropertyCollectionSerializer()
		{
		}

		/// <summary>
		/// Uses the same fill pattern for document properties.
		/// </summary>
		internal static unsafe _jobjectArray* ToJobject(JNIEnv_* pjniEnv, DocumentPropertyCollection documentProperyCollection)
		{
			int i = 0;
			_jclass* classDefinition = NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentProperty");
			_jobjectArray* jObject = global::Module1.NewObjectArray(pjniEnv, documentProperyCollection.Count, classDefinition, null);
			for (; i < documentProperyCollection.Count; i++)
			{
				_jobject* pNative = ToJobject(pjniEnv, documentProperyCollection[i]);
				global::Module1.SetObjectArrayElement(pjniEnv, jObject, i, pNative);
				global::Module1.DeleteLocalRef(pjniEnv, pNative);
			}
			return jObject;
		}
	}
}
namespace ModuleLoading
{
	/// <summary>
	/// Inside this namespace a plain Exception resolves to this class, so base types and parameters
	/// spell out System.Exception.
	/// </summary>
	[Serializable]
	internal class Exception : System.Exception
	{
		/// <summary>
		/// Protected serialization constructor used when an instance is deserialized.
		/// </summary>
		protected Exception(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public Exception(string message, System.Exception inner)
			: base(message, inner)
		{
		}

		public Exception(string message)
			: base(message)
		{
		}
	}
}
namespace ModuleLoading
{
	/// <summary>
	/// Derives directly from System.Exception. The handler exception below extends it with a
	/// second, nested exception.
	/// </summary>
	[Serializable]
	internal class ModuleLoadException : System.Exception
	{
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		protected ModuleLoadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public ModuleLoadException(string message, System.Exception inner)
			: base(message, inner)
		{
		}

		public ModuleLoadException(string message)
			: base(message)
		{
		}
	}
}
namespace ModuleLoading
{
	/// <summary>
	/// Carries the primary failure in InnerException and a second exception, raised while handling
	/// the first, in NestedException. Serialization round-trips both.
	/// </summary>
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		private System.Exception nestedException;

		public System.Exception NestedException
		{
			get
			{
				return nestedException;
			}
			set
			{
				nestedException = value;
			}
		}

		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The "NestedException" key must match the one written in GetObjectData, or
			// deserialization fails to find the value.
			NestedException = (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
		}

		public ModuleLoadExceptionHandlerException(string message, System.Exception inner, System.Exception nestedException)
			: base(message, inner)
		{
			NestedException = nestedException;
		}

		/// <summary>
		/// Lays out the type name, message, primary exception and nested exception between fixed
		/// marker lines.
		/// </summary>
		public override string ToString()
		{
			// A missing inner or nested exception renders as an empty section between its markers
			// rather than being left out.
			string text = (InnerException != null) ? InnerException.ToString() : string.Empty;
			string text2 = (NestedException != null) ? NestedException.ToString() : string.Empty;
			// Slot 0 takes the runtime type, so a subclass prints its own name.
			object[] obj = new object[4]
			{
				GetType(),
				null,
				null,
				null
			};
			string text3;
			string text4;
			string text5;
			if (Message != null)
			{
				text3 = Message;
			}
			else
			{
				text3 = string.Empty;
			}
			obj[1] = text3;
			if (text != null)
			{
				text4 = text;
			}
			else
			{
				text4 = string.Empty;
			}
			obj[2] = text4;
			if (text2 != null)
			{
				text5 = text2;
			}
			else
			{
				text5 = string.Empty;
			}
			obj[3] = text5;
			// For example, with message "load failed", no inner exception and nested exception X,
			// the text is the type name and "load failed", then an empty primary block, then
			// X.ToString() inside the nested block.
			return string.Format("\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n", obj);
		}

		/// <summary>
		/// Writes the base data first and then the nested exception, typed as System.Exception to
		/// match the GetValue call in the serialization constructor.
		/// </summary>
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("NestedException", NestedException, typeof(System.Exception));
		}
	}
}
namespace ModuleLoading
{
	/// <summary>
	/// A stack of EventHandler delegates run at AppDomain shutdown, and all access to it is guarded
	/// by lockObject.
	/// </summary>
	internal class ShutdownHandlerStack : Stack
	{
		private static object lockObject;
		/// <summary>
		/// The single instance created by the static constructor; its constructor is what
		/// subscribes to the shutdown events.
		/// </summary>
		internal static ShutdownHandlerStack instance;

		/// <summary>
		/// Adds a handler under the lock so that registration cannot interleave with OnShutdown
		/// walking the stack.
		/// </summary>
		[SecuritySafeCritical]
		internal void Register(EventHandler handler)
		{
			bool lockTaken = false;
			// Calling PrepareConstrainedRegions before the try marks the block as a constrained
			// execution region, so the finally that exits the lock is prepared ahead of time.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// lockTaken becomes true only when the lock is actually acquired, and the finally
				// block releases it only in that case.
				Monitor.Enter(lockObject, ref lockTaken);
				// Prepares the handler's code ahead of time so it can run inside the constrained
				// region at shutdown without needing JIT compilation then.
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		[SecurityCritical]
		static ShutdownHandlerStack()
		{
			lockObject = new object();
			instance = new ShutdownHandlerStack();
		}

		[SecuritySafeCritical]
		private ShutdownHandlerStack()
		{
			// One delegate is subscribed to both DomainUnload and ProcessExit.
			EventHandler handler = new EventHandler(OnShutdown);
			AppDomain.CurrentDomain.DomainUnload += handler;
			AppDomain.CurrentDomain.ProcessExit += handler;
		}

		[PrePrepareMethod]
		[SecurityCritical]
		private void OnShutdown(object sender, System.EventArgs e)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(lockObject, ref lockTaken);
				System.Collections.IEnumerator enumerator = GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						((EventHandler)enumerator.Current)(sender, e);
					}
				}
				finally
				{
					// The Stack enumerator may not implement IDisposable, in which case the
					// as-cast gives null; a using block on null does nothing.
					using (enumerator as System.IDisposable)
					{
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}
	}
}
namespace ModuleLoading
{
	/// <summary>
	/// Serializable exception with no message of its own; the parameterless constructor falls back
	/// to the base class's default message.
	/// </summary>
	[Serializable]
	internal class OpenMPWithMultipleAppdomainsException : System.Exception
	{
		protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public OpenMPWithMultipleAppdomainsException()
		{
		}
	}
}
