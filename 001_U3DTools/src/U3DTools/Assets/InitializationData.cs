/*
 * Holds the game version as a uint and converts it to and from bytes through CustomConvert; the
 * list constructor reads it with GetUInt32.
 */
using System.Collections.Generic;

namespace U3DTools.Assets
{
    public class InitializationData : IByteAble, IConvertAble
    {
        public uint m_dwGameVer = 0;
        public InitializationData()
        {
            m_dwGameVer = 0;
        }
        public InitializationData(List<byte> list)
        {
            Init(list);
        }
        public byte[] GetBytes()
        {
            List<byte> lstBytes = new List<byte>();
            lstBytes.AddRange(CustomConvert.GetBytes(m_dwGameVer));
            return lstBytes.ToArray();
        }
        public void Init(List<byte> list)
        {
            m_dwGameVer = CustomConvert.GetUInt32(list);
        }
    }
}
