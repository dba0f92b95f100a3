/*
 * Scales a health bar sprite by the health fraction and hides the bar 3 seconds after the last
 * hit, unless health is low.
 */
using UnityEngine;

namespace TormeRix.Gameplay
{
    public class HPBar : MonoBehaviour
    {
        bool mAlwaysShow;
        Color mColor = Color.green;
        float mTimer = 3.0f;

        public SpriteRenderer mHPBar;

        public bool AlwaysShow { set { mAlwaysShow = value; } }

        public void SetColor(Color mycolor)
        {
            mColor = mycolor;
        }

        public void SetHPPercen(float hp)
        {
            // Only negatives are clamped, and values above 1 pass through. A value of 0.15 sets
            // the x scale to 0.15 and keeps the bar shown.
            hp = hp < 0 ? 0 : hp;
            Vector3 bar_scale = mHPBar.transform.localScale;
            bar_scale.x = hp;
            mHPBar.transform.localScale = bar_scale;
            mHPBar.color = mColor;
            // At or below 20% the bar stays visible; this overrides any earlier AlwaysShow value.
            mAlwaysShow = hp <= 0.2f;
        }

        void Update()
        {
            // Once the timer has run out while the bar is kept shown, counting stops. OnHit
            // restarts the 3 s window and reactivates the object, which Update cannot do while
            // inactive.
            if (mTimer <= 0 && mAlwaysShow)
                return;

            mTimer -= Time.deltaTime;

            if(mTimer <= 0 && !mAlwaysShow)
            {
                gameObject.SetActive(false);
            }
        }

        public void OnHit()
        {
            mTimer = 3.0f;
            gameObject.SetActive(true);
        }
    }
}
