// Stand-in for the ID-document SDK's recognised-text types (namespace CaldaVel.AssureID.SDK.Text)
// that CaldaVel.AssureID.JavaPlatformSDK serializes. A collection keeps the items it is given.
using System.Collections.ObjectModel;

namespace CaldaVel.AssureID.SDK.Text
{
    public class TextParagraph { }
    public class TextParagraphCollection : Collection<TextParagraph> { }
    public class TextLine { }
    public class TextLineCollection : Collection<TextLine> { }
    public class TextCharacter { }
    public class TextCharacterCollection : Collection<TextCharacter> { }
}
