namespace U3DTools.Assets
{
    /// <summary>
    /// Implementers return their own state serialized as a byte array.
    /// </summary>
    public interface IByteAble
	{
		byte[] GetBytes();
	}
}
