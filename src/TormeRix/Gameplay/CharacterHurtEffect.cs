/*
 * Flashes a character red and back when added to an object that has a CharacterGraphic. A DOTween
 * sequence fades a private tint to red over 0.2 seconds and back to white over 0.2, and Update
 * pushes that tint every frame. When the sequence ends, the tint is reset to white and only this
 * component is destroyed.
 */
using UnityEngine;
using DG.Tweening;

namespace TormeRix.Gameplay {
    public class CharacterHurtEffect : MonoBehaviour
    {
        private CharacterGraphic mCharacterGraphic;
        private Color mTintColor = Color.white;
        Sequence mColorTween;
        // Use this for initialization
        void Start()
        {
            mCharacterGraphic = this.GetComponent<CharacterGraphic>();
            mColorTween = DOTween.Sequence();

            mColorTween.Append(DOTween.To(() => mTintColor, x => mTintColor = x, Color.red, 0.2f).SetOptions(false));
            mColorTween.Append(DOTween.To(() => mTintColor, x => mTintColor = x, Color.white, 0.2f).SetOptions(false))
                       .OnComplete(OnDoneEffect);
        }

        void Update()
        {
            mCharacterGraphic.SetTintColor(mTintColor);
        }

        void OnDoneEffect()
        {
            mCharacterGraphic.SetTintColor(Color.white);

            Destroy(this);
        }
    } // end of class
} // end of namespace
