/*
 * Plays the map-name and boss-arrival animations when StagesManager raises its map-change and boss
 * events, which are subscribed in Awake. The map name text is set before the trigger fires, so the
 * animation shows the new name.
 */
using RalraLia;
using TormeRix.GameState;
using TormeRix.Gameplay;
using TormeRix.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
    public class BattleHUD_Center : MonoBehaviour
    {
        public Animator MapNameAnim;
        public Text MapName;

        public Animator BossNameAnim;

        private void Awake()
        {
            Singleton<StagesManager>.instance.OnMapNameChanged += OnChangeMapName;
            Singleton<StagesManager>.instance.OnBossAppeared += OnMeetBoss;
        }

        void OnChangeMapName()
        {
            MapName.text = Singleton<StagesManager>.instance.GetMapName();
            MapNameAnim.SetTrigger("StartMapName");
        }

        void OnMeetBoss()
        {
            BossNameAnim.SetTrigger("StartBossAppear");
        }
    }
}
