/*
 * Tweens the node's Z rotation with DOTween, reading start angle, end angle, duration and
 * completion callback from the node's data by dotted key paths. A stored start angle snaps the
 * rotation before the tween begins, and the X and Y Euler angles are kept.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RalraLia.UILogic
{
    public class UICommandTweenRotateZ : UICommand
    {

        public string LastAngleKey;
        public string ToAngleKey;
        public string TimeKey;
        public string CallbackKey;

        public override void Execute(UINode target, List<UICommand> debugStack = null)
        {
            Dictionary<string, object> data = target.GetData();
            Quaternion q = target.transform.rotation;
            object value = GetDataByKeys(data, LastAngleKey.Split('.'));
            if (value != null)
            {
                q = Quaternion.Euler(q.eulerAngles.x, q.eulerAngles.y, (float)value);
                target.transform.rotation = q;
            }
            
            // The target angle and duration are unboxed straight to float, so they must be stored
            // as floats; an int value fails the cast.
            DOTween.To(() => target.transform.rotation, x => target.transform.rotation = x, new Vector3(q.eulerAngles.x, q.eulerAngles.y, (float)GetDataByKeys(data, ToAngleKey.Split('.'))), (float)GetDataByKeys(data, TimeKey.Split('.'))).OnComplete(() =>
            {
                value = GetDataByKeys(data, CallbackKey.Split('.'));
                if (value != null)
                {
                    void_UICallbackDelegate callback = value as void_UICallbackDelegate;
                    callback(target.gameObject);
                }
            });
        }

    }
}
