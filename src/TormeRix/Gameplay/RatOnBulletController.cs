/*
 * Starts the object at a random local offset, then moves it over 0.8 s to a random point just left
 * of its parent's origin.
 */
using UnityEngine;
using DG.Tweening;

namespace TormeRix.Gameplay
{
    public class RatOnBulletController : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            transform.localPosition = new Vector3(transform.localPosition.x - Random.Range(0f, 3f) , Random.Range(-1.5f , 1.5f), 0);
            transform.DOLocalMove(new Vector3(Random.Range(-0f,-1f), Random.Range(-0.8f, 0.8f), 0), 0.8f);
        }
    }
}
