using System;

namespace Calrefen.EPass.Types
{
    public enum TerminalType
    {
        InspectionSystem = 0, //<Inspection System.</summary>

        AuthenticationTerminal = 1, //<AT</summary>

        SignatureTerminal = 2, //<ST</summary>

        Unknown = 3, //<Unknown Type</summary>
    }
}
