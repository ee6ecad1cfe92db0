namespace Calrefen.ePass
{
    /// <summary>
    /// Represents the interpretation of the passport specific authentication results.
    /// </summary>
    public enum AuthenticationResult
    {
        /// <summary>
        /// Can't check the authentications (internal error or the standard is not yet supported).
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// The authentication is valid (one or more results are valid).
        /// </summary>
        Valid = 1,
        /// <summary>
        /// The authentication result is consistent (no suspicious authentications).
        /// </summary>
        Consistent = 2,
        /// <summary>
        /// The authentication result is suspicious (contains one or more suspicious authentication indications).
        /// </summary>
        Suspicious = 3
    }
}
