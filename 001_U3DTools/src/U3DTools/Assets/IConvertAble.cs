/*
 * Implementers fill their own state from the given list of bytes.
 */
using System.Collections.Generic;

namespace U3DTools.Assets
{
    public interface IConvertAble
	{
		void Init(List<byte> list);
	}
}
