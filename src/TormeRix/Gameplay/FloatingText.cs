/*
 * Shows short-lived world-space text that either rises or bounces and is then destroyed.
 * CreateFloatingText makes a bare object at the start point and calls Init. Init starts the motion
 * tween and attaches a TextMesh child built from a font prefab, and the tween's completion
 * destroys the whole object.
 */
using UnityEngine;
using DG.Tweening;
using TormeRix.Config;

namespace TormeRix.Gameplay
{
    public class FloatingText : MonoBehaviour
    {
        public enum TextEffect
        {
            Float ,
            Bounce
        }

        private float mLifeTime = 0.3f;
        private float mFadeTime = 0.1f;
        private float mYMoveDistance = 2.0f;

        public void Init(string fontName , string content, Color color, TextEffect effect = TextEffect.Float)
        {
            switch (effect)
            {
                case TextEffect.Float:
                    {
                        mLifeTime = 0.3f;
                        // For Float, the text gets a random sideways offset of up to 0.8, then
                        // rises 2 units over mLifeTime plus mFadeTime, which is 0.4 s, before
                        // OnDone destroys it.
                        transform.position += new Vector3(Random.Range(-0.8f, 0.8f), 0, 0);
                        transform.DOMoveY(transform.position.y + mYMoveDistance, mLifeTime + mFadeTime).OnComplete(OnDone);
                        break;
                    }
                case TextEffect.Bounce:
                    {
                        float basic_jump_power = 2.5f;
                        mLifeTime = 3.0f * 0.6f;

                        Vector3 end_pos = transform.position + new Vector3(Random.Range(-0.8f, 0.8f), 0, 0);

                        Sequence bounce = DOTween.Sequence();

                        // For Bounce, three hops land on the same point with halving heights of
                        // 2.5, 1.25 and 0.625, taking 0.3, 0.2 and 0.1 s. The object is destroyed
                        // mFadeTime, 0.1 s, after the last hop.
                        bounce.Append(transform.DOJump(end_pos, basic_jump_power, 1, 0.3f));
                        bounce.Append(transform.DOJump(end_pos, basic_jump_power / 2, 1, 0.2f));
                        bounce.Append(transform.DOJump(end_pos, basic_jump_power / 4, 1, 0.1f).OnComplete(() => { Destroy(this.gameObject , mFadeTime);}));
                        
                        break;
                    }
            }

            GameObject fontObject = Instantiate(ResourceManager.Load<GameObject>(TapGlobalConfig.AssetBundles_Prefix + "Common/Font/pre_CarterOne_SDF.prefab"));

            if (fontObject != null)
            {
                TextMesh textMesh = fontObject.GetComponent<TextMesh>();
                textMesh.color = color;
                textMesh.text = content;
                textMesh.fontSize = 30;
                // Parented at local zero, the text follows the tweened object and is destroyed
                // with it.
                fontObject.transform.SetParent(this.transform);
                fontObject.transform.localPosition = Vector3.zero;
            }
            else
            {
                Debug.LogError("Empty resouce font pre_CarterOne_SDF ");
            }
        }

        void OnDone()
        {
            Destroy(this.gameObject);
        }

        public static FloatingText CreateFloatingText(Vector3 beginPos , string fontName, string content, Color color, TextEffect effect = TextEffect.Float)
        {
            GameObject floatingTextGameObject = new GameObject("FloatingText");
            // The position is set before Init because both effects offset from the current
            // position.
            floatingTextGameObject.transform.position = beginPos;
            FloatingText floatingText = floatingTextGameObject.AddComponent<FloatingText>();
            floatingText.Init(fontName, content, color, effect);
            return floatingText;
        }
    }
}
