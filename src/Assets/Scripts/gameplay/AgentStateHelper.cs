/*
 * Captures an agent's animator parameters, layer-0 animation state, movement, flags and transform
 * into a value struct, and writes such a struct back so replays can rewind. The helper holds no
 * state of its own, so its single instance serves every agent. SetAgentState always restores the
 * flags first, then the animator and/or the transform part depending on the options given, and
 * finally sets collider radius and layer from the restored Wall flag. The animator parameter names
 * must match in both methods and in the animator controller.
 */
using Telvano;
using Telvano.SS.AI;
using UnityEngine;

public class AgentStateHelper
{
	/// <summary>
	/// TRANSFORM also covers target, look-at, status, shoot IK flags, action and control points and
	/// velocity, not only position and rotation.
	/// </summary>
	public enum RestoreType
	{
		TRANSFORM,
		ANIMATOR
	}

	/// <summary>
	/// Transforms and points are held as references, so a restore points the agent back at those
	/// same objects.
	/// </summary>
	[System.Serializable]
	public struct AgentState
	{
		public float DirectionX;
		public float DirectionZ;
		public float Velocity;
		public float Height;
		public int Anim;
		public float NormalizedTime;
		public bool RootMotion;
		public float AngleDiff;
		public float ShootPower;
		public float ShootHDir;
		public float ShootVDir;
		public bool Mirror;

		public Vector3 TargetPosition;
		public Vector3 Direction;
		public Transform LookAtTransform;
		public Vector3 LookAtPosition;
		public Agent.InterceptionMode CurrentInterceptionMode;
		public Agent.AgentStatus AgentStatus;
		public float TargetSpeed;
		public float CurrentSpeed;
		public Vector3 SpeedDir;
		public bool Wall;
		public bool WallShooting;
		public bool WallInProgress;
		public bool ImpossibleControl;
		public bool IHaveTheBall;
		public bool Shooting;
		public bool IsIntercepting;
		public bool LockRotation;

		public bool UseShootIk;
		public bool RightLegIk;

		public bool IgnoreAnimStopTimeEvent;
		public bool IsDesmarking;

		public Vector3 Position;
		public Quaternion Rotation;

		public ActionPoint CurrentActionPoint;
		public ActionPoint LastExecutedActionPoint;
		public ControlPoint CurrentControlPoint;
		public ControlPoint LastExecutedControlPoint;
		public Vector3? DesmarkPoint;
	}

	private static AgentStateHelper m_instance = new AgentStateHelper();
	public static AgentStateHelper Instance
	{
		get { return m_instance; }
	}


	/// <summary>
	/// Get the state of the agent to store in replaymng
	/// </summary>
	/// <param name="agent"></param>
	/// <returns></returns>
	public AgentState GetState(Agent agent)
	{
		AgentState state = new AgentState();
		// The agent must carry an Animator and an AgentIK, or the reads below throw.
		Animator m_animator = agent.GetComponent<Animator>();

		//Animator Info
		state.DirectionX = m_animator.GetFloat("Direction X");
		state.DirectionZ = m_animator.GetFloat("Direction Z");
		state.Velocity = m_animator.GetFloat("Velocity");
		state.Height = m_animator.GetFloat("Height");
		state.AngleDiff = m_animator.GetFloat("Angle");
		state.ShootPower = m_animator.GetFloat("ShootPower");
		state.ShootHDir = m_animator.GetFloat("ShootHDir");
		state.ShootVDir = m_animator.GetFloat("ShootVDir");
		state.Mirror = m_animator.GetBool("Mirror");
		state.RootMotion = m_animator.applyRootMotion;

		// During a transition the destination state and its time are stored, so a restore jumps
		// straight to where the blend was heading. Only layer 0 is recorded.
		if (m_animator.IsInTransition(0))
		{
			AnimatorStateInfo nextStateInfo = m_animator.GetNextAnimatorStateInfo(0);
			state.Anim = nextStateInfo.fullPathHash;
			state.NormalizedTime = nextStateInfo.normalizedTime;
		}
		else
		{
			AnimatorStateInfo animStateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
			state.Anim = animStateInfo.fullPathHash;
			state.NormalizedTime = m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		}

		//Agent Info
		state.TargetPosition = agent.TargetPosition;
		state.Direction = agent.Direction;
		state.LookAtPosition = agent.LookAtPosition;
		state.LookAtTransform = agent.LookAtTransform;
		state.TargetSpeed = agent.TargetSpeed;
		state.CurrentSpeed = agent.CurrentSpeed;
		state.SpeedDir = agent.CurrentSpeedDir;
		state.AgentStatus = agent.CurrentAgentStatus;
		state.Wall = agent.Wall;
		state.WallShooting = agent.WallShooting;
		state.ImpossibleControl = agent.ImpossibleControl;
		state.IHaveTheBall = agent.IHaveTheBall;
		state.WallInProgress = agent.WallInProgress;
		state.Shooting = agent.Shooting;
		state.IsIntercepting = agent.IsIntercepting;
		state.CurrentInterceptionMode = agent.CurrentInterceptionMode;
		state.LockRotation = agent.LockRotation;
		// Only the shoot IK flags are recorded; hand and elbow IK are not part of this state.
		state.UseShootIk = agent.GetComponent<AgentIK>().UseShootIk;
		state.RightLegIk = agent.GetComponent<AgentIK>().RightLegIk;
		state.IgnoreAnimStopTimeEvent = agent.IgnoreAnimStopTimeEvent;
		state.IsDesmarking = agent.IsDesmarking;
		state.Position = agent.transform.position;
		state.Rotation = agent.transform.rotation;
		state.CurrentActionPoint = agent.CurrentActionPoint;
		state.LastExecutedActionPoint = agent.LastExecutedActionPoint;
		state.CurrentControlPoint = agent.CurrentControlPoint;
		state.LastExecutedControlPoint = agent.LastExecutedControlPoint;
		state.DesmarkPoint = agent.DesmarkPoint;

		return state;
	}

