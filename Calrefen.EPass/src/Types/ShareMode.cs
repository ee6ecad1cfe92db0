namespace Calrefen.EPass.Types
{
    public enum ShareMode
    {
        Exclusive = 0, //<Exclusive access to the smart card.</summary>

        Shared = 1, //<Other applications can access the smart card too.</summary>

        Direct = 2, //<Direct access to the card reader.</summary>
    }
}
