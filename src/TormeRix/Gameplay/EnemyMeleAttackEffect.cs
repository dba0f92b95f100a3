/*
 * Squashes and stretches the Y scale to 80%, then 110%, then back, 0.1 s each, and removes the
 * component when done. The scale is read at Start, so the tween ends at that value.
 */
using UnityEngine;
using DG.Tweening;

namespace TormeRix.Gameplay
{
    public class EnemyMeleAttackEffect : MonoBehaviour
    {
        CharacterGraphic mCharacterGraphic;

        Sequence mTween;

        float mInitScaleY;

        void Start()
        {
            mCharacterGraphic = GetComponent<CharacterGraphic>();

            mInitScaleY = this.transform.localScale.y;

            mTween = DOTween.Sequence();
            mTween.Append(this.transform.DOScaleY(mInitScaleY * 0.8f, 0.1f))
            .Append(this.transform.DOScaleY(mInitScaleY * 1.1f, 0.1f))
            .Append(this.transform.DOScaleY(mInitScaleY, 0.1f))
            .OnComplete(OnDone);
        }

        void OnDone()
        {
            Destroy(this);
        }
    }
}
