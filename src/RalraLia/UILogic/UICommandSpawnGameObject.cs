/*
 * Instantiates Prefab under the target, shifts it by PosOffset and scales it per axis, spawning at
 * most once per TimeLimit seconds of real time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalraLia.UILogic
{
	public class UICommandSpawnGameObject : UICommand
	{
		public float TimeLimit = 0;

		public bool worldPositionStays = true;
		
		public GameObject Prefab;

		public Vector3 PosOffset = Vector3.zero;

		public Vector3 ScalePercent = Vector3.one;

		private float mLastSpawnTime = -1;

		public override void Execute(UINode target, List<UICommand> debugStack = null)
		{

			// With TimeLimit 0.5, a spawn at 10.0 blocks a call at 10.3, and a call at 10.6 spawns
			// again.
			if (Time.realtimeSinceStartup - mLastSpawnTime < TimeLimit)
			{
				return;
			}
			mLastSpawnTime = Time.realtimeSinceStartup;

			var newObj = Object.Instantiate(Prefab);
			newObj.transform.SetParent(target.transform, worldPositionStays);
			newObj.transform.localPosition += PosOffset;

			var scale = newObj.transform.localScale;
			// ScalePercent multiplies the prefab's own scale, so (2,1,1) doubles only its x scale.
			scale.x *= ScalePercent.x;
			scale.y *= ScalePercent.y;
			scale.z *= ScalePercent.z;
			newObj.transform.localScale = scale;
		}
	}
}
