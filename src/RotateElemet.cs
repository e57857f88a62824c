using UnityEngine;

/// <summary>
/// Задаёт вращение rigidbody при старте.
/// </summary>
public class RotateElemet : MonoBehaviour
{
    /// <summary>
    /// Текущая скоросьт вращения
    /// </summary>
    public Vector3 Speed;
    private Rigidbody Rigidbody;

    private void Start()
    {
        Rigidbody = GetComponent<Rigidbody>();
        // Rotation has to be unfrozen first, or the torque applied next has no visible effect.
        Rigidbody.freezeRotation = false;
        // Torque is applied only once, at start. From then on, physics alone decides the spin.
        Rigidbody.AddTorque(Speed);
    }

    void FixedUpdate()
    {
    }
}
