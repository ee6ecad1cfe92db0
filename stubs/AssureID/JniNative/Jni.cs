// Stand-in for the Java VM side of CaldaVel.AssureID.JavaPlatformSDK's bridge: the native JNI
// calls it makes on global::Module1 under their JNI names, and the opaque native types it points
// at (JNIEnv_, _jobject, _jobjectArray, _jstring, pl, _jbyteArray, _jclass) as plain placeholders.
// One VM: it keeps every object it is given or makes (class, text, bytes, array elements), the
// references to them and a pending exception per environment, and reports them back to the host
// through Get, LiveReferences and ExceptionOccurred.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct JNIEnv_ { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct _jobject { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct _jobjectArray { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct _jstring { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct pl { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct _jbyteArray { private long reserved; }
[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
public struct _jclass { private long reserved; }

/// <summary>An object of the stand-in VM.</summary>
public sealed class JavaObject
{
    /// <summary>The class name (of a class object: its own name).</summary>
    public string ClassName;
    /// <summary>A string's text, or the message a throwable was made with.</summary>
    public string Text;
    public byte[] Bytes;
    public JavaObject[] Elements;
}

public static unsafe class Module1
{
    private static readonly object sync = new object();
    private static readonly Dictionary<long, JavaObject> references = new Dictionary<long, JavaObject>();
    private static readonly HashSet<long> globals = new HashSet<long>();
    private static readonly Dictionary<long, JavaObject> pending = new Dictionary<long, JavaObject>();
    private static long next;

    private static void* NewReference(JavaObject value)
    {
        lock (sync)
        {
            long reference = ++next * 16;
            references.Add(reference, value);
            return (void*)reference;
        }
    }

    private static JavaObject Deref(void* reference)
    {
        lock (sync)
        {
            if (reference == null)
                return null;
            if (!references.TryGetValue((long)reference, out JavaObject value))
                throw new InvalidOperationException("stale or unknown JNI reference " + (long)reference);
            return value;
        }
    }

    private static JavaObject ClassObject(void* reference)
    {
        JavaObject type = Deref(reference);
        if (type == null)
            throw new ArgumentNullException("class", "object made with a null class");
        return type;
    }

    // ---- calls made by the bridge ----

    /// <summary>Class lookup by its narrow name; gives a local reference.</summary>
    public static _jclass* FindClass(JNIEnv_* env, sbyte* name) => (_jclass*)NewReference(new JavaObject { ClassName = new string(name) });

    /// <summary>New global reference to the object.</summary>
    public static _jobject* NewGlobalRef(JNIEnv_* env, _jobject* value)
    {
        void* reference = NewReference(Deref(value));
        lock (sync) globals.Add((long)reference);
        return (_jobject*)reference;
    }

    /// <summary>Deletes a global reference.</summary>
    public static void DeleteGlobalRef(JNIEnv_* env, _jobject* value)
    {
        lock (sync)
        {
            if (!globals.Remove((long)value))
                throw new InvalidOperationException("not a global reference");
            references.Remove((long)value);
        }
    }

    /// <summary>Deletes a local reference; a null reference is let be.</summary>
    public static void DeleteLocalRef(JNIEnv_* env, _jobject* value)
    {
        lock (sync)
        {
            if (value != null && (globals.Contains((long)value) || !references.Remove((long)value)))
                throw new InvalidOperationException("not a local reference");
        }
    }

    /// <summary>New byte array of the length.</summary>
    public static _jbyteArray* NewByteArray(JNIEnv_* env, int length) => (_jbyteArray*)NewReference(new JavaObject { ClassName = "[B", Bytes = new byte[length] });

    /// <summary>Copies the bytes into the byte array from the start index on.</summary>
    public static void SetByteArrayRegion(JNIEnv_* env, _jbyteArray* array, int start, int length, sbyte* bytes) => Marshal.Copy((IntPtr)bytes, Deref(array).Bytes, start, length);

    /// <summary>New string of the UTF-16 units.</summary>
    public static _jstring* NewString(JNIEnv_* env, ushort* chars, int length) => (_jstring*)NewReference(new JavaObject { ClassName = "java/lang/String", Text = new string((char*)chars, 0, length) });

    /// <summary>Lends the string's characters, zero-terminated, until they are given back.</summary>
    public static ushort* GetStringChars(JNIEnv_* env, _jstring* value, byte* isCopy) => (ushort*)Marshal.StringToHGlobalUni(Deref(value).Text);

    /// <summary>Takes back the characters lent for the string.</summary>
    public static void ReleaseStringChars(JNIEnv_* env, _jstring* value, void* chars) => Marshal.FreeHGlobal((IntPtr)chars);

    /// <summary>New object array of the element class, each slot set to the initial element.</summary>
    public static _jobjectArray* NewObjectArray(JNIEnv_* env, int length, _jclass* elementClass, _jobject* initial)
    {
        JavaObject[] elements = new JavaObject[length];
        for (int i = 0; i < length; i++)
            elements[i] = Deref(initial);
        return (_jobjectArray*)NewReference(new JavaObject { ClassName = "[L" + Deref(elementClass)?.ClassName + ";", Elements = elements });
    }

    /// <summary>Stores the object in the array slot.</summary>
    public static void SetObjectArrayElement(JNIEnv_* env, _jobjectArray* array, int index, _jobject* value) => Deref(array).Elements[index] = Deref(value);

    /// <summary>New object of the class, not constructed.</summary>
    public static _jobject* AllocObject(JNIEnv_* env, _jclass* type) => (_jobject*)NewReference(new JavaObject { ClassName = ClassObject(type).ClassName });

    /// <summary>New throwable of the class, constructed with the message.</summary>
    public static _jobject* NewThrowable(JNIEnv_* env, _jclass* type, _jstring* message) => (_jobject*)NewReference(new JavaObject { ClassName = ClassObject(type).ClassName, Text = Deref(message)?.Text });

    /// <summary>Raises the throwable in the environment; it stays pending until cleared.</summary>
    public static int Throw(JNIEnv_* env, _jobject* throwable)
    {
        JavaObject value = Deref(throwable);
        lock (sync) pending[(long)env] = value;
        return 0;
    }

    // ---- the host's view of the VM ----

    /// <summary>The object a reference stands for (null for a null reference).</summary>
    public static JavaObject Get(void* reference) => Deref(reference);

    /// <summary>Count of the references not yet deleted, local and global.</summary>
    public static int LiveReferences
    {
        get { lock (sync) return references.Count; }
    }

    /// <summary>The exception pending in the environment, or null.</summary>
    public static JavaObject ExceptionOccurred(JNIEnv_* env)
    {
        lock (sync) return pending.TryGetValue((long)env, out JavaObject value) ? value : null;
    }

    public static void ExceptionClear(JNIEnv_* env)
    {
        lock (sync) pending.Remove((long)env);
    }
}
