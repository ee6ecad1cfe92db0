using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections;

namespace Calrefen.Scan
{
  /// <summary>
  /// Type for configuration dictionaries
  /// </summary>
  public class Dictionary : IEnumerable
  {
    /// <summary>
    /// Native handle
    /// </summary>
    internal IntPtr handle = IntPtr.Zero;
    
    /// <summary>
    /// Sets handle internally
    /// </summary>
    /// <param name="handle">native handle</param>
    internal Dictionary(System.IntPtr handle)
    {
      this.handle = handle;
    }
    
    /// <summary>
    /// Query dictionary for value given a key
    /// </summary>
    /// <param name="key">query string (key)</param>
    /// <return>string with value</return>
    public string GetValue(string key)
    {
      string result = null;
      System.IntPtr pKey = IntPtr.Zero;
      System.IntPtr pValue = IntPtr.Zero;

      try
      {
        pKey = Marshal.StringToHGlobalAnsi(key);
        int size = ScanApiNative.DictionaryGetSize(handle, pKey);

        if (size == 0)
        {
          result = "";
        }
        else
        {
          pValue = Marshal.AllocHGlobal(size);
          uint r = ScanApiNative.DictionaryGet(handle, pKey, pValue, size);

          if (r == 0)
          {
            result = null;
          }
          else
          {
            result = Marshal.PtrToStringAnsi(pValue);
          }
        }
      }
      catch (Exception e)
      {
        throw new InvalidOperationException("Iterator access failed.", e);
      }
      finally
      {
        if (pValue != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(pValue);
          pValue = IntPtr.Zero;
        }

        if (pKey != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(pKey);
          pKey = IntPtr.Zero;
        }
      }

      return result;
    }

    /// <summary>
    /// Sets a value within a dictionary for a given key
    /// </summary>
    /// <param name="key">the identifying key</param>
    /// <param name="value">the new value</param>
    public void SetValue(string key, string value)
    {
      System.IntPtr pKey = IntPtr.Zero;
      System.IntPtr pValue = IntPtr.Zero;

      try
      {
        pKey = Marshal.StringToHGlobalAnsi(key);
        pValue = Marshal.StringToHGlobalAnsi(value);

        ScanApiNative.DictionarySet(handle, pKey, pValue);
      }
      catch (Exception e)
      {
        throw new InvalidOperationException("Iterator access failed.", e);
      }
      finally
      {
        if (pValue != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(pValue);
          pValue = IntPtr.Zero;
        }

        if (pKey != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(pKey);
          pKey = IntPtr.Zero;
        }
      }
    }

    /// <summary>
    /// Dictionary[] indexer, value get
    /// </summary>
    /// <param name="key">the identifying key</param>
    /// <value>the corresponding value</value>
    public string this[string key]
    {
      get
      {
        return GetValue(key);
      }
      set
      {
        SetValue(key, value);
      }
    }
    
    /// <summary>
    /// Generic GetEnumerator member for  IEnumerable implementation
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Specific GetEnumerator member
    /// </summary>
    public DictEnumerator GetEnumerator()
    {
      return new DictEnumerator(this);
    }
    
  } /* class Dictionary */

  /// <summary>
  /// Type for iterating dictionaries
  /// </summary>
  public class DictEnumerator : System.Collections.IEnumerator, IDisposable
  {
    /// <summary>
    /// dictionary instance as handle
    /// </summary>
    private Dictionary dict;

    /// <summary>
    /// enumerators have to check if the first access uses MoveNext()
    /// </summary>
    private bool used;

    /// <summary>
    /// additional check, because the Scan library doesn't provide an end check
    /// </summary>
    private bool final;
    
    /// <summary>
    /// iterator handle instance
    /// </summary>
    IntPtr it = IntPtr.Zero;
    
    /// <summary>
    /// Setup incrementer internals
    /// </summary>
    /// <param name="d">internal dictionary instance</param>
    public DictEnumerator(Dictionary d)
    {
      dict = d;
      it = ScanApiNative.DictionaryNewIterator(dict.handle);
    }
    
    /// <summary>
    /// Garbage collector destructor removes native part
    /// </summary>
    ~DictEnumerator()
    {
      ScanApiNative.ObjectFree(it);
    }

    /// <summary>
    /// Releases the native iterator deterministically
    /// </summary>
    public void Dispose()
    {
      if (it != IntPtr.Zero)
      {
        ScanApiNative.ObjectFree(it);
        it = IntPtr.Zero;
      }
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Progress enumerator position
    /// </summary>
    public bool MoveNext()
    {
      // as the Scan library doesn't provide an end flag on dictionaries, we
      // have to check this manually
      if (final)
      { 
        return false; // because the first GET to query the size would crash
      }

      if (!used)
      {
        used = true;
      }
      else
      {
        ScanApiNative.IteratorIncrement(ref it);
      }

      if (ScanApiNative.IteratorIsGood(it) == 0)
      {
        final = true;
        return false;
      }

      return true;
    }
    
    /// <summary>
    /// Reset iterator to start entry
    /// </summary>
    public void Reset()
    {
      used = false;
      final = false;
      ScanApiNative.ObjectFree(it);
      it = ScanApiNative.DictionaryNewIterator(dict.handle);
    }
    
    /// <summary>
    /// Get current generic object
    /// </summary>
    public object Current
    {
      get
      {
        string key;
        string value;
        IntPtr p = IntPtr.Zero;

        try
        {
          int keySize = 512;
          p = Marshal.AllocHGlobal(keySize);
          ScanApiNative.IteratorGetKey(it, p, keySize);
          key = Marshal.PtrToStringAnsi(p);
        }
        catch (Exception e)
        {
          throw new InvalidOperationException("Iterator access failed.", e);
        }
        finally
        {
          if (p != IntPtr.Zero)
          {
            Marshal.FreeHGlobal(p);
            p = IntPtr.Zero;
          }
        }

        try
        {
          int valueSize = ScanApiNative.IteratorGetValueSize(it);

          if (valueSize == 0)
          {
            value = "";
          }
          else
          {
            p = Marshal.AllocHGlobal(valueSize);
            ScanApiNative.IteratorGetValue(it, p, valueSize);
            value = Marshal.PtrToStringAnsi(p);
          }
        }
        catch (Exception e)
        {
          throw new InvalidOperationException("Iterator access failed.", e);
        }
        finally
        {
          if (p != IntPtr.Zero)
          {
            Marshal.FreeHGlobal(p);
            p = IntPtr.Zero;
          }
        }

        return new KeyValuePair<string, string>(key, value);
      }
    }
    
  } /* class DictEnumerator */
} /* namespace Calrefen.Scan */
