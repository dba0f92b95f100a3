using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
    /// <summary>
    /// A short text notice that removes itself after its time.
    /// </summary>
    public class UIUserNotify : MonoBehaviour
    {
        public Text ContentText;

        public void Init(string content, float time)
        {
            ContentText.text = content;
            StartCoroutine(Disappear(time));
        }

        /// <summary>
        /// Removes the notice at once, for a newer one to take its place.
        /// </summary>
        public void ForceDisappear()
        {
            Destroy(gameObject);
        }

        IEnumerator Disappear(float time)
        {
            yield return new WaitForSeconds(time);
            Destroy(gameObject);
        }
    }
}
