/*
 * Static table of character definitions, plus a copy of all character IDs as an array.
 */
using System.Linq;
using U3DTools.StaticData;

namespace ARunGame
{
    public class CharactersData : StaticDataBase<uint, SingleCharacterData>
    {
        public CharactersData(string fileData) : base(fileData) { }

        public uint[] GetIDs()
        {
            return m_dicData.Keys.ToArray();
        }
    }
}
