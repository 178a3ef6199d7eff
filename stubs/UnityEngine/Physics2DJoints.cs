// Stand-in for Unity's engine (UnityEngine): 2D joints and JointMotor2D. Not the real engine; plain and small.
// Joints keep their fields; nothing is solved.

namespace UnityEngine
{
    public struct JointMotor2D
    {
        public float motorSpeed;
        public float maxMotorTorque;
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 connectedAnchor;
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
    }

    public class WheelJoint2D : AnchoredJoint2D
    {
        public bool useMotor;
        public JointMotor2D motor;
    }

    public class DistanceJoint2D : AnchoredJoint2D
    {
    }

    public class SpringJoint2D : AnchoredJoint2D
    {
    }
}
