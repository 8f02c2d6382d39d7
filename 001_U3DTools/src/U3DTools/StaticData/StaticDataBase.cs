/*
 * Builds a keyed store of static records from table text. Each DataRow is loaded into a new TValue
 * through Init, filed under its GetKey value, and later fetched with GetValue. Subclasses pick the
 * key and record types.
 */
namespace U3DTools.StaticData
{
    /// <summary>
    /// 静态资源单例
    /// </summary>
    public abstract class StaticDataBase<TKey, TValue> where TValue : ISingleStaticData<TKey>, new()
    {
        /// <summary>
        /// 容器.
        /// </summary>
        protected StaticDataDictionary<TKey, TValue> m_dicData = null;

        public StaticDataBase(string fileData)
        {
            m_dicData = new StaticDataDictionary<TKey, TValue>();
            DataTable table = new DataTable(fileData);
            for (int i = 0; i < table.Count; i++)
            {
                TValue data = new TValue();
                data.Init(table[i]);
                bool added = m_dicData.AddKeyValuePair(data.GetKey(), data);
                // A duplicate key makes AddKeyValuePair report false. The assert does not stop
                // execution, so loading goes on with the next row.
                UnityEngine.Debug.AssertFormat(added, "Key : {0} already defined in class : {1}", data.GetKey(), typeof(TValue).Name);
            }
        }

        /// <summary>
        /// 获取指定标记的数据实体.
        /// </summary>
        /// <param name="id">标记ID.</param>
        public TValue GetValue(TKey id)
        {
            TValue value;
            if (!m_dicData.TryGetValue(id, out value))
                UnityEngine.Debug.AssertFormat(false, "Cant find any data with id : {0}", id);

            // A missing id only triggers the assert; the out value from TryGetValue is still
            // returned.
            return value;
        }
    }
}
