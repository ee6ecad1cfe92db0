namespace Calrefen.EPass.Types
{
    /// <summary>
    /// Defines the Gender of the card holder.
    /// </summary>
    public enum Gender
    {
        Unknown = 0, //<Unknown gender.</summary>

        Male = 1, //<male gender.</summary>

        Female = 2, //<Female gender.</summary>
    }
}
