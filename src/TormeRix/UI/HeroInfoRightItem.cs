/*
 * Tracks which equipment entry a hero info item shows and marks entries as viewed. Switching to
 * different data flags the previous entry IsViewed, and disabling calls View(null) on the current
 * one.
 */
using RalraLia;


using UnityEngine;
using UnityEngine.UI;

using TormeRix.Item;

namespace TormeRix.UI
{
    public class HeroInfoRightItem : MonoBehaviour
    {
        #region Properties
        public Image BackgroundColor;

        public GameObject Background;

        public Image IconImage;
        public Image EquipedIcon;
        public Image NewIcon;

        public Button ItemButton;

        private EquipmentData mData;
        #endregion

        #region Instance Function
        public void SetData(EquipmentData _data)
        {
            // Passing the same data again changes nothing, so a repeated SetData doesn't mark the
            // current entry as viewed.
            if(_data == mData) {
                return;
            }

            if(mData != null) {
                mData.IsViewed = true;
            }
            mData = _data;
        }
        #endregion

        #region Unity Function
        private void OnDisable()
        {
            if(mData != null) {
                mData.View(null);
            }
        }
        #endregion
    }
}
