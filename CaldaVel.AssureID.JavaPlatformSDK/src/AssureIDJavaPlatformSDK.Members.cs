using System;
namespace CaldaVel.AssureID.SDK
{
	internal sealed partial class SessionHandle
	{
		/// <summary>
		/// Raised with the arguments of each session, document, reader and transaction event.
		/// </summary>
		internal event EventHandler SessionEvent;

		private void RaiseSessionEvent(EventArgs args)
		{
			SessionEvent?.Invoke(this, args);
		}

		private unsafe void ReleaseResources()
		{
			session = null;
			nativePointer = null;
			nativeObject = null;
		}
	}

	internal sealed partial class NativeInterop
	{
		/// <summary>
		/// A native AssureIDException carrying the message of the managed one, to be raised on the
		/// native side.
		/// </summary>
		public static unsafe _jobject* ToNativeException(JNIEnv_* env, System.Exception ex)
		{
			_jclass* type = FindNativeType(env, "CaldaVel/AssureID/SDK/AssureIDException");
			return global::Module1.NewThrowable(env, type, ToNativeString(env, ex.Message));
		}
	}

	internal sealed partial class ReaderInfoCollectionSerializer
	{
		/// <summary>
		/// A new native object of the cached ReaderInfo class.
		/// </summary>
		internal static unsafe _jobject* ToJobject(JNIEnv_* pjniEnv, ReaderInfo readerInfo)
		{
			return global::Module1.AllocObject(pjniEnv, NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/ReaderInfo"));
		}
	}
}
namespace CaldaVel.AssureID.SDK.TransactionDocument
{
	internal sealed partial class DocumentCollectionSerializer
	{
		/// <summary>
		/// A new native object of the cached Document class.
		/// </summary>
		internal static unsafe _jobject* ToJobject(JNIEnv_* pjniEnv, Document document)
		{
			return global::Module1.AllocObject(pjniEnv, NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/Document"));
		}
	}

	internal sealed partial class DocumentTypeCollectionSerializer
	{
		/// <summary>
		/// A new native object of the cached DocumentType class.
		/// </summary>
		internal static unsafe _jobject* ToJobject(JNIEnv_* pjniEnv, DocumentType documentType)
		{
			return global::Module1.AllocObject(pjniEnv, NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentType"));
		}
	}

	internal sealed partial class DocumentAlertCollectionSerializer
	{
		/// <summary>
		/// A new native object of the cached DocumentAlert class.
		/// </summary>
		internal static unsafe _jobject* ToJobject(JNIEnv_* pjniEnv, DocumentAlert documentAlert)
		{
			return global::Module1.AllocObject(pjniEnv, NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentAlert"));
		}
	}

	internal sealed partial class DocumentFieldCollectionSerializer
	{
		/// <summary>
		/// A new native object of the cached DocumentField class.
		/// </summary>
		internal static unsafe _jobject* ToJobject(JNIEnv_* pjniEnv, DocumentField documentField)
		{
			return global::Module1.AllocObject(pjniEnv, NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentField"));
		}
	}

	internal sealed partial class DocumentImageCollectionSerializer
	{
		/// <summary>
		/// A new native object of the cached DocumentImage class.
		/// </summary>
		internal static unsafe _jobject* ToJobject(JNIEnv_* pjniEnv, DocumentImage documentImage)
		{
			return global::Module1.AllocObject(pjniEnv, NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentImage"));
		}
	}

	internal sealed partial class DocumentRegionCollectionSerializer
	{
		/// <summary>
		/// A new native object of the cached DocumentRegion class.
		/// </summary>
		internal static unsafe _jobject* ToJobject(JNIEnv_* pjniEnv, DocumentRegion documentRegion)
		{
			return global::Module1.AllocObject(pjniEnv, NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentRegion"));
		}
	}

	internal sealed partial class DocumentPropertyCollectionSerializer
	{
		/// <summary>
		/// A new native object of the cached DocumentProperty class.
		/// </summary>
		internal static unsafe _jobject* ToJobject(JNIEnv_* pjniEnv, DocumentProperty documentProperty)
		{
			return global::Module1.AllocObject(pjniEnv, NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/TransactionDocument/DocumentProperty"));
		}
	}
}
namespace CaldaVel.AssureID.SDK.Text
{
	internal sealed partial class TextParagraphCollectionSerializer
	{
		/// <summary>
		/// A new native object of the cached TextParagraph class.
		/// </summary>
		internal static unsafe _jobject* ToJobject(JNIEnv_* pjniEnv, TextParagraph textParagraph)
		{
			return global::Module1.AllocObject(pjniEnv, NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/Text/TextParagraph"));
		}
	}

	internal sealed partial class TextCharacterCollectionSerializer
	{
		/// <summary>
		/// A new native object of the cached TextCharacter class.
		/// </summary>
		internal static unsafe _jobject* ToJobject(JNIEnv_* pjniEnv, TextCharacter textCharacter)
		{
			return global::Module1.AllocObject(pjniEnv, NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/Text/TextCharacter"));
		}
	}

	internal sealed partial class TextLineCollectionSerializer
	{
		/// <summary>
		/// A new native object of the cached TextLine class.
		/// </summary>
		internal static unsafe _jobject* ToJobject(JNIEnv_* pjniEnv, TextLine textLine)
		{
			return global::Module1.AllocObject(pjniEnv, NativeInterop.FindNativeType(pjniEnv, "CaldaVel/AssureID/SDK/Text/TextLine"));
		}
	}
}
