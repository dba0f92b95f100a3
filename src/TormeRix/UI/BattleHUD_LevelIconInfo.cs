/*
 * Holds one map progress slot's normal, complete and reward visuals.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
	public class BattleHUD_LevelIconInfo : MonoBehaviour
	{
		public GameObject Normal;
		public GameObject Complete;
		public Image Reward;
	}
}
