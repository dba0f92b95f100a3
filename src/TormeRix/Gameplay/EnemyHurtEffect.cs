/*
 * Pauses the CharacterGraphic on the same object for 0.8 seconds, then resumes it and removes this
 * component. Without a CharacterGraphic it only waits and then removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TormeRix.Gameplay
{
    public class EnemyHurtEffect : MonoBehaviour
    {
        CharacterGraphic mCharacterGraphic;

        // Use this for initialization
        void Start()
        {
            mCharacterGraphic = GetComponent<CharacterGraphic>();
            StartCoroutine(CRPauseAnimation());
        }

        IEnumerator CRPauseAnimation()
        {
            if (mCharacterGraphic != null)
            {
                mCharacterGraphic.Pause();
            }

            yield return new WaitForSeconds(0.8f);

            if (mCharacterGraphic != null)
            {
                mCharacterGraphic.Unpause();
            }

            Destroy(this);
        }
    }
}
