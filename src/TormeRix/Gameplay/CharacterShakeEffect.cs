/*
 * Jitters the object's local position every frame while any shake requests are active, then resets
 * the position and removes the component. AddShakeEffect stamps each request with the level time,
 * and Update drops expired requests and picks the offset. The coroutine started in Start ends the
 * effect as soon as it finds the list empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TormeRix.Gameplay
{
    public class CharacterShakeEffect : MonoBehaviour
    {
        private class ShakeData
        {
            public bool IsCrit;
            public float StartTime;

            public ShakeData(bool _isCrit , float _time)
            {
                IsCrit = _isCrit;
                StartTime = _time;
            }
        }

        List<ShakeData> mShakeList = new List<ShakeData>();

        public void AddShakeEffect(bool isCrit)
        {
            mShakeList.Add(new ShakeData(isCrit , Time.timeSinceLevelLoad));
        }

        const float mShakeDuration = 0.5f;
        
        Vector3 mBackupLocalPostion;
        // Use this for initialization

        void Start()
        {
            // The position restored at the end is the origin, not the position the object had
            // before shaking.
            mBackupLocalPostion = Vector3.zero;
            StartCoroutine(WaitForEffectDone());
        }

        // Update is called once per frame
        void Update()
        {
            // Each shake lasts mShakeDuration (0.5s) from when it was added; expired entries drop
            // here before the offset is picked.
            mShakeList.RemoveAll(x => Time.timeSinceLevelLoad - x.StartTime >= mShakeDuration);

            // Any critical shake still running triples the range: x goes from 0.1–0.5 to 0.3–1.5
            // and y from ±0.1 to ±0.3, while z is set to 0.
            float random_times = 1;
            if (mShakeList.Find(x => x.IsCrit) != null)
                random_times = 3;

            transform.localPosition = new Vector3(
                    Random.Range(  0.1f * random_times, 0.5f * random_times),
                    Random.Range(- 0.1f * random_times, 0.1f * random_times),
                    0);

        }

        IEnumerator WaitForEffectDone()
        {
            yield return new WaitUntil(() => mShakeList.Count == 0);

            gameObject.transform.localPosition = mBackupLocalPostion;
            Destroy(this);
        }
    }
}
