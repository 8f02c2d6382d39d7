/*
 * Equipment attribute row that adds nothing to SingleAttributeAbleBase's ID and eight attribute
 * values.
 */
using U3DTools.StaticData;

namespace ARunGame
{
	public class SingleEquipAttribute : SingleAttributeAbleBase
    {
    }
}
