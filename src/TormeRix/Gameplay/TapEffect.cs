/*
 * Shows a pooled particle hit effect where the screen was tapped. CreateTapEffect takes an
 * instance from the pool, places it and calls OnStart. OnStart polls every 0.5 s and returns the
 * instance to the pool once its particle system is no longer alive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TormeRix.Gameplay
{
    public class TapEffect : RalraLia.PooledObject
    {
        private ParticleSystem mParticle;
        private void Awake()
        {
            mParticle = GetComponent<ParticleSystem>();
        }

        IEnumerator CheckIfAlive()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);

                if (!mParticle.IsAlive())
                {
                    ReturnToPool();
                }
            }
        }

        private void OnStart()
        {
            StartCoroutine(CheckIfAlive());
        }

        public static void CreateTapEffect(Vector3 touchPos)
        {
            // The z of -30 is the depth passed to ScreenToWorldPoint. The resulting world point
            // then gets up to 0.1 of random jitter on x and y.
            touchPos.z = -30;
            touchPos = Camera.main.ScreenToWorldPoint(touchPos) + new Vector3(Random.Range(-0.1f, 0.1f) , Random.Range(-0.1f, 0.1f), 0);
            TapEffect effect = RalraLia.ObjectPool.GetPool(ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/Effects/Tap/CFXM3_Hit_Light_A_Air.prefab").GetComponent<RalraLia.PooledObject>())
                                                            .GetObject() as TapEffect;

            effect.transform.position = touchPos;
            effect.OnStart();
        }
    }
}
