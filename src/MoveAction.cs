/*
 * Moves this object in local space from MoveFrom to MoveTo over Duration each time it is enabled.
 * With Loop set, MoveLoop snaps back to MoveFrom and starts again on each completion until
 * disabling kills the tweens.
 */
using UnityEngine;
using UnityEngine.Events;

using DG.Tweening;

public class MoveAction : MonoBehaviour
{
    #region Properties
    public bool Loop;
    public Vector3 MoveFrom, MoveTo;
    public float Duration;
    #endregion

    #region Init
    void OnEnable()
    {
        transform.localPosition = MoveFrom;

        if(Loop) {
            MoveLoop();

        }else {
            transform.DOLocalMove(MoveTo, Duration);
        }
    }

    void OnDisable()
    {
        transform.DOKill();
    }
    #endregion

    #region Local Instance Function
    void MoveLoop()
    {
        transform.localPosition = MoveFrom;
        transform.DOLocalMove(MoveTo, Duration).OnComplete(MoveLoop);
    }
    #endregion
}
