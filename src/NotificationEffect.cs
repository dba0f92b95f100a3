/*
 * Pulses the scale from ScaleFrom to ScaleTo and back, each half taking ScaleTime seconds, in a
 * sequence that Awake starts once and SetLoops(-1) repeats without end.
 */
using UnityEngine;

using DG.Tweening;

public class NotificationEffect : MonoBehaviour
{
    #region Properties
    public Vector3 ScaleFrom = Vector3.one;
    public Vector3 ScaleTo = Vector3.one;
    public float ScaleTime = 0.8f;
    #endregion

    #region Init
    void Awake()
    {
        transform.localScale = ScaleFrom;
        var sequence = DOTween.Sequence();
        sequence.Append(transform.DOScale(ScaleTo, ScaleTime));
        sequence.Append(transform.DOScale(ScaleFrom, ScaleTime));
        sequence.SetLoops(-1);
    }
    #endregion
}
