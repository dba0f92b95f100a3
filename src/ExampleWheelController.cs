/*
 * Spins a rigidbody about its local x axis while the up or down arrow is held, and each frame
 * passes its clamped spin rate to a shader property on an optional renderer.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    // Uniform parameters
    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Rigidbody.maxAngularVelocity = 100;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
            m_Rigidbody.AddRelativeTorque(-1.0f * acceleration, 0.0f, 0.0f, ForceMode.Acceleration);
        else if (Input.GetKey(KeyCode.DownArrow))
            m_Rigidbody.AddRelativeTorque(1.0f * acceleration, 0.0f, 0.0f, ForceMode.Acceleration);

        // Dividing by the cap of 100 set in Start maps the spin to about ±1: an x spin of -10
        // gives 0.1. The clamp then holds the value within ±0.25.
        float velo = (-m_Rigidbody.angularVelocity.x / 100f);
        if (motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(velo, -0.25f, 0.25f));
    }
}
