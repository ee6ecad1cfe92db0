using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// <para>
    /// The <c>LoggingInfo</c> extends <c>MapObject</c> with some convenience properties.
    /// </para>
    /// </summary>
    public class LoggingInfo : MapObject
    {
        /// <summary>
        /// <para><strong>Copy constructor</strong></para>
        /// <para>
        /// Constructs a new <c>LoggingInfo</c> from another <c>MapObject</c>.
        /// </para>
        /// <para>
        /// The copy constructor allows automatic up-cast from <c>MapObject</c>, since
        /// <c>PropertyObject</c> objects have to be constructed with a handle of an existing object.
        /// The new object does not implement a copy or deep copy mechanism.
        /// </para>
        /// </summary>
        /// <param name="otherobj">A <c>MapObject</c> or parent type instance.</param>
        public LoggingInfo(MapObject otherobj) : base(otherobj.Handle, true) { }

        internal LoggingInfo(IntPtr handle) : base(handle, true) { }

        /// <summary>
        /// <para>
        /// Gets or sets the LogLevel of this <c>LoggingInfo</c> object.
        /// </para>
        /// <para>
        /// Usage example:
        /// </para>
        /// <code>LogLevel lv = info.LogLevel;</code>
        /// </summary>
        public LogLevel LogLevel
        {
            get
            {
                return (LogLevel)GetInt("LogLevel");
            }

            set
            {
                Set("LogLevel", (int)value);
            }
        }

        /// <summary>
        /// <para>
        /// Gets or sets the string message of this <c>LoggingInfo</c> object.
        /// </para>
        /// <para>
        /// Usage example:
        /// </para>
        /// <code>string msg = info.Message;</code>
        /// </summary>
        public String Message
        {
            get
            {
                return GetString("Message");
            }

            set
            {
                Set("Message", value);
            }
        }
    }
}
