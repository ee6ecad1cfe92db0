namespace Calrefen.EPass.Types
{
    public enum EacVersion
    {
        NotSupported = 0, //<Not Supported.</summary>

        Version1 = 1, //<Version 1.</summary>

        Version2 = 2, //<Version 2.</summary>
    }
}
