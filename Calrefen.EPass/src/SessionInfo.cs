using System;

namespace Calrefen.ePass
{
    /// <summary>
    /// Represents the results of a session with a document.
    /// </summary>
    public class SessionInfo : MapObject
    {
        internal SessionInfo(PropertyInfo info) : base (info) {}

        /**
         * Gets a bitfield describing the applications in the document.
         */
        public ApplicationType AppSelected
        {
            get { return (ApplicationType)GetInt("AppSelected", 0); }
        }

        /**
         * Gets a bitfield describing the failed authentication types.
         */
        public AuthenticationType AuthFailed
        {
            get { return (AuthenticationType)GetInt("AuthFailed", 0); }
        }

        /**
         * Gets a bitfield describing the succeeded authentication types.
         */
        public AuthenticationType AuthSucceeded
        {
            get { return (AuthenticationType)GetInt("AuthSucceeded", 0); }
        }

        /**
         * Gets the name of the reader connected to the document.
         */
        public String ReaderConnected
        {
            get { return GetString("ReaderConnected"); }
        }

        /**
         * Gets the name of the key used to share the secret.
         */
        public String UsedKey
        {
            get { return GetString("UsedKey"); }
        }

        /// <summary>
        /// Coerces the result string to a enum value.
        /// </summary>
        /// <param name="result">The result string.</param>
        private PerformResult _to_PerformResult(string result)
        {
            if (String.IsNullOrEmpty(result)) return PerformResult.NotPerformed;
            else if (result == "Succeeded") return PerformResult.Succeeded;
            else if (result == "Failed") return PerformResult.Failed;
            else return PerformResult.Unknown;
        }

        /**
         * Whether CA was performed and the result.
         */
        public PerformResult ChipAuthentication
        {
            get { return _to_PerformResult(GetString("CA")); }
        }

        /**
         * Whether AA was performed and the result.
         */
        public PerformResult ActiveAuthentication
        {
            get { return _to_PerformResult(GetString("AA")); }
        }

        /**
         * Whether TA was performed and the result.
         */
        public PerformResult TerminalAuthentication
        {
            get { return _to_PerformResult(GetString("TA")); }
        }

        /**
         * Whether PA was performed and the result.
         */
        public PerformResult PassiveAuthentication
        {
            get { return _to_PerformResult(GetString("PA")); }
        }

        /**
         * Whether PACE was performed and the result.
         */
        public PerformResult PACE
        {
            get { return _to_PerformResult(GetString("PACE")); }
        }

        /**
         * Whether BAC was performed and the result.
         */
        public PerformResult BAC
        {
            get { return _to_PerformResult(GetString("BAC")); }
        }

        /**
         * Whether BAP was performed and the result.
         */
        public PerformResult BAP
        {
            get { return _to_PerformResult(GetString("BAP")); }
        }

        /**
         * Whether PACE CAM was performed and the result.
         */
        public PerformResult PACECAM
        {
            get { return _to_PerformResult(GetString("PACECAM")); }
        }
    }
};
