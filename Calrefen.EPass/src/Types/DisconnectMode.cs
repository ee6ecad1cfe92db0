namespace Calrefen.EPass.Types
{
    public enum DisconnectMode
    {
        LeaveCard = 0, //<Don't do anything with the card.</summary>

        ResetCard = 1, //<Reset the card, so it can be used by others.</summary>

        UnpowerCard = 2, //<Power down the card and leave it inserted.</summary>

        EjectCard = 3, //<Eject the card.</summary>
    }
}
