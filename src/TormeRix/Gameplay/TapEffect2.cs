/*
 * Sends a pooled light-ball effect from a tap toward the leader hero, where it settles.
 * CreateTapEffect places an instance and calls OnStart. OnStart runs the same 0.5 s liveness poll
 * as TapEffect and a 0.8 s curved path, and MoveToLeader then parents the ball to the leader and
 * eases it to a spot near it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalraLia;
using TormeRix.Manager;
using DG.Tweening;

namespace TormeRix.Gameplay
{
    public class TapEffect2 : RalraLia.PooledObject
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

            Vector3 begin = this.transform.position;
            Vector3 end = Singleton<HeroesManager>.instance.GetLeaderHero().transform.position;
            // The path stops 80% of the way from the tap to the leader: a tap at (0,0) with the
            // leader at (10,0) ends at (8,0).
            end = begin * 0.2f + end * 0.8f;

            Vector3 centerpoint = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
            centerpoint.Normalize();
            // The bend point lies 2 units from the end in a random x-y direction and takes its z
            // from the end point, so each ball curves differently.
            centerpoint = end + 2f * centerpoint;

            Vector3[] path = new Vector3[] { begin, centerpoint, end };

            transform.DOPath(path, 0.8f, PathType.CatmullRom).OnComplete(MoveToLeader);
        }

        public static void CreateTapEffect(Vector3 touchPos)
        {
            touchPos.z = -30;
            touchPos = Camera.main.ScreenToWorldPoint(touchPos) + new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), 0);
            TapEffect2 effect = RalraLia.ObjectPool.GetPool(ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/Effects/Tap2/CFXM3_LightBall_A.prefab").GetComponent<RalraLia.PooledObject>())
                                                            .GetObject() as TapEffect2;

            effect.transform.position = touchPos;
            effect.OnStart();
        }

        void MoveToLeader()
        {
            Transform leader = Singleton<HeroesManager>.instance.GetLeaderHero().transform;
            // Reparenting keeps the world position, so the local move starts where the path ended.
            // The target is about 5 units above the leader, with ±2 jitter and z of -1.
            this.transform.SetParent(leader, true);

            transform.DOLocalMove(new Vector3(UnityEngine.Random.Range(-2f, 2f), 5 + UnityEngine.Random.Range(-2f, 2f), -1), 0.2f);
        }
    }
}
