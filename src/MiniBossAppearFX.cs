/*
 * Fades in a mini boss and grows its parent when StartEffect is called. It spawns a smoke effect
 * as a child, sets the skeleton alpha to 0.5 and tweens it to 1 over TimeLife, and scales the
 * parent from half size back to its original size in half that time. Update does nothing until
 * then. Afterwards it copies the tweened alpha into the skeleton color and removes the component
 * after TimeLife seconds.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using DG.Tweening;

public class MiniBossAppearFX : MonoBehaviour
{
    SkeletonAnimation mSkeletonAnimation;

    float fTime = 0;
    public float TimeLife = 1f;

    float mAlpha = 0.5f;

    bool mEffectStarted = false;

    void Start()
    {
        mSkeletonAnimation = GetComponent<SkeletonAnimation>();
    }

    public void StartEffect()
    {
        mEffectStarted = true;

        var effect = Instantiate(ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/Effects/Smoke.prefab"), transform.position, Quaternion.identity);
        effect.transform.SetParent(transform, false);
        effect.transform.localPosition = new Vector3(0, 0, -0.2f);

        // StartEffect may run before Start, so the skeleton is fetched here as well.
        if (mSkeletonAnimation == null)
        {
            mSkeletonAnimation = GetComponent<SkeletonAnimation>();
        }

        mAlpha = .5f;
        Color color = mSkeletonAnimation.Skeleton.GetColor();
        color.a = mAlpha;
        mSkeletonAnimation.Skeleton.SetColor(color);

        DOTween.To(() => mAlpha, x => mAlpha = x, 1f, TimeLife);

        // The transform needs a parent here, because the parent is what gets scaled.
        Vector3 originalScaleVector = transform.parent.transform.localScale;
        transform.parent.localScale = originalScaleVector * 0.5f;
        transform.parent.DOScale(originalScaleVector, TimeLife / 2);
    }

    void Update()
    {
        if (!mEffectStarted) return;
        Color color = mSkeletonAnimation.Skeleton.GetColor();
        color.a = mAlpha;
        mSkeletonAnimation.Skeleton.SetColor(color);

        fTime += Time.deltaTime / TimeLife;

        if (fTime >= 1)
        {
            DestroyImmediate(this);
        }
    }
}
