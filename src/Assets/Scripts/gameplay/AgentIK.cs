/*
 * Drives the animator's IK pass so the agent's head and upper body follow the ball, a foot reaches
 * behind the ball during a shot, and hands and elbows are pinned to given transforms. While
 * carrying the ball, the gaze blends between the ball and the next destination. The public Use,
 * Stop and ShootIk methods only set flags and store targets; OnAnimatorIK reads those flags on
 * every IK pass, so a target must be assigned before its flag is turned on. Flags and weights are
 * snapshotted and restored through the replay manager callbacks, which are registered in Start and
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Animations;
using Telvano;
using Telvano.SS;
using Ball = Telvano.SS.Ball;
using Telvano.SS.AI;

public class AgentIK : MonoBehaviour
{
	/// <summary>
	/// Snapshot of what replays rewind; target transforms and the move-with-ball flag are not in
	/// it, so they keep their current values on restore.
	/// </summary>
	private struct IKState
	{
		public float HeadWeight;
		public float BodyWeight;
		public bool UseShootIk;
		public bool RightLegIk;
		public bool RightHandIK;
		public bool LeftHandIK;
		public bool LeftElbowIK;
		public bool RightElbowIK;
	}

	private IKState m_savedIKState;
	/// <summary>
	/// Public, but OnAnimatorIK overwrites both weights on every IK pass, so a value set from
	/// outside lasts only until the next pass.
	/// </summary>
	public float HeadWeight;
	public float BodyWeight;
	private Animator m_animator;
	private Agent m_agent;
	/// <summary>
	/// Ball height in metres at which the body lean toward the ball has faded to zero.
	/// </summary>
	private const float BODY_IK_MAX_HEIGHT = 1.8f;
	/// <summary>
	/// Distance behind the ball, along the ball's own backward axis, where the kicking foot is
	/// placed.
	/// </summary>
	private const float DISTANCIA_SHOOT_IK = 0.2f;
	/// <summary>
	/// Foot IK weight, so the animated pose keeps 20% influence on the kicking foot.
	/// </summary>
	private const float PESO_SHOOT_IK = 0.8f;
	public bool UseShootIk;
	public bool RightLegIk;
	public bool RightHandIK;
	public bool LeftHandIK;
	public bool LeftElbowIK;
	public bool RightElbowIK;
	public Transform RightHandIKTarget;
	public Transform LeftHandIKTarget;
	public Transform RightElbowIKTarget;
	public Transform LeftElbowIKTarget;
	private bool m_moveWithBallIK;

	/// <summary>
	/// Used as the world rotation for both hand goals; Euler reads the vector as degrees, so this
	/// is a -1 degree turn about Y.
	/// </summary>
	public Quaternion TmpRotation = Quaternion.Euler(-Vector3.up);

	// Use this for initialization
	void Start()
	{
		this.m_agent = base.GetComponent<Agent>();
		this.m_animator = base.GetComponent<Animator>();
		// Unsubscribing in OnDestroy keeps the replay manager from calling into a destroyed
		// component; ReplayMNG.Instance must exist by Start.
		ReplayMNG.Instance.OnSaveStateAllCallback += this.SaveIKState;
		ReplayMNG.Instance.OnRestoreStateAllCallback += this.RestoreIKState;
	}

	void OnDestroy()
	{
		ReplayMNG.Instance.OnSaveStateAllCallback -= this.SaveIKState;
		ReplayMNG.Instance.OnRestoreStateAllCallback -= this.RestoreIKState;
	}


	/// <summary>
	/// The generic look-at is set first, and the move-with-ball branch at the end sets it again,
	/// replacing it for that pass.
	/// </summary>
	void OnAnimatorIK()
	{

		if (m_animator)
		{
			Vector3 ballPosition = Ball.BallController.Instance.CurrentBallPosition();

			float ballHeight = ballPosition.y; // Guardamos la altura de la pelota
			// Flattened so the ball's height does not add to the distance; the agent's own y is
			// kept.
			ballPosition.y = 0f;

			float distanceBallTransform = Vector3.Distance(transform.position, ballPosition);

			// Head weight grows linearly with distance: 2.5 m gives 0.5, and 5 m or more gives 1.
			HeadWeight = Mathf.Clamp01(distanceBallTransform / 5f);
			float t2 = RMath.RemapClamped(ballHeight, 0f, BODY_IK_MAX_HEIGHT, 0f, 1f); // Conversion para que cuando la pelota quede en alto deje de moverse hacia ella
			// At 5 m the base is 0.5; with t2 = 0.5 the body weight is Lerp(0.5, 0, 0.5) = 0.25,
			// and with t2 = 1 it is 0.
			BodyWeight = Mathf.Lerp(Mathf.Clamp01(distanceBallTransform / 10f), 0f, t2);

			//Caso Head IK - Generico para todos los estados
			m_animator.SetLookAtWeight(1f, BodyWeight, HeadWeight);
			m_animator.SetLookAtPosition(Ball.BallController.Instance.CurrentBallPosition());

			//Caso Leg IK - Caso particular de Shoot
			if (UseShootIk)
			{
				AvatarIKGoal avatarIKGoal = (!RightLegIk) ? AvatarIKGoal.LeftFoot : AvatarIKGoal.RightFoot;

				// The offset is rotated by the ball transform, so the foot point follows the
				// ball's orientation, not the agent's facing.
				Vector3 vector2 = Ball.BallController.Instance.CurrentBallPosition() + Ball.BallController.Instance.transform.rotation * new Vector3(0f, 0f, -DISTANCIA_SHOOT_IK);

				m_animator.SetIKPositionWeight(avatarIKGoal, PESO_SHOOT_IK);
				m_animator.SetIKPosition(avatarIKGoal, vector2);
			}

			//Caso Right Hand IK
			if (this.RightHandIK)
			{
				// RightHandIKTarget must be set while this flag is on, or reading its position
				// throws.
				m_animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1f);
				m_animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1f);

				if (this.RightElbowIK)
				{
					// With the elbow also pinned, the hand goes 1.1 m above and 0.35 m to the
					// agent's right of the target.
					m_animator.SetIKPosition(AvatarIKGoal.RightHand, this.RightHandIKTarget.position + transform.up * 1.1f + transform.right * 0.35f);
				}
				else
				{
					m_animator.SetIKPosition(AvatarIKGoal.RightHand, this.RightHandIKTarget.position);
				}

				//Mano hacia abajo
				m_animator.SetIKRotation(AvatarIKGoal.RightHand, TmpRotation);
			}

			//Caso Left Hand IK
			if (this.LeftHandIK)
			{
				m_animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1f);
				m_animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1f);

				if (this.LeftElbowIK)
				{
					// Same as the right hand but 0.3 m toward the agent's left.
					m_animator.SetIKPosition(AvatarIKGoal.LeftHand, this.LeftHandIKTarget.position + transform.up * 1.1f - transform.right * 0.3f);
				}
				else
				{
					m_animator.SetIKPosition(AvatarIKGoal.LeftHand, this.LeftHandIKTarget.position);
				}

				//Mano hacia abajo
				m_animator.SetIKRotation(AvatarIKGoal.LeftHand, TmpRotation);
			}

			//Caso Right Elbow IK
			if (this.RightElbowIK)
			{
				// The hint is placed 0.25 m behind the target along the agent's facing and sets
				// which way the elbow bends.
				m_animator.SetIKHintPosition(AvatarIKHint.RightElbow, this.RightElbowIKTarget.position - transform.forward * 0.25f);
				m_animator.SetIKHintPositionWeight(AvatarIKHint.RightElbow, 1f);
			}

			//Caso Left Elbow IK
			if (this.LeftElbowIK)
			{
				m_animator.SetIKHintPosition(AvatarIKHint.LeftElbow, this.LeftElbowIKTarget.position - transform.forward * 0.25f);
				m_animator.SetIKHintPositionWeight(AvatarIKHint.LeftElbow, 1f);
			}

			//Caso HeadIK - Caso Particular de Move With Ball
			if (this.m_moveWithBallIK)
			{
				Vector3 destinationPosition;

				//Caso Action Point - Mira siempre hacia la proxima cancha
				//Caso Caminando - Mira hacia la ActionPoint
				if (this.m_agent.SavedNextPoint != null &&
					this.m_agent.SavedNextPoint.IsActionPoint)
					destinationPosition = this.m_agent.SavedNextPoint.NextPointCollider.GetComponent<ActionPoint>().PlayerLookAt.position;
				else
					destinationPosition = this.m_agent.TargetPosition;

				// Mathf.Lerp clamps this to 0..1: at 0 the head weight is 0.15 and the gaze is on
				// the ball; at 1 it is 0.66 on the destination; at 0.5 it is 0.405, halfway
				// between.
				float parameter = m_animator.GetFloat("HeadIK");
				HeadWeight = Mathf.Lerp(0.15f, 0.66f, parameter);
				// Zero body weight turns only the head while carrying the ball.
				BodyWeight = 0f;

				m_animator.SetLookAtWeight(1f, BodyWeight, HeadWeight);
				m_animator.SetLookAtPosition(Vector3.Lerp(Ball.BallController.Instance.CurrentBallPosition(), destinationPosition, parameter));
			}
		}
	}

	/// <summary>
	/// The foot goal is applied only until DisableShootIK clears the flag.
	/// </summary>
	public void ShootIk(bool rightLeg)
	{
		UseShootIk = true;
		RightLegIk = rightLeg;
	}

	public void DisableShootIK()
	{
		UseShootIk = false;
	}

	public void UseRightHandIK(Transform target)
	{
		this.RightHandIK = true;
		this.RightHandIKTarget = target;
	}

	/// <summary>
	/// Stop methods clear only the flag; the old target reference is kept.
	/// </summary>
	public void StopRightHandIK()
	{
		this.RightHandIK = false;
	}

	public void UseLeftHandIK(Transform target)
	{
		this.LeftHandIK = true;
		this.LeftHandIKTarget = target;
	}

	public void StopLeftHandIK()
	{
		this.LeftHandIK = false;
	}

	/// <summary>
	/// Clears all four arm flags at once; target references are kept.
	/// </summary>
	public void StopArmsIK()
	{
		RightElbowIK = LeftElbowIK = LeftHandIK = RightHandIK = false;
	}

	public void UseLeftElbowIK(Transform target)
	{
		this.LeftElbowIK = true;
		this.LeftElbowIKTarget = target;
	}

	public void StopLeftElbowIK()
	{
		this.LeftElbowIK = false;
	}

	public void UseRightElbowIK(Transform target)
	{
		this.RightElbowIK = true;
		this.RightElbowIKTarget = target;
	}

	public void StopRightElbowIK()
	{
		this.RightElbowIK = false;
	}

	public void StartMoveWithBallIK()
	{
		m_moveWithBallIK = true;
	}

	public void StopMovewithBallIK()
	{
		m_moveWithBallIK = false;
	}

	public void SaveIKState()
	{
		// Only one snapshot is kept; a later save overwrites the earlier one.
		this.m_savedIKState = default(IKState);
		this.m_savedIKState.BodyWeight = this.BodyWeight;
		this.m_savedIKState.HeadWeight = this.HeadWeight;
		this.m_savedIKState.LeftElbowIK = this.LeftElbowIK;
		this.m_savedIKState.LeftHandIK = this.LeftHandIK;
		this.m_savedIKState.RightElbowIK = this.RightElbowIK;
		this.m_savedIKState.RightHandIK = this.RightHandIK;
		this.m_savedIKState.RightLegIk = this.RightLegIk;
		this.m_savedIKState.UseShootIk = this.UseShootIk;
	}

	/// <summary>
	/// Restoring before any save yields zero weights and every flag off; the weights are recomputed
	/// on the next IK pass anyway, so the flags are what carry over.
	/// </summary>
	public void RestoreIKState()
	{
		this.BodyWeight = this.m_savedIKState.BodyWeight;
		this.HeadWeight = this.m_savedIKState.HeadWeight;
		this.LeftElbowIK = this.m_savedIKState.LeftElbowIK;
		this.LeftHandIK = this.m_savedIKState.LeftHandIK;
		this.RightElbowIK = this.m_savedIKState.RightElbowIK;
		this.RightHandIK = this.m_savedIKState.RightHandIK;
		this.RightLegIk = this.m_savedIKState.RightLegIk;
		this.UseShootIk = this.m_savedIKState.UseShootIk;
	}
}
