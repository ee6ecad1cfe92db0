namespace DeviceUpdater.Properties
{
  /// <summary>
  ///   Strongly typed access to the images and texts of Resources.resx.
  /// </summary>
  internal class Resources
  {
    private static System.Resources.ResourceManager resourceMan;

    internal static System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if (object.ReferenceEquals(resourceMan, null))
        {
          resourceMan = new System.Resources.ResourceManager("DeviceUpdater.Properties.Resources", typeof(Resources).Assembly);
        }
        return resourceMan;
      }
    }

    internal static System.Drawing.Bitmap DeviceUpdater { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("DeviceUpdater"); } }

    internal static System.Drawing.Bitmap calrefen { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("calrefen"); } }

    internal static System.Drawing.Bitmap execute_dup { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("execute_dup"); } }

    internal static System.Drawing.Bitmap Farbverlauf_Blau { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Farbverlauf_Blau"); } }

    internal static System.Drawing.Bitmap connect { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("connect"); } }

    internal static System.Drawing.Bitmap disconnect { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("disconnect"); } }

    /// <summary>"ProdId;Suffix" lines: the device's production id chooses RfidConfig_Suffix.xml.</summary>
    internal static string RfidConfig { get { return ResourceManager.GetString("RfidConfig"); } }
  }
}
