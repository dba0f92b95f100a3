/*
 * Draws the background as a fixed quad whose material blends between two textures. ChangeBG moves
 * the current target texture to the main slot and the new one to the target slot, and Update then
 * drives the shader's _SliceAmount from 0 past 1 over about one second. A separate fade tweens
 * _Alpha to 0 or 1 over half a second, and Update pushes it to the material each frame while the
 * fade flag is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalraLia;
using DG.Tweening;

namespace TormeRix.Manager
{
    public class BackgoundManager : SingletonMono<BackgoundManager>
    {
        Material EffectMaterial;
        /// <summary>
        /// Starts above 1 so Update leaves the slice amount alone until the first ChangeBG.
        /// </summary>
        private float mChangeBGEffectTime = 1.1f;
        private float Alpha = 1.0f;
        bool mOnFadeEffect = false;

        void Awake()
        {
            // Uses the renderer's instance material, so the shader values set here affect only
            // this renderer.
            EffectMaterial = GetComponent<Renderer>().material;
        }
        // Use this for initialization
        void Start()
        {
            gameObject.AddComponent<MeshFilter>().mesh = MeshSetup();
            EffectMaterial.SetFloat("_SliceAmount", mChangeBGEffectTime);
            EffectMaterial.SetFloat("_Alpha", Alpha);
        }

        IEnumerator TextChangeBG(string next)
        {
            yield return new WaitForSeconds(10);
            ChangeBG(ResourceManager.Load<Texture2D>(next));
            StartCoroutine(TextChangeBG("BG/Sea/2"));
        }

        // Update is called once per frame
        void Update()
        {

            if (EffectMaterial != null && mChangeBGEffectTime <= 1)
            {
                // Advances by frame time, so a transition started at 0 lasts roughly one second
                // and stops once the value passes 1.
                mChangeBGEffectTime += Time.deltaTime;
                EffectMaterial.SetFloat("_SliceAmount", mChangeBGEffectTime);
            }

            if(mOnFadeEffect)
            {
                EffectMaterial.SetFloat("_Alpha", Alpha);
            }
        }

        public void ChangeBG(Texture2D nextBG)
        {
            if (EffectMaterial == null)
                return;
            Texture CurrentTex = EffectMaterial.GetTexture("_TargetTex");
            // With no previous texture there is nothing to blend from, so the new one starts fully
            // shown at 1 instead of 0.
            mChangeBGEffectTime = CurrentTex != null ? 0 : 1;

            EffectMaterial.SetTexture("_MainTex", CurrentTex);
            EffectMaterial.SetTexture("_TargetTex", nextBG);
            EffectMaterial.SetFloat("_SliceAmount", mChangeBGEffectTime);
        }

        Mesh MeshSetup()
        {
            var verts = new Vector3[4];
            // A 19.6 by 14.7 unit quad centred on the origin, with UVs covering the whole texture;
            // triangles 0-1-2 and 0-2-3 split it.
            verts[0] = new Vector3(-9.8f, 7.35f, 0.0f);
            verts[1] = new Vector3(9.8f, 7.35f, 0.0f);
            verts[2] = new Vector3(9.8f, -7.35f ,0.0f);
            verts[3] = new Vector3(-9.8f, -7.35f,0.0f);

            var uv = new Vector2[4];
            uv[0] = new Vector2(0, 1.0f);
            uv[1] = new Vector2(1.0f,1.0f);
            uv[2] = new Vector2(1.0f, 0);
            uv[3] = new Vector2(0, 0);

            var triangles = new int[6];
            triangles[0] = 0;
            triangles[1] = 1;
            triangles[2] = 2;
            triangles[3] = 0;
            triangles[4] = 2;
            triangles[5] = 3;
            Mesh mesh = new Mesh();
            mesh.vertices = verts;
            mesh.uv = uv;
            mesh.triangles = triangles;

            return mesh;
        }

        public void Fade(bool fadeOut)
        {
            // A new fade is ignored while one is running.
            if (mOnFadeEffect)
                return;

            mOnFadeEffect = true;

            DOTween.To(()=>Alpha, x=> Alpha = x, fadeOut ? 0.0f : 1.0f, 0.5f);

            StartCoroutine(CRWaitForFadeDone());
        }

        IEnumerator CRWaitForFadeDone()
        {
            yield return new WaitForSeconds(0.5f);

            // Writes the last alpha, in case the tween ended after this frame's Update.
            EffectMaterial.SetFloat("_Alpha", Alpha);
            mOnFadeEffect = false;
        }


    }

}
