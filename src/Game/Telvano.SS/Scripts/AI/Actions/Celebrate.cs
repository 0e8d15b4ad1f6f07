/*
 * Drives an agent's behaviour after a goal. OnUpdate runs every tick: the scorer
 * (AIManager.LastAgentWithBall) runs to its CelebrationTarget, and teammates move to a point
 * beside the scorer. Once either is close enough, it starts Animate and returns Success, while
 * defenders skip moving and start a rage animation at once. Animate picks a CelebrationVariation,
 * fires the Celebration or Rage trigger only once, and hands the body over to root motion.
 * m_animationStarted links the two methods, and the static GoalerGoingBack flag is shared by every
 * instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using Telvano.SS.Ball;

namespace Telvano.SS.AI
{
	[BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
	[BehaviorDesigner.Runtime.Tasks.TaskDescription("Goes to a celebration goal and celebrates.")]
	public class Celebrate : SSAction
	{
        // Goalers celebrate with one of the following indices
        private static readonly int[] GOALER_VARIATIONS = new int[] { 2, 4, 5, 8, 9, 10, 15 };
        // Non-goalers will use one of the following celebration animations
        private static readonly int[] NON_GOALER_VARIATIONS = new int[] { 1, 3, 6, 7, 11, 12, 13, 14 };

        /// <summary>
        /// The scorer keeps running until it is within 1.5 units of its CelebrationTarget, then
        /// animates.
        /// </summary>
        private const float GOALER_ANIMATION_DISTANCE = 1.5f;
        private const float GOALER_RUN_SPEED = 5f;
        /// <summary>
        /// Width of the random sideways offset around the scorer: 8 gives offsets from -4 to 4
        /// along the scorer's right axis.
        /// </summary>
        private const float FOLLOW_OFFSET_DISTANCE = 8f;
        private const float MAX_TARGET_DISTANCE_OFFSET = 2f;
        private const float MIN_TARGET_DISTANCE = 4f;
        /// <summary>
        /// Teammates start their animation once within 4 units of their own CelebrationTarget.
        /// </summary>
        private const float CELEBRATION_ANIMATION_DISTANCE = 4f;
        /// <summary>
        /// Run speed when a teammate is farther from its CelebrationTarget than the scorer is from
        /// that same target, otherwise walk speed.
        /// </summary>
        private const float NON_GOALER_RUN_SPEED = 4f;
        private const float NON_GOALER_WALK_SPEED = 1f;

        /// <summary>
        /// Static, so one value is seen by every Celebrate instance; while true, teammates skip the
        /// approach and animate where they stand.
        /// </summary>
        public static bool GoalerGoingBack = false;
        private static List<Vector3> s_celebrationPoints;

        /// <summary>
        /// Set once by Animate; it blocks further Move calls and trigger firing, and lets OnUpdate
        /// return Success.
        /// </summary>
        private bool m_animationStarted = false;
        /// <summary>
        /// Nullable so it is rolled only once per instance, keeping each teammate at a stable side
        /// of the scorer.
        /// </summary>
        private float? m_followOffset = null;
        private float? m_targetDistance = null;

        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if (!m_agent)
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;

            m_agent.EnableIK(false);

            // Defenders (Defensa) never move here: they start the rage animation and succeed on
            // the first tick.
            if (m_agent.AgentType == SCTypes.AgentType.Defensa)
            {
                m_agent.StartCoroutine(Animate(true));
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
            }

            if (m_agent.Celebrating)
            {
                if (m_agent == AIManager.Instance.LastAgentWithBall)
                {
                    if (Vector3.Distance(m_agent.CelebrationTarget, m_agent.transform.position) > GOALER_ANIMATION_DISTANCE)
                    {
                        if (!m_animationStarted)
                        {
                            // The mass is squared, so a maximum of 3 becomes 9.
                            m_agent.RigidBody.mass = SCPublicParams.Instance.AGENT_MAX_MASS * SCPublicParams.Instance.AGENT_MAX_MASS;
                            m_agent.Move(
                                    m_agent.CelebrationTarget,
                                    m_agent.CelebrationTarget,
                                    GOALER_RUN_SPEED,
                                    true
                            );
                        }
                    }
                    else
                    {
                        m_agent.StartCoroutine(Animate());
                        return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
                    }

                    // Reached only while the scorer is still farther than 1.5 units from its
                    // target.
                    GoalerGoingBack = false;
                }
                else
                {
                    if (!m_followOffset.HasValue)
                    {
                        // For example Random.value 0.25 gives 8 * 0.25 - 4 = -2, two units to the
                        // scorer's left.
                        m_followOffset = (FOLLOW_OFFSET_DISTANCE * Random.value - FOLLOW_OFFSET_DISTANCE / 2f);
                    }

                    if (!m_targetDistance.HasValue)
                    {
                        m_targetDistance = (Random.value * MAX_TARGET_DISTANCE_OFFSET + MIN_TARGET_DISTANCE);
                    }

                    // Recomputed every tick from the scorer's current position and facing, so the
                    // target follows the scorer.
                    Vector3 followTarget = AIManager.Instance.LastAgentWithBall.transform.position + AIManager.Instance.LastAgentWithBall.transform.right * m_followOffset.Value;

                    // Teammates will approach the goaler. Once they are near enough they must do the corresponding celebration animation
                    if (!GoalerGoingBack && Vector3.Distance(m_agent.CelebrationTarget, m_agent.transform.position) > CELEBRATION_ANIMATION_DISTANCE)
                    {
                        // Example: a teammate 10 units from its CelebrationTarget while the scorer
                        // is 6 units from it runs at 4; otherwise it walks at 1.
                        if (!m_animationStarted && Vector3.Distance(m_agent.CelebrationTarget, m_agent.transform.position) > Vector3.Distance(m_agent.CelebrationTarget, AIManager.Instance.LastAgentWithBall.transform.position))
                        {
                            m_agent.Move(
                                    followTarget,
                                    AIManager.Instance.LastAgentWithBall.transform.position,
                                    NON_GOALER_RUN_SPEED,
                                    true
                            );
                        }
                        else if (!m_animationStarted)
                        {
                            m_agent.Move(
                                followTarget,
                                AIManager.Instance.LastAgentWithBall.transform.position,
                                NON_GOALER_WALK_SPEED,
                                true
                            );
                        }
                    }
                    else
                    {
                        // Reached when GoalerGoingBack is set or the teammate is within 4 units of
                        // its CelebrationTarget.
                        m_agent.StartCoroutine(Animate());
                        return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
                    }
                }
            }
            else
            {
                // Agents not flagged as Celebrating animate in place without moving.
                m_agent.StartCoroutine(Animate());
            }

            // StartCoroutine runs Animate up to its first yield at once, so any path that started
            // it this tick already sees m_animationStarted as true here.
            if( !m_animationStarted )
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
            
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }


        /// <summary>
        /// With rage true it plays the Rage trigger and a variation from 1 to 7; otherwise it uses
        /// the goaler or non-goaler table.
        /// </summary>
        private IEnumerator Animate(bool rage = false)
        {
            m_agent.SetSpeed(0f);

            if (!rage)
            {
                int variation;
                if (m_agent == AIManager.Instance.LastAgentWithBall)
                {
                    // Random.Range with ints excludes the upper bound, so any of the seven entries
                    // can be picked.
                    variation = GOALER_VARIATIONS[Random.Range(0, GOALER_VARIATIONS.Length)];
                }
                else
                {
                    variation = NON_GOALER_VARIATIONS[Random.Range(0, NON_GOALER_VARIATIONS.Length)];
                }
                m_agent.Animator.SetInteger("CelebrationVariation", variation);
            }
            else
            {
                // Gives a variation from 1 to 7, since the upper bound 8 is excluded.
                m_agent.Animator.SetInteger("CelebrationVariation", Random.Range(1, 8));
            }

            // Triggers fire only on the first call, but later calls still rewrite
            // CelebrationVariation.
            if (!m_animationStarted && !rage)
            {
                m_agent.Animator.SetTrigger("Celebration");
            }
            else if (!m_animationStarted)
            {
                m_agent.Animator.SetTrigger("Rage");
            }

            if (!m_animationStarted)
            {
                m_animationStarted = true;
                m_agent.GetComponent<Collider>().enabled = false;
                m_agent.RigidBody.isKinematic = true;
            }

            m_agent.Animator.applyRootMotion = true;
            m_agent.SetAgentState(Agent.AgentStatus.CELEBRATING);

            // All work is done before this single yield, so the coroutine ends on the next frame.
            yield return null;
        }
    }
}
