/*
 * Switches each image in ImageList to the true or false sprite or material. It compares one
 * numeric value from the node's data with the threshold at the same index in ValueList, after the
 * base node update has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RalraLia.UILogic
{
    public class UINodeImageCheck : UINode
    {
        public enum eImageArrayEffectType
        {
            NONE = 0,
            SPRITE = 1,
            MATERIAL = 2,
        }

        public eImageArrayEffectType EffectType;
        public Sprite TrueSprite;
        public Sprite FalseSprite;
        public Material TrueMaterial;
        public Material FalseMaterial;
        public string ValueKey;

        public List<Image> ImageList;
        public List<int> ValueList;

        public override void OnUpdateData()
        {
            base.OnUpdateData();

            // The lists pair up by index, so a size mismatch logs an error and changes no image.
            if (ImageList.Count != ValueList.Count)
            {
                Debug.LogError("[ERROR][UINodeImageCheck] ImageList and ValueList size is not the same");
                return;
            }
            Dictionary<string, object> data = GetData();
            object rawValue = UICommand.GetDataByKeys(data, ValueKey.Split('.'));
            if (rawValue == null)
            {
                return;
            }

            // Parsing the string form accepts ints, floats and numeric strings, then truncates:
            // 2.7 becomes 2, so thresholds of 2 and below get the true sprite and 3 gets the false
            // one.
            int value = (int) float.Parse(rawValue.ToString());
            for (int i = 0; i < ImageList.Count; i++)
            {
                if (EffectType == eImageArrayEffectType.SPRITE)
                {
                    ImageList[i].sprite = value >= ValueList[i] ? TrueSprite : FalseSprite;
                }
                else if (EffectType == eImageArrayEffectType.MATERIAL)
                {
                    ImageList[i].material = value >= ValueList[i] ? TrueMaterial : FalseMaterial;
                }
            }
        }
    }
}
