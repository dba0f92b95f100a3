/*
 * Returns a pooled effect to the pool LiveTime seconds after OnStart. SpawnLighting places one
 * from the instant-kill prefab with z 0.05 below the given point.
 */
using UnityEngine;

namespace TormeRix.Gameplay
{
    public class TimeEffect : RalraLia.PooledObject
    {
        public float LiveTime = 1.5f;
        float mRemainTime;

        void OnStart()
        {
            mRemainTime = LiveTime;
        }

        void Update()
        {
            // After the return, the countdown stays at or below zero, so ReturnToPool runs once
            // per OnStart.
            if (mRemainTime <= 0f)
                return;

            mRemainTime -= Time.deltaTime;

            if (mRemainTime <= 0f)
                ReturnToPool();
        }

        public static void SpawnLighting(Vector3 pos)
        {
            pos.z -= 0.05f;
            var effect = RalraLia.ObjectPool.GetPool(ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/Effects/Eff_InstantKill.prefab").GetComponent<RalraLia.PooledObject>())
                                                           .GetObject() as TimeEffect;

            effect.transform.position = pos;
            effect.OnStart();
        }
    }
}
