/*
 * Calls Init on each DiamondSkillObject in the array, only when RegisterDiamondSkillHUDEvent is
 * called.
 */
using TormeRix.GameState;
using TormeRix.Manager;
using RalraLia;
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
    public class BattleHUD_BottomLeft : MonoBehaviour
    {
        // References
        public DiamondSkillObject[] DiamondSkillObject;

        public void RegisterDiamondSkillHUDEvent()
        {
            for (int i = 0; i < DiamondSkillObject.Length; i++)
            {
                DiamondSkillObject[i].Init();
            }
        }

    }
}
