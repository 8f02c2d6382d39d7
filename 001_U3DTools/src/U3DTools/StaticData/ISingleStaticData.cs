namespace U3DTools.StaticData
{
	/// <summary>
	/// A data entry that Init fills from a DataRow, and GetKey returns its lookup key.
	/// </summary>
	public interface ISingleStaticData<TKey>
	{
	    void Init(DataRow dr);
	    TKey GetKey();
	}
}
