using System.Collections.Generic;
using Telvano.SoccerCORE;
using Telvano.SS.AI;
using Telvano.SS.Ball;
using UnityEngine;

namespace Telvano.SS
{
    // The enemy goalkeeper: when a shot is launched it decides from the difficulty, its reach and its miss factor whether it saves it,
    // dives towards the point where the ball crosses its plane and catches the ball there (GoalkeeperCatch, the sequence fails).
    public class PorteroIA : MonoBehaviour
    {
        private const float MOVE_SPEED = 6f;
        private const float MINIGAME_SAVE_RANGE = 0.5f;
        private const float CATCH_FAIL_DELAY = 1f;

        // Chance (0..1) that the keeper misses a shot it could reach.
        public float FactorFallo;
        public float FactorFalloDefault;

        // How far (0..1) the keeper steps sideways towards the ball carrier.
        public float FactorPosicionamiento = 0.25f;

        // Where a bad shot goes instead of its target.
        public List<Transform> BadShoots = new List<Transform>();

        // The volume in front of the goal line where the keeper meets the ball.
        public Collider PlaneCollider;

        // What holds a caught ball, and the hand colliders a minigame save turns on.
        public Transform Hands;
        public List<Collider> HandsColliders = new List<Collider>();

        public bool GoalKeeperBallOwner { get; private set; }

        private bool m_enabled = true;
        private bool m_willSave;
        private bool m_penalty;
        private Vector3 m_home;
        private Vector3 m_moveTarget;

        public void Init()
        {
            m_home = transform.position;
            ResetStatus();
        }

        public void ResetStatus()
        {
            GoalKeeperBallOwner = false;
            m_willSave = false;
            m_penalty = false;
            m_moveTarget = m_home;
            transform.position = m_home;
            ConfigureHandsColliders(false);
        }

        public void EnableGoalkeeper()
        {
            SetActive(true);
        }

        public void DisableGoalkeeper()
        {
            SetActive(false);
        }

        private void SetActive(bool active)
        {
            m_enabled = active;
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
            {
                r.enabled = active;
            }
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                c.enabled = active;
            }
        }

        // Back to the goal, shifted towards the ball carrier by the positioning factor.
        public void RecuperarPosicion()
        {
            m_willSave = false;
            m_moveTarget = m_home;
            Agent carrier = AIManager.Instance.AgentWithBall;
            if (carrier != null && !m_penalty)
            {
                m_moveTarget.x = Mathf.Lerp(m_home.x, carrier.transform.position.x, FactorPosicionamiento * 0.25f);
            }
        }

        // A penalty: the keeper waits on the goal line.
        public void PenaltyAnims()
        {
            m_penalty = true;
            m_moveTarget = m_home;
        }

        // The player's shot: saved when the crossing point is within the keeper's reach for this difficulty and the miss factor spares it.
        public void ConfigureDifficulty(SoccerCore.SCSequenceDifficulty difficulty, ActionPoint actionPoint, int enemyTeamPower, float shootSkill, BallController.GoalShootType goalShoot)
        {
            if (actionPoint != null && actionPoint.ForceGoalkeeperDificulty != SoccerCore.SCSequenceDifficulty.NONE)
            {
                difficulty = actionPoint.ForceGoalkeeperDificulty;
            }

            Vector3 crossing = CrossingPoint(BallController.Instance.PathTargetPoint);
            float reach = Reach(difficulty) * (1f + SCPublicParams.Instance.POWER_GOALKEEPER_FACTOR * (Mathf.Clamp(enemyTeamPower, 0, 100) / 100f - shootSkill));
            if (goalShoot == BallController.GoalShootType.ACCURATE_SHOT)
            {
                reach *= 0.5f;
            }
            else if (goalShoot == BallController.GoalShootType.TOP_CORNER_SHOT && difficulty != SoccerCore.SCSequenceDifficulty.IMPOSSIBLE)
            {
                reach = 0f;
            }

            bool reachable = Vector3.Distance(m_home, crossing) <= reach;
            m_willSave = reachable && (difficulty == SoccerCore.SCSequenceDifficulty.IMPOSSIBLE || Random.value >= FactorFallo);
            m_moveTarget = m_willSave ? crossing : Vector3.MoveTowards(m_home, crossing, reach);
        }

        private static float Reach(SoccerCore.SCSequenceDifficulty difficulty)
        {
            switch (difficulty)
            {
                case SoccerCore.SCSequenceDifficulty.TUTORIAL:
                    return 0f;
                case SoccerCore.SCSequenceDifficulty.EASY:
                    return 1f;
                case SoccerCore.SCSequenceDifficulty.HARD:
                    return 2.6f;
                case SoccerCore.SCSequenceDifficulty.VERY_HARD:
                    return 3.4f;
                case SoccerCore.SCSequenceDifficulty.IMPOSSIBLE:
                    return float.MaxValue;
                default:
                    return 1.8f;
            }
        }

        // An automatic shot meant to score: the keeper dives to the wrong side.
        public void CalcularParadaErronea(Vector3 target)
        {
            m_willSave = false;
            Vector3 crossing = CrossingPoint(target);
            m_moveTarget = crossing;
            m_moveTarget.x = 2f * m_home.x - crossing.x;
        }

        // The goalkeeper minigame: the keeper dives where the player swiped and saves if the ball crosses there.
        public void CalcularParadaMinijuego(Vector3 target)
        {
            m_moveTarget = target;
            m_willSave = Vector3.Distance(target, CrossingPoint(BallController.Instance.PathTargetPoint)) <= MINIGAME_SAVE_RANGE;
        }

        // Seconds until the ball in flight reaches the point.
        public float CalcularTiempoParada(Vector3 target)
        {
            BallController ball = BallController.Instance;
            return Vector3.Distance(ball.CurrentBallPosition(), target) / Mathf.Max(ball.BallVelocity, 0.01f);
        }

        public void ConfigureHandsColliders(bool enable)
        {
            foreach (Collider c in HandsColliders)
            {
                c.enabled = enable;
            }
        }

        public void OnGoalEvent()
        {
            m_willSave = false;
        }

        private Vector3 CrossingPoint(Vector3 target)
        {
            return PlaneCollider != null ? PlaneCollider.ClosestPoint(target) : target;
        }

        void Update()
        {
            if (!m_enabled || GoalKeeperBallOwner)
            {
                return;
            }

            Vector3 target = m_moveTarget;
            target.y = transform.position.y;
            transform.position = Vector3.MoveTowards(transform.position, target, MOVE_SPEED * Time.deltaTime);

            BallController ball = BallController.Instance;
            BallMovementMode mode = ball != null ? ball.Ball.MovementMode : BallMovementMode.Init;
            if (m_willSave && (mode == BallMovementMode.Path || mode == BallMovementMode.Free) && PlaneCollider != null)
            {
                Vector3 ballPos = ball.CurrentBallPosition();
                if (Vector3.Distance(PlaneCollider.ClosestPoint(ballPos), ballPos) < 0.01f)
                {
                    Catch();
                }
            }
        }

        private void Catch()
        {
            m_willSave = false;
            GoalKeeperBallOwner = true;
            BallController.Instance.InitGoalKeeperAnimationMode(Hands != null ? Hands : transform);
            SCEvents.Notify(SCEvents.SCEventTypes.GoalkeeperCatch);
            ReplayMNG.Instance.StopRecordingAll();
            if (!SoccerCore.IsTraining)
            {
                SequenceMNG.Instance.SequenceFail(CATCH_FAIL_DELAY);
            }
        }
    }
}
