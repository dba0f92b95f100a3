/*
 * Moves the bullet to its target position, offset by -0.1 on z, and deals damage as soon as it
 * starts.
 */
using RalraLia;
using TormeRix.Config;
using TormeRix.UI;
using UnityEngine;

namespace TormeRix.Gameplay
{
	public class KrakenBullet : Bullet
	{
		void Start()
		{
			transform.position = mTargetPos + new Vector3(0, 0, -0.1f);
			DealDamage();
		}
	}
}
