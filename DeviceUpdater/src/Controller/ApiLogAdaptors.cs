/*
 * Forwards diagnostic messages from three vendor device APIs into log4net. Each adaptor class
 * keeps one instance in a static field and registers it with its API in Initialize. OnEvent then
 * maps the API's numeric level onto log4net Debug, Info or Error, and the finalizer registers null
 * to detach the handler. The two swipe reader adaptors register only when the MprApiLogging
 * setting is true, while the page scan adaptor registers unconditionally. Initialize must run
 * before the APIs emit any messages that should reach the log.
 */
namespace DeviceUpdater.Controller
{
  using log4net;

  internal class MPR8200DevApiLogAdaptor : Calrefen.SwipeReaderDevAPI.DebugHandler
  {

    #region Fields
    private static readonly ILog log = LogManager.GetLogger(typeof(MPR8200DevApiLogAdaptor));

    /// <summary>
    /// The static reference keeps the registered instance reachable, so its detaching finalizer
    /// cannot run while this field still holds it.
    /// </summary>
    protected static MPR8200DevApiLogAdaptor theAdaptor = null;
    #endregion

    #region constructors
    protected MPR8200DevApiLogAdaptor() : base() { }

    /// <summary>
    /// When MprApiLogging is off nothing is registered, so OnEvent is never called and nothing from
    /// this API is logged.
    /// </summary>
    public static void Initialize()
    {
      if (DeviceUpdater.Properties.Settings.Default.MprApiLogging)
      {
        MPR8200DevApiLogAdaptor.theAdaptor = new MPR8200DevApiLogAdaptor();
        Calrefen.SwipeReaderDevAPI.ApiIntf.SetupDebugHandler(theAdaptor, 3);
      }
    }
    #endregion

    #region implements Calrefen.SwipeReaderDevAPI.DebugHandler
    public override void OnEvent(int nTimestamp, string cDomain, int nLevel, string cFunction, string cTemp)
    {
      // The text is "Domain Function: message", for example "io Open: port ready"; nTimestamp is
      // not written into the log line.
      string s = cDomain + " " + cFunction + ": " + cTemp;
      // Levels 1, 2 and 3 map to Debug, Info and Error in turn; any other level is dropped without
      // logging.
      if (nLevel == 1)
      {
        log.Debug(s);
      }
      else if (nLevel == 2)
      {
        log.Info(s);
      }
      else if (nLevel == 3)
      {
        log.Error(s);
      }
    }
    #endregion

    #region deconstructor
    /// <summary>
    /// Registers null with level 0 so the API no longer holds a handler once this object is
    /// collected.
    /// </summary>
    ~MPR8200DevApiLogAdaptor()
    {
      Calrefen.SwipeReaderDevAPI.ApiIntf.SetupDebugHandler(null, 0);
    }
    #endregion
  }

  internal class MPR8200VComApiLogAdaptor : Calrefen.SwipeReaderVcomAPI.DebugHandler
  {
    #region constants
    private static readonly ILog log = LogManager.GetLogger(typeof(MPR8200VComApiLogAdaptor));

    protected static MPR8200VComApiLogAdaptor theAdaptor = null;
    #endregion constants 


    #region constructors
    protected MPR8200VComApiLogAdaptor() : base() { }

    /// <summary>
    /// Registers only when MprApiLogging is true, in the same way as the other swipe reader
    /// adaptor.
    /// </summary>
    public static void Initialize()
    {
      if (DeviceUpdater.Properties.Settings.Default.MprApiLogging)
      {
        MPR8200VComApiLogAdaptor.theAdaptor = new MPR8200VComApiLogAdaptor();
        Calrefen.SwipeReaderVcomAPI.MPR8200Vcom_ApiIntf.SetupDebugHandler(theAdaptor, 3);
      }
    }
    #endregion

    #region implements Calrefen.SwipeReaderVcomAPI.DebugHandler
    public override void OnEvent(int nTimestamp, string cDomain, int nLevel, string cFunction, string cTemp)
    {
      // Uses the same "Domain Function: message" format, and nTimestamp is again left out.
      string s = cDomain + " " + cFunction + ": " + cTemp;
      // Only levels 1 to 3 are logged; other values are silently ignored.
      if (nLevel == 1)
      {
        log.Debug(s);
      }
      else if (nLevel == 2)
      {
        log.Info(s);
      }
      else if (nLevel == 3)
      {
        log.Error(s);
      }
    }
    #endregion

    #region deconstructor
    ~MPR8200VComApiLogAdaptor()
    {
      Calrefen.SwipeReaderVcomAPI.MPR8200Vcom_ApiIntf.SetupDebugHandler(null, 0);
    }
    #endregion
  }

  public class PageScanApiLogAdaptor : Calrefen.FullPage.DebugHandler
  {
    #region constants
    private static readonly ILog log = LogManager.GetLogger(typeof(PageScanApiLogAdaptor));

    protected static PageScanApiLogAdaptor theAdaptor = null;
    #endregion constants 


    #region constructors
    protected PageScanApiLogAdaptor() : base() { }

    /// <summary>
    /// Registers whatever the MprApiLogging setting is, passing debugError as the level argument.
    /// </summary>
    public static void Initialize()
    {
      PageScanApiLogAdaptor.theAdaptor = new PageScanApiLogAdaptor();
      Calrefen.FullPage.PageScanApi.SetupDebugHandler(theAdaptor, Calrefen.FullPage.PageScanApi.debugError);
    }
    #endregion

    #region implements Calrefen.FullPage.DebugHandler

    public override void OnEvent(int Timestamp, string Thread, string Domain, int Level, string Function, string Message)
    {
      // The thread name in brackets comes first, for example "[T1] scan Open: ok".
      string s = "[" + Thread + "] " + Domain + " " + Function + ": " + Message;
      // Levels other than debugNotice, debugSystem and debugError produce no log entry.
      if (Level == Calrefen.FullPage.PageScanApi.debugNotice)
      {
        log.Debug(s);
      }
      else if (Level == Calrefen.FullPage.PageScanApi.debugSystem)
      {
        log.Info(s);
      }
      else if (Level == Calrefen.FullPage.PageScanApi.debugError)
      {
        log.Error(s);
      }
    }
    #endregion

    #region deconstructor
    /// <summary>
    /// Detaches by registering null with debugNone.
    /// </summary>
    ~PageScanApiLogAdaptor()
    {
      Calrefen.FullPage.PageScanApi.SetupDebugHandler(null, Calrefen.FullPage.PageScanApi.debugNone);
    }
    #endregion
  }
}
