/*
 * Static table of character attribute records keyed by uint, loaded from file text.
 */
using U3DTools.StaticData;

namespace ARunGame
{
    public class CharacterAttributesData : StaticDataBase<uint, SingleCharacterAttributeData>
    {
        public CharacterAttributesData(string fileData)
            : base(fileData) { }
    }
}
