/*
 * Tracks a stack of one item type, with a count capped at a per-item maximum. Only ID and count
 * are serialized, so Init() must follow Init(list) to reload MaxCount from the static item data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using U3DTools.Assets;

namespace ARunGame
{
    public class PlayerItem : IByteAble, IConvertAble
    {
        public PlayerItem() { }
        public PlayerItem(uint id, ushort count) 
        {
            this.ItemID = id;
            this.ItemCount = count;
        }

        public uint ItemID { get; private set; }
        public ushort ItemCount { get; private set; }
        public ushort MaxCount { get; private set; }

        /// <summary>
        /// Adding clamps at MaxCount: count 8, max 10, add 5 gives 10. Subtracting to zero or below
        /// sets the count to 0 and returns false, which tells the caller to drop the stack; every
        /// other case returns true.
        /// </summary>
        public bool ItemChange(ushort cValue, bool plus)
        {
            if (plus)
            {
                if ((this.MaxCount - this.ItemCount) >= cValue)
                    this.ItemCount += cValue;
                else
                    this.ItemCount = this.MaxCount;
            }
            else
            {
                if (cValue < this.ItemCount)
                    this.ItemCount -= cValue;
                else
                {
                    this.ItemCount = 0;
                    return false;
                }
            }
            return true;
        }

        #region IConvertAble
        public byte[] GetBytes()
        {
            List<byte> byteData = new List<byte>();
            byteData.AddRange(CustomConvert.GetBytes(this.ItemID));
            byteData.AddRange(CustomConvert.GetBytes(this.ItemCount));
            return byteData.ToArray();
        }

        public void Init(List<byte> list)
        {
            // Reads the fields in the same order GetBytes writes them.
            this.ItemID = CustomConvert.GetUInt32(list);
            this.ItemCount = CustomConvert.GetUInt16(list);
        }

        #endregion

        public void Init()
        {
            SingleItemData data = StaticDataManager.instance.itemsData.GetValue(this.ItemID);
            this.MaxCount = data.MaxCount;
        }
    }
}
