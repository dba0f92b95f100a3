/*
 * Plays a slice-in reveal on the mesh's shared materials. Start writes the curve value at time 0
 * and a black addition color, then each frame advances normalized time and rewrites the curve
 * value until time reaches 1, when the component removes itself.
 */
using UnityEngine;
using DG.Tweening;

public class BossAppearFX : MonoBehaviour
{
    Material[] materials;

    public AnimationCurve Curve;
    float fTime = 0;
    public float fTimeLife = 2f;

    // Use this for initialization
    void Start()
    {
        materials = GetComponent<MeshRenderer>().sharedMaterials;
        foreach (var mat in materials)
        {
            mat.SetFloat("_SliceAmount", Curve.Evaluate(fTime));
            mat.SetColor("_AdditionColor", Color.black);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Normalizes elapsed time to 0..1 over fTimeLife seconds; with fTimeLife 2 and a 0.02 s
        // frame, fTime gains 0.01 per frame.
        fTime += Time.deltaTime / fTimeLife;
        foreach (var mat in materials)
        {
            mat.SetFloat("_SliceAmount", Curve.Evaluate(fTime));
        }

        if (fTime >= 1)
        {
            DestroyImmediate(this);
        }
    }
}
