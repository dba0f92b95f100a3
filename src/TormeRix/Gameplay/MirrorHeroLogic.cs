/*
 * On death it flags its stat dead, pauses its graphic, notifies the wave manager, tracks a
 * level-pass event for the current level and destroys its object at once.
 */
using UnityEngine;
using RalraLia;

namespace TormeRix.Gameplay
{
    public class MirrorHeroLogic : EnemyLogic 
    {
        public override void OnDead(bool onInitStep = false)
        {
            mCharacterStat.Died = true;
            mCharacterGraphic.Pause();
            TormeRix.Manager.WavesManager.instance.OnMirrorHeroDie();
            SingletonMono<TormeRix.Manager.TrackingManager>.instance.TrackEvent(TormeRix.Manager.TrackType.PASS_LEVEL.ToString(), "Level", Singleton<TormeRix.Manager.StagesManager>.instance.GetCurrentLevel().ToString());
            DestroyImmediate(this.gameObject);
        }
    }
}
