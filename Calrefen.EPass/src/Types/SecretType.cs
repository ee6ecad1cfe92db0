namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Defines the secret type for mutual authentication of a terminal with an ICC.
    /// </summary>
    public enum SecretType
    {
        MRZ = 0, //<Machine Readable Zone (MRZ) data is used as the passphrase in the key derivation that is used for PACE.</summary>

        CAN = 1, //<Cardaccess Number (CAN) data is used as the passphrase in the key derivation that is used for PACE.</summary>
    }
}
