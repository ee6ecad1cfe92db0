namespace Calrefen.EPass.Types
{
    public enum TerminalAuthenticationMode
    {
        Disabled = 0, //<Disables the terminal authentication.</summary>

        LocalStorage = 1, //<Enables the terminal authentication.</summary>
    }
}
