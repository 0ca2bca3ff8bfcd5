// Stand-in for UnityEngine.Rigidbody: a point mass with spin, moved by Physics.Simulate each fixed step
// (semi-implicit Euler: forces and gravity change the velocity, then the velocity moves the transform).
// Torque turns into angular acceleration as torque / mass (a unit inertia per kilogram).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public float maxAngularVelocity = 7f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		private bool kinematic;
		private Vector3 force;
		private Vector3 acceleration;
		private Vector3 torque;
		private Vector3 angularAcceleration;

		/// <summary>A kinematic body is moved only by its transform; making one kinematic drops its motion.</summary>
		public bool isKinematic
		{
			get { return kinematic; }
			set
			{
				kinematic = value;
				if (value)
				{
					velocity = Vector3.zero;
					angularVelocity = Vector3.zero;
				}
			}
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }

		public void AddForce(Vector3 f, ForceMode mode)
		{
			if (kinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force: force += f; break;
				case ForceMode.Acceleration: acceleration += f; break;
				case ForceMode.Impulse: velocity += f / mass; break;
				case ForceMode.VelocityChange: velocity += f; break;
			}
		}

		public void AddRelativeForce(Vector3 f) { AddForce(transform.TransformDirection(f), ForceMode.Force); }
		public void AddRelativeForce(Vector3 f, ForceMode mode) { AddForce(transform.TransformDirection(f), mode); }

		public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }

		public void AddTorque(Vector3 t, ForceMode mode)
		{
			if (kinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force: torque += t; break;
				case ForceMode.Acceleration: angularAcceleration += t; break;
				case ForceMode.Impulse: angularVelocity += t / mass; break;
				case ForceMode.VelocityChange: angularVelocity += t; break;
			}
		}

		/// <summary>The force at the centre plus the torque of its lever arm from the body's position.</summary>
		public void AddForceAtPosition(Vector3 f, Vector3 worldPosition)
		{
			AddForceAtPosition(f, worldPosition, ForceMode.Force);
		}

		public void AddForceAtPosition(Vector3 f, Vector3 worldPosition, ForceMode mode)
		{
			AddForce(f, mode);
			AddTorque(Vector3.Cross(worldPosition - position, f), mode);
		}

		internal void Integrate(float dt)
		{
			if (kinematic)
			{
				force = acceleration = torque = angularAcceleration = Vector3.zero;
				return;
			}
			velocity += (force / mass + acceleration + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			angularVelocity += (torque / mass + angularAcceleration) * dt;
			angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			angularVelocity = Vector3.ClampMagnitude(angularVelocity, maxAngularVelocity);
			force = acceleration = torque = angularAcceleration = Vector3.zero;

			transform.position += velocity * dt;
			float speed = angularVelocity.magnitude;
			if (speed > 0f)
			{
				transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
			}
		}
	}
}
