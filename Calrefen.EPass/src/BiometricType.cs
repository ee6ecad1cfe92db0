namespace Calrefen.ePass
{
    /// <summary>
    /// The available biometric types
    /// Higher biometric types equals the Face, Finger, Eye or Other image type.
    /// </summary>
    public enum BiometricType
    {
        Face = 0, // DG02
        Finger = 1, // DG03
        Eye = 2, // DG04
        Other = 3, // DG07
    }
}
