namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Defines the result of an authentication.
    /// </summary>
    public enum AuthenticationResult
    {
        Valid = 0, //<The element could be authenticated.</summary>

        Invalid = 1, //<The element could not be authenticated.</summary>

        NotChecked = 2, //<The element was not checked.</summary>
    }
}
