using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Calrefen.Scan
{
  /// <summary>
  /// Inter-op runtime instance.
  /// </summary>
  public class Runtime
  {
    // NOTE: This is a bit polluted with compatibility code.
    
    /// <summary>
    /// Lookup table allows local event dispatchers based on native device objects.
    /// </summary>
    internal static Dictionary<IntPtr, Device> devices = new Dictionary<IntPtr, Device>();

    /// <summary>
    /// Global wrapper log proxy.
    /// </summary>
    private static LogProxy logProxy = new LogProxy();
    
    /// <summary>
    /// Last progress message received in event loop.
    /// </summary>
    private static string lastProgressMessage = null;
    
    /// <summary>
    /// Event proxy for LogEventHandler. Use values of LogLevel.Off to suppress log. Use LogLevel.Trace, to get all log messages.
    /// </summary>
    public static event Calrefen.Scan.LogEventHandler RaiseLogEvent
    {
      add
      {
        lock (logProxy)
        {
          logProxy.RaiseLogEvent += value;
          logProxy.UpdateRegistration();
        }
      }
      remove
      {
        lock (logProxy)
        {
          logProxy.RaiseLogEvent -= value;
          logProxy.UpdateRegistration();
        }
      }
    }

    /// <summary>
    /// Legacy wrapper event proxy for old style delegate LogHandler. This method can not be mixed with RaiseLogEvent usage in one application.
    /// Value of LogLevel.Off will suppress log and LogLevel.Trace will process all log messages.
    /// Please use the new <see cref="Calrefen.Scan.Runtime.RaiseLogEvent">RaiseLogEvent</see> .NET event wrapper instead.
    /// </summary>
    [Obsolete("Deprecated in favor of .NET event LogMessageReceived")]
    public static LogHandler OnLog
    {
      set
      {
        logProxy.SetLogHandler(value);
      }
    }
    
    /// <summary>
    /// Defines maximum log level the application is interested in.
    /// All log messages with a lower ordinal value (those are more severe)
    /// will be forwarded.
    /// </summary>
    public static LogLevel MaxLogLevel
    {
      set
      {
        ScanApiNative.SetLogMaxLevel((uint)value);
      }
    }
    
    /// <summary>
    /// Aquire last progress message received in event loop
    /// </summary>
    public static string ProgressMessage
    {
      get
      {
        return lastProgressMessage;
      }
    }
    
    /// <summary>
    /// Aquire access to global properties dictionary
    /// </summary>
    public static Dictionary Properties
    {
      get
      {
        IntPtr dictP = ScanApiNative.GetProperties();

        // Throw exception for null arguments
        ApiException.AssertNotZero(dictP);

        return new Dictionary(dictP);
      }
    }
    
    /// <summary>
    /// Run Scan Event loop
    /// </summary>
    /// <param name="timeoutMs">Time in milliseconds to wait for next event when no events are available. Zero (0) as argument will make the function nonblocking.</param>
    public static bool HandleNextEvent(int timeoutMs)
    {
      IntPtr dev = IntPtr.Zero;
      IntPtr args = IntPtr.Zero;
      uint type = ScanApiNative.WaitForEvent(timeoutMs, out dev, out args);

      if (type == (uint)EventType.None)
      {
        return false;
      }

      switch (type)
      {
        case (uint)EventType.DeviceState:
          uint state = ScanApiNative.EventArgsGetDeviceState(args);
          devices[dev].OnStateChangedEvent(new StateEventArgs((CommState)state));

          if (devices[dev].OnStateChanged != null)
          {
            devices[dev].OnStateChanged((CommState)state);
          }

          break;

        case (uint)EventType.DocumentState:
          uint present = ScanApiNative.EventArgsGetDocumentPresent(args);
          devices[dev].OnDocumentChanged(new DocumentEventArgs(present != 0));

          if (devices[dev].OnDocument != null)
          {
            devices[dev].OnDocument(present != 0);
          }

          break;

        case (uint)EventType.Mrz:
          IntPtr mrzP = IntPtr.Zero;

          try
          {
            int mrzSize = 512;
            mrzP = Marshal.AllocHGlobal(mrzSize);
            ScanApiNative.EventArgsGetMrz(args, mrzP, mrzSize);

            if (mrzP != IntPtr.Zero)
            {
              string mrz = Marshal.PtrToStringAnsi(mrzP);
              devices[dev].OnMrzReceived(new MrzEventArgs(mrz));

              if (devices[dev].OnMrz != null)
              {
                devices[dev].OnMrz(mrz);
              }
            }
            else
            {
              devices[dev].OnMrzReceived(new MrzEventArgs(""));

              if (devices[dev].OnMrz != null)
              {
                devices[dev].OnMrz("");
              }
            }
          }
          finally
          {
            if (mrzP != IntPtr.Zero)
            {
              Marshal.FreeHGlobal(mrzP);
              mrzP = IntPtr.Zero;
            }
          }

          break;
          
        case (uint)EventType.SnapshotCompleted:
          devices[dev].OnSnapshotCompletedReceived((new SnapshotCompletedEventArgs()));
          break;

        case (uint)EventType.SnapshotData:
          uint format = ScanApiNative.EventArgsGetScanFormat(args);

          if (format == (uint)ScanFormat.Visible || format == (uint)ScanFormat.Infrared || format == (uint)ScanFormat.Ultraviolet)
          {
            var s = new SnapshotEventArgs(args);
            devices[dev].OnSnapshotReceived(s);

            if (devices[dev].OnSnapshot != null)
            {
              devices[dev].OnSnapshot(s.Light, s.Bitmap);
            }
          }

          break;

        case (uint)EventType.Progress:
          int step;
          int steps;
          uint result;
          ScanApiNative.EventArgsGetProgress(args, out step, out steps, out result);
          IntPtr messageP = IntPtr.Zero;

          try
          {
            int messageSize = 512;
            messageP = Marshal.AllocHGlobal(messageSize);
            ScanApiNative.EventArgsGetProgressMessage(args, messageP, messageSize);

            if (messageP != IntPtr.Zero)
            {
              lastProgressMessage = Marshal.PtrToStringAnsi(messageP);
            }
            else
            {
              lastProgressMessage = null;
            }
          }
          finally
          {
            if (messageP != IntPtr.Zero)
            {
              Marshal.FreeHGlobal(messageP);
              messageP = IntPtr.Zero;
            }
          }

          devices[dev].OnProgressUpdated(new ProgressEventArgs(step, steps, (Result)result));

          if (devices[dev].OnProgress != null)
          {
            devices[dev].OnProgress(step, steps, (Result)result);
          }

          break;
      }

      return type != (uint)EventType.None;
    } //handle_next_event
  } //class runtime
} //namespace Calrefen.Scan
