namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// <c>ChipInfo</c> is used to specify data read from chip card security sub types EF.CardAccess.
    /// Usually EF.CardAccess or EF.CardSecurity should be present on documents that support EAC authentication. This data structure can be used to gain parameters for EAC protocols.
    /// The supported ChipInfo variables and their meaning are as follows.
    /// </para>
    /// </summary>
    public class ChipInfo : MapObject
    {
        internal ChipInfo(PropertyInfo info) : base(info) { }

        /// <summary>
        /// <para>
        /// Gets a flag indicating if Active Authentication is available.
        /// </para>
        /// <para>
        /// <list type="bullet">
        /// <item>
        /// <description><c>true</c>: Active authentication is available</description>
        /// </item>
        /// <item>
        /// <description><c>false</c>: Active authentication is not available</description>
        /// </item>
        /// </list>
        /// </para>
        /// </summary>
        public bool ActiveAuthenticationAvailable
        {
            get
            {
                return GetInt("AAAvailable", 0) != 0;
            }
        }

        /// <summary>
        /// <para>
        /// Gets the chip authentication protocol version.
        /// </para>
        /// <para>
        /// The return type is <c>EACVersion</c>.
        /// </para>
        /// </summary>
        public EACVersion ChipAuthenticationVersion
        {
            get
            {
                return (EACVersion)GetInt("CAVersion", 0);
            }
        }

        /// <summary>
        /// <para>
        /// Gets the terminal authentication protocol version.
        /// </para>
        /// <para>
        /// The return type is <c>EACVersion</c>.
        /// </para>
        /// </summary>
        public EACVersion TerminalAuthenticationVersion
        {
            get
            {
                return (EACVersion)GetInt("TAVersion", 0);
            }
        }


        /// <summary>
        /// <para>
        /// Gets the EAC protocol version that is supported by the chip in the document.
        /// This is generally the lowest command version supported between
        /// chip authentication and terminal authentication protocol.
        /// </para>
        /// <para>
        /// The return type is <c>EACVersion</c>.
        /// </para>
        /// </summary>
        public EACVersion EACVersion
        {
            get
            {
                return (EACVersion)GetInt("EACVersion", 0);
            }
        }
    }
}
