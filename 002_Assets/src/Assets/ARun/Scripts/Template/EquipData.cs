/*
 * Static equipment table; GetDebrisEquip maps a debris item ID back to the equipment it builds,
 * returning 0 when none does.
 */
using U3DTools.StaticData;

namespace ARunGame
{
    public class EquipData : StaticDataBase<uint, SingleEquipData>
    {
        public EquipData(string fileData) : base(fileData) { }

        public uint GetDebrisEquip(uint dID)
        {
            foreach (var data in m_dicData)
            {
                if (data.Value.DebrisID == dID)
                    return data.Key;
            }
            return 0;
        }
    }
}
