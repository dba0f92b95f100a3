using System.Collections.Generic;

namespace TormeRix.Gameplay
{
	/// <summary>
	/// An effect prefab to spawn. PrefabPath not starting with "Assets" is relative to the hero
	/// asset root; Position and Scale hold x, y, z when set.
	/// </summary>
	[System.Serializable]
	public class EffectInfo
	{
		public string PrefabPath;
		public bool AddToObject;
		public List<float> Position;
		public List<float> Scale;
	}
}
