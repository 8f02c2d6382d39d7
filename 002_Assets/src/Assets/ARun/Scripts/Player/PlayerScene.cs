/*
 * Records a player's progress in one scene: its ID, the best state reached, and how many times it
 * was passed. ChangeState can only raise the state, and the three fields are written and read back
 * in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using U3DTools.Assets;

namespace ARunGame
{
    public class PlayerScene: IByteAble, IConvertAble
    {
        /// <summary>
        /// 场景ID
        /// </summary>
        uint m_dwSceneID;
        /// <summary>
        /// 场景通关后星星状态
        /// </summary>
        eSceneType m_eSceneType;
        /// <summary>
        /// 场景通关次数
        /// </summary>
        uint m_dwPassCount;

        public PlayerScene()
        {

        }

        /// <summary>
        /// A scene created with an ID starts Unlocked with zero passes; the parameterless form is
        /// for Init(list).
        /// </summary>
        public PlayerScene(uint id)
        {
            this.m_dwSceneID = id;
            this.m_eSceneType = eSceneType.eSceneType_Unlocked;
        }

        public uint GetID()
        {
            return this.m_dwSceneID;
        }

        public eSceneType GetSceneType()
        {
            return this.m_eSceneType;
        }

        public uint GetPassCount()
        {
            return this.m_dwPassCount;
        }

        /// <summary>
        /// 增加通关次数
        /// </summary>
        public void Pass()
        {
            this.m_dwPassCount++;
        }

        /// <summary>
        /// 改变状态,若状态改变则返回true.状态等级主要判断m_eSceneType
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool ChangeState(eSceneType type)
        {
            // Compares enum order, so a worse result after a better one keeps the stored state and
            // returns false.
            if(m_eSceneType < type)
            {
                m_eSceneType = type;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Must mirror GetBytes: the ID, the state as an int, then the pass count.
        /// </summary>
        public void Init(List<byte> list)
        {
            this.m_dwSceneID = CustomConvert.GetUInt32(list);
            this.m_eSceneType = (eSceneType)CustomConvert.GetInt32(list);
            this.m_dwPassCount = CustomConvert.GetUInt32(list);
        }

        #region IByteAble
        public byte[] GetBytes()
        {
            List<byte> byteData = new List<byte>();
            byteData.AddRange(CustomConvert.GetBytes(this.m_dwSceneID));
            byteData.AddRange(CustomConvert.GetBytes((int)this.m_eSceneType));
            byteData.AddRange(CustomConvert.GetBytes(this.m_dwPassCount));
            return byteData.ToArray();
        }
        #endregion
    }
}
