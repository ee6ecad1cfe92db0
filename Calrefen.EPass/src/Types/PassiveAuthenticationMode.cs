namespace Calrefen.EPass.Types
{
    public enum PassiveAuthenticationMode
    {
        Disabled = 0, //<Disables the passive authentication.</summary>

        LocalStorage = 1, //<Enables the passive authentication. The trustet cardholder certificate will be used for  authentication.</summary>
    }
}
