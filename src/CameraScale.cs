using UnityEngine;

/// <summary>
/// Sits on the main camera. ShakeCamera moves the camera around its rest position by up to
/// strength units, fading out over duration seconds.
/// </summary>
public class CameraScale : MonoBehaviour
{
    private Vector3 mRestPosition;
    private bool mOnShake = false;
    private float mTime;
    private float mDuration;
    private float mStrength;

    public void ShakeCamera(float duration, float strength)
    {
        // A shake started during another one restarts it from the same rest position.
        if (!mOnShake)
        {
            mRestPosition = transform.localPosition;
        }
        mOnShake = true;
        mTime = 0;
        mDuration = duration;
        mStrength = strength;
    }

    void Update()
    {
        if (!mOnShake)
        {
            return;
        }

        mTime += Time.deltaTime;
        if (mTime >= mDuration)
        {
            transform.localPosition = mRestPosition;
            mOnShake = false;
            return;
        }

        float amount = mStrength * (1 - mTime / mDuration);
        transform.localPosition = mRestPosition + new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0);
    }
}
