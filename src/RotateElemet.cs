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
    private Rigidbody _rigidbody;

    private void Start()
    {
        _rigidbody = GetComponent<Rigidbody>();
        // Rotation has to be unfrozen first, or the torque applied next has no visible effect.
        _rigidbody.freezeRotation = false;
        // Torque is applied only once, at start. From then on, physics alone decides the spin.
        _rigidbody.AddTorque(Speed);
    }

    void FixedUpdate()
    {
    }
}
