/*
 * Drives a shader fade on this object's materials and can queue a Spine skill animation. Start
 * sets the texture, colour, intensity and starting values; after StartEffect is called, each
 * Update advances a normalized time and feeds Curve into _Fade and _Alpha.
 */
using UnityEngine;
using Spine.Unity;
 
using Spine; 

public class EvolutionEffectController : MonoBehaviour
{
    public float fTimeLife = 1.0f;

	private Material[] mMaterials;
	public AnimationCurve Curve;
	private float fTime = 0;

	private bool Started = false;

    [SpineAnimation]
    public string SkillAnimationName;

	void Start()
	{
		// sharedMaterials are shared assets, so these changes reach every renderer that uses the
		// same materials.
		mMaterials = GetComponent<MeshRenderer>().sharedMaterials; 

		foreach(Material mat in mMaterials)
		{
			mat.SetTexture("_MainTex2", ResourceManager.Load<Texture2D>("Assets/Resources_Asset/Common/Image/_2dxFX_Teleportation2.jpg")); 
			mat.SetFloat("_Fade", Curve.Evaluate(fTime)); 
			mat.SetColor("TeleportationColor", new Color(0, 0.5f, 1, 1));
			mat.SetFloat("_HDR_Intensity", 1) ; 
			mat.SetFloat("_Alpha", Curve.Evaluate(fTime) / 2 );
		}
	}

	void Update ()
	{
        if (!Started)
        {
			return; 
        }
		// Dividing by fTimeLife normalizes time, so fTime reaches 1 after fTimeLife seconds; with
		// fTimeLife 2 it is 0.5 after one second.
		fTime += Time.deltaTime / fTimeLife;
		foreach(Material mat in mMaterials)
		{
			// Alpha is always half of the curve value that _Fade gets.
			mat.SetFloat("_Alpha", Curve.Evaluate(fTime) / 2 );
			mat.SetFloat("_Fade", Curve.Evaluate(fTime)); 
		} 
	}

    public void StartEffect()
    {
        Started = true; 
    }

   
      public void PlayAnimationSkill()
    {
        GetComponent<SkeletonAnimation>().state.AddAnimation(0, SkillAnimationName, false, 0);
    } 
}
