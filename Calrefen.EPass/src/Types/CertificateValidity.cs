namespace Calrefen.EPass.Types
{
    public enum CertificateValidity
    {
        Valid = 0, //<The CardVerifiable occurrence is valid.</summary>

        Invalid = 1, //<The CardVerifiable occurrence is invalid.</summary>

        NotYetValid = 2, //<The CardVerifiable occurrence is not yes valid.</summary>

        Unknown = 3, //<The CardVerifiable occurrence is unknown.</summary>
    }
}
