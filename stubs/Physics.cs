/*
 * Stand-in for Unity's physics, plain: a Rigidbody keeps its velocity, AddForce changes it and each
 * fixed step moves it; its WheelColliders' motor and brake torque push it along its forward, each
 * reports rpm from the forward speed and ground under a non-kinematic body, with sidewaysSlip its
 * sideways speed. Nothing turns the body. Triggers and collisions come from the host.
 * NavMeshAgent goes straight toward its destination at its speed.
 */
using System;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 centerOfMass;
        public bool isKinematic;
        public float mass = 1;
        internal Vector3 force;

        public void AddForce(Vector3 f) => force += f;
    }

    public class Collider : Behaviour { }
    public class BoxCollider : Collider { }

    public struct WheelFrictionCurve
    {
        public float stiffness;
    }

    public struct WheelHit
    {
        public Collider collider;
        public float forwardSlip, sidewaysSlip;
    }

    public class WheelCollider : Collider
    {
        public float radius = 0.3f, motorTorque, brakeTorque, steerAngle, suspensionDistance = 0.3f;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1 };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1 };

        Rigidbody body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody b) return b;
                return null;
            }
        }

        Vector3 LocalVelocity => body == null ? Vector3.zero : body.transform.InverseTransformDirection(body.velocity);
        public float rpm => LocalVelocity.z / (2 * (float)Math.PI * radius) * 60;

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = default;
            if (body == null || body.isKinematic) return false;
            // The wheel itself is reported as the hit collider, and ground is always found under a
            // non-kinematic body, while Unity's WheelCollider gives the ground's collider and
            // returns false when the wheel is in the air.
            hit.collider = this;
            hit.sidewaysSlip = LocalVelocity.x;
            return true;
        }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0, steerAngle, 0);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public ContactPoint[] contacts;
    }

    static class Physics
    {
        internal static void Step()
        {
            foreach (Component c in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToArray())
            {
                if (c is AI.NavMeshAgent agent && agent.hasPath)
                {
                    Vector3 to = agent.destination - agent.transform.position;
                    float step = agent.speed * Time.deltaTime;
                    agent.transform.position = to.magnitude <= step ? agent.destination : agent.transform.position + to.normalized * step;
                }
                if (!(c is Rigidbody body) || body.isKinematic) continue;
                Vector3 forward = body.transform.forward;
                WheelCollider[] wheels = Engine.Tree(body.gameObject).Where(o => o.activeInHierarchy)
                    .SelectMany(o => o.components).OfType<WheelCollider>().Where(w => w.enabled).ToArray();
                float drive = wheels.Sum(w => w.motorTorque / w.radius), brake = wheels.Sum(w => w.brakeTorque / w.radius);
                // No gravity is added, unlike Unity, where a Rigidbody falls under gravity by
                // default.
                body.velocity += (body.force + forward * drive) * (Time.deltaTime / body.mass);
                float along = Vector3.Dot(body.velocity, forward), slow = brake * Time.deltaTime / body.mass;
                body.velocity -= forward * (Math.Abs(along) <= slow ? along : Math.Sign(along) * slow);
                body.transform.position += body.velocity * Time.deltaTime;
                body.force = Vector3.zero;
            }
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 destination;
        public bool hasPath;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }
    }
}
