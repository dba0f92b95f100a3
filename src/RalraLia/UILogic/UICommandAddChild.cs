/*
 * Loads a prefab from Resources by path, instantiates it, and parents it under the target with the
 * configured local position and scale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalraLia.UILogic
{
    public class UICommandAddChild : UICommand
    {
		public string GameObjectPrefabPath = string.Empty;
		public Vector3 LocalPosition = Vector3.zero;
		public Vector3 LocalScale = Vector3.one;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{
			var prefab = Resources.Load<GameObject>(GameObjectPrefabPath);
			var newObj = GameObject.Instantiate(prefab);
			if (newObj != null)
			{
				// Passing false keeps the clone's local values, so LocalPosition and LocalScale
				// below are relative to the target.
				newObj.transform.SetParent(target.transform, false);
				newObj.transform.localPosition = LocalPosition;
				newObj.transform.localScale = LocalScale;
			}
		}
	}
}