	/// <summary>
	/// Modify the state of the agent, options give the posibility to wich restore
	/// </summary>
	/// <param name="agent"></param>
	/// <param name="state"></param>
	/// <param name="options"></param>
	public void SetAgentState(Agent agent, AgentState state, params RestoreType[] options)
	{
		bool restoreAnimator = false;
		bool restoreTransform = false;

		//Members that have to be resored always
		agent.IHaveTheBall = state.IHaveTheBall;
		agent.Shooting = state.Shooting;
		agent.IsIntercepting = state.IsIntercepting;
		agent.Wall = state.Wall;
		agent.WallShooting = state.WallShooting;
		agent.WallInProgress = state.WallInProgress;
		agent.ImpossibleControl = state.ImpossibleControl;
		agent.CurrentInterceptionMode = state.CurrentInterceptionMode;
		agent.LockRotation = state.LockRotation;
		agent.IgnoreAnimStopTimeEvent = state.IgnoreAnimStopTimeEvent;
		agent.IsDesmarking= state.IsDesmarking;

		// No options means both parts: SetAgentState(a, s) restores everything, while
		// SetAgentState(a, s, RestoreType.ANIMATOR) skips the transform section. Repeated options
		// change nothing.
		if (options.Length == 0)
		{
			restoreAnimator = restoreTransform = true;
		}
		else
		{
			foreach (RestoreType option in options)
			{
				switch (option)
				{
					case RestoreType.ANIMATOR:
					restoreAnimator = true;
					break;
					case RestoreType.TRANSFORM:
					restoreTransform = true;
					break;
					default:
					break;
				}
			}
		}


		//Animator info
		Animator m_animator = agent.GetComponent<Animator>();
		if (restoreAnimator)
		{

			m_animator.SetFloat("Direction X", state.DirectionX);
			m_animator.SetFloat("Direction Z", state.DirectionZ);
			// Debug output only; it does not affect the restore.
			if(agent.LogEnabled)
			{
					Debug.LogError("state.Velocity:" + state.Velocity);
			}
			m_animator.SetFloat("Velocity", state.Velocity);
			m_animator.SetFloat("Height", state.Height);
			m_animator.SetFloat("Angle", state.AngleDiff);
			m_animator.SetFloat("ShootPower", state.ShootPower);
			m_animator.SetFloat("ShootHDir", state.ShootHDir);
			m_animator.SetFloat("ShootVDir", state.ShootVDir);
			m_animator.SetBool("Mirror", state.Mirror);
			// Parameters are set before Play, which jumps by full path hash on layer 0 to the
			// saved normalized time without blending.
			m_animator.Play(state.Anim, 0, state.NormalizedTime);
			m_animator.applyRootMotion = state.RootMotion;
		}

		//Agent info
		if (restoreTransform)
		{
			agent.TargetPosition = state.TargetPosition;
			agent.LookAtPosition = state.LookAtPosition;
			agent.LookAtTransform = state.LookAtTransform;



			// The overload follows what was saved; a destroyed transform compares equal to null in
			// Unity, so the position is used instead.
			if (state.LookAtTransform != null)
			{
				agent.Move(state.TargetPosition, state.LookAtTransform, state.TargetSpeed, true);
			}
			else
			{
				agent.Move(state.TargetPosition, state.LookAtPosition, state.TargetSpeed, true);
			}

			agent.CurrentAgentStatus = state.AgentStatus;
			agent.GetComponent<AgentIK>().UseShootIk = state.UseShootIk;
			agent.GetComponent<AgentIK>().RightLegIk = state.RightLegIk;
			// These writes come after Move, so they win over any change Move makes to the same
			// values.
			agent.transform.position = state.Position;
			agent.transform.rotation = state.Rotation;
			agent.CurrentActionPoint = state.CurrentActionPoint;
			agent.LastExecutedActionPoint = state.LastExecutedActionPoint;
			agent.CurrentControlPoint = state.CurrentControlPoint;
			agent.LastExecutedControlPoint = state.LastExecutedControlPoint;
			agent.DesmarkPoint = state.DesmarkPoint;
			agent.RestoreVelocityAfterRewind(state.CurrentSpeed, state.SpeedDir, state.TargetSpeed);
		}

		// Uses the Wall flag just restored: a wall agent gets radius 0.25 and the ball-interaction
		// layer, while any other gets 0.5, the agent layer and WallShooting forced false even if
		// it was saved true.
		if (agent.Wall)
		{
			agent.GetComponent<CapsuleCollider>().radius = 0.25f;
			agent.gameObject.layer = LayerMask.NameToLayer(TAGS.LAYER_INTERACT_BALL);
		}
		else
		{
			agent.WallShooting = false;
			agent.GetComponent<CapsuleCollider>().radius = 0.5f;
			agent.gameObject.layer = LayerMask.NameToLayer(TAGS.LAYER_AGENT);
		}


	}






}
