/*
 * Shows the countdown of one passive skill buff, given by Register, as prefixed text and a radial
 * fill. It destroys its own object once the current time passes the skill's disable time.
 */
using RalraLia;


using UnityEngine;


using UnityEngine.Events;
using UnityEngine.UI;

using TormeRix.Gameplay;
using TormeRix.Manager;
using TormeRix.Common;

namespace TormeRix.UI
{
    public class GameBuffNotice : MonoBehaviour
    {
        #region Property
        public Image CountdownImg;
        public Text CountdownText;
        #endregion

        #region Variable
        private bool mHasData = false;
        private PassiveSkill mSkill;
        private string mPrefix;
        #endregion

        #region Instance Function
        public void Register(PassiveSkill skillData, string _prefix)
        {
            mSkill = skillData;
            mPrefix = _prefix;
            mHasData = true;
        }
        #endregion

        #region Unity Function
        void Update()
        {
            if(!mHasData || mSkill == null) {
                return;
            }

            float countdown = mSkill.GetDisableTime() - Time.time;
            CountdownText.text = mPrefix + string.Format("{0:0}", countdown);
            // The fill maps the fraction left onto 0.03 to 1; for example, half the duration left
            // gives 0.97 * 0.5 + 0.03 = 0.515, so the fill stays above zero until removal.
            CountdownImg.fillAmount = 0.97f * (countdown / mSkill.GetDuration()) + 0.03f;
            if(countdown <= 0) {
                Destroy(gameObject);
            }
        }
        #endregion
    }
}
