// Stand-in for the engine's physics, animation and particles: plain holders. A CharacterController
// moves its object by the speed it is given each frame, and a move into another collider's bounds
// reports the hit (OnControllerColliderHit); nothing stops or moves a body.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 min { get { return center - size / 2f; } }
        public Vector3 max { get { return center + size / 2f; } }
        public bool Intersects(Bounds b) { return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z; }
        public bool Contains(Vector3 p) { return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.position + center, Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// Radius ignores the transform's scale, while Unity scales it by the largest axis of the
        /// lossy scale.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.position, Vector3.one * radius * 2f); } }
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Always true here, while Unity reports whether the last move touched ground.
        /// </summary>
        public bool isGrounded { get { return true; } }
        public Vector3 velocity { get; private set; }
        /// <summary>Moves by speed (units a second) over this frame, on the ground.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            velocity = new Vector3(speed.x, 0f, speed.z);
            transform.position += velocity * Time.deltaTime;
            if (velocity != Vector3.zero)
                foreach (Collider other in Object.FindObjectsOfType<Collider>())
                    if (other != this && other.enabled && !other.isTrigger && bounds.Intersects(other.bounds))
                        gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = other, moveDirection = velocity.normalized },
                            SendMessageOptions.DontRequireReceiver);
            return true;
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; set; }
        public Vector3 moveDirection { get; set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool freezeRotation;
        public bool useGravity = true;
        public float mass = 1f;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        /// <summary>
        /// mode is ignored and nothing is scaled by time, so every call acts like an impulse, while
        /// Unity's default Force mode scales by the physics time step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += force / mass; }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += torque / mass; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        public float speed = 1f;
        public bool GetBool(string name) { return _parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public float GetFloat(string name) { return _parameters.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public void SetTrigger(string name) { _parameters[name] = true; }
        public void Play(string state) { }
    }

    public class ParticleSystem : Component
    {
        public bool loop;
        public bool enableEmission = true;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { isPlaying = false; }
    }
}
