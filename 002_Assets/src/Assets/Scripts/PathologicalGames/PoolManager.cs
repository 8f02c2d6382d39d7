using UnityEngine;

// This static class just gives access to PoolManager's internals.
namespace PathologicalGames
{
	/// <summary>
	/// The main static class for the PoolManager
	/// </summary>
	public static class PoolManager
	{
		/// <summary>
		/// Readonly fixes only the dictionary reference. Pools can still be added or removed.
		/// </summary>
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}
	
	/// <summary>
	/// A static class of helper methods for activating GameObjects.
	/// </summary>
	public static class PoolManagerUtils
	{
		/// <summary>
		/// Internal keeps these activation wrappers visible only within this assembly.
		/// </summary>
		internal static void SetActive(GameObject obj, bool state) { obj.SetActive(state); }
		internal static bool activeInHierarchy(GameObject obj) { return obj.activeInHierarchy; }
	}
}
