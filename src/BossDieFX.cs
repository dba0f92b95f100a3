/*
 * Plays a boss death sequence on the object's EnemyGraphic. Start freezes the skeleton, fetches
 * the death effect prefab and the shadow from EnemyGraphic, and runs two coroutines in parallel.
 * One drifts the object up, fades the addition color toward gray, hides the shadow, then swells
 * the object and fades the tint to transparent before reporting the death animation done. The
 * other spawns four explosion effects around the object. DOTween only changes the two color
 * fields, so Update pushes them into the materials and skeleton each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class BossDieFX : MonoBehaviour
{
    Material[] materials;
    public float fTimeLife = 2f;

    Color mAdditionColor;
    Color mTintColor;

    TormeRix.Gameplay.EnemyGraphic mCharacterGraphic;

    GameObject DieFXPrefab;

    GameObject ShadowObj;

    // Use this for initialization
    void Start()
    {
        // Needs an EnemyGraphic and a MeshRenderer on this same object, since both are fetched
        // with GetComponent.
        mCharacterGraphic = GetComponent<TormeRix.Gameplay.EnemyGraphic>();
        DieFXPrefab = mCharacterGraphic.GetDieFXPrefab();
        ShadowObj = mCharacterGraphic.GetShadowObj();

        materials = GetComponent<MeshRenderer>().sharedMaterials;
        mAdditionColor = Color.black;
        mTintColor = Color.white;

        // Zeroes the skeleton's time scale so the pose holds while the effects play.
        mCharacterGraphic.Pause();
        foreach (var mat in materials)
        {
            mat.SetColor("_AdditionColor", mAdditionColor);
        }

        StartCoroutine(CRBossDieFX());
        StartCoroutine(CRAddExplosionFX());
    }


    IEnumerator CRAddExplosionFX()
    {
        yield return new WaitForSeconds(0.5f);
        Camera.main.GetComponent<CameraScale>().ShakeCamera(0.3f, 1.7f);
        // Two effects spawn at 0.5 s, then one each at 0.7 s and 0.9 s. Each is offset by up to
        // one unit in x and y and sits 0.2 lower in z than the object.
        GameObject fx = Instantiate(DieFXPrefab);
        fx.transform.position = transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), -0.2f);

        fx = Instantiate(DieFXPrefab);
        fx.transform.position = transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), -0.2f);

        yield return new WaitForSeconds(0.2f);
        fx = Instantiate(DieFXPrefab);
        fx.transform.position = transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), -0.2f);

        yield return new WaitForSeconds(0.2f);
        fx = Instantiate(DieFXPrefab);
        fx.transform.position = transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), -0.2f);
    }

    IEnumerator CRBossDieFX()
    {
        // Timeline from Start: rise over 0 to 2 s, gray fade from 0.1 to 1.6 s, scale to 1.5x and
        // tint fade from 1.7 to 2.2 s, and the report at 2.4 s.
        transform.DOLocalMove(transform.localPosition + new Vector3(0, 2f), 2f);
        yield return new WaitForSeconds(0.1f);
        DOTween.To(
            () => mAdditionColor,
            x => mAdditionColor = x,
            new Color(0.7f, 0.7f, 0.7f, 1f), 1.5f);
        if (ShadowObj != null)
        {
            ShadowObj.SetActive(false);
        }

        yield return new WaitForSeconds(1.6f);

        transform.DOScale(transform.localScale * 1.5f, 0.5f);
        DOTween.To(
            () => mTintColor,
            x => mTintColor = x,
            new Color(0, 0, 0, 0), 0.5f);
        yield return new WaitForSeconds(0.7f);

        // EnemyGraphic forwards this to EnemyLogic.OnDoneAnimationDead.
        mCharacterGraphic.OnDoneAnimationDead();
    }

    // Update is called once per frame
    void Update()
    {
        foreach (var mat in materials)
        {
            mat.SetColor("_AdditionColor", mAdditionColor);
        }
        mCharacterGraphic.SetTintColor(mTintColor);
    }
}
