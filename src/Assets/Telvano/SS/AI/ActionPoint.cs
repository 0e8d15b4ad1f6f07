/*
 * Defines a trigger volume that carries shooting, passing, camera, marking and minigame settings
 * for one spot on the pitch, and loads or saves them as JSON. When an agent enters the trigger it
 * becomes that agent's current action point, and it is cleared on exit unless the agent is
 * controlling or shooting. ApplyConfig copies the settings into the BallController singleton.
 * Where an Apply flag is off, it uses the matching SCPublicParams default instead. Awake must run
 * before the look-at properties or ApplyConfig are used, because it resolves the child transforms
 * by name. GetJson and SetupFromJson turn every setting, including agent and desmark references as
 * Ids, into string fields and back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Telvano.Debugging;
using Telvano.SoccerCORE;
using Telvano.SS.Ball;
using SimpleJSON;
using static Telvano.SoccerCORE.SoccerCore;
using UnityEngine.Assertions;
using UnityEngine;
using static SequenceMNG;

namespace Telvano.SS.AI
{
    /// <summary>
    /// MonoBehaviour Script to use in the ActionPoint GameObject. Contains public vars to edit the ball shooting Line.
    /// Line part is configurable by external file
    /// </summary>
    public class ActionPoint : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Shots: PENALTY =5 ; FREEKICK = 2, CORNER = 4, DEFAULT = 0, CROSSING_PASS = 1;
        /// </summary>
        public ShotType ShootType;
        /// <summary>
        /// True for FREEKICK, FREEKICK_PASS, CORNER, PENALTY and TRAINING_SPECIAL, and false only
        /// for DEFAULT and CROSSING_PASS.
        /// </summary>
        public bool IsSpecialShoot { get { return ShootType != ShotType.DEFAULT && ShootType != ShotType.CROSSING_PASS; }  }
        /// <summary>
        /// Shooting Leg: RIGHT = 1, LEFT = 2 (limits position and shoot Swipe Director)
        /// </summary>
        [Tooltip("Leg used to shoot.")] public ShootingLeg Leg;
        /// <summary>
        /// Stored in JSON as its integer value (DEFAULT 0, RIGHT 1, LEFT 2), so reordering members
        /// changes what saved data means. When the key is missing, SetupFromJson uses RIGHT.
        /// </summary>
        public enum ShootingLeg
        {
            DEFAULT,
            RIGHT,
            LEFT
        }
        /// <summary>
        /// Saved as its integer value through (int)ShootType and read back by casting, so saved
        /// files depend on this member order. A missing ShootType key loads as 0, which is DEFAULT.
        /// </summary>
        public enum ShotType
        {
            DEFAULT,
            CROSSING_PASS,
            FREEKICK,
            FREEKICK_PASS,
            CORNER,
            PENALTY,
            TRAINING_SPECIAL,
        }


        /// <summary>
        /// ApplyConfig copies AllowShoot and AllowPass to BallController. Turning AllowPass off
        /// also points both look-at properties at the goal centre.
        /// </summary>
        [Header("--Main Settings--")] public bool AllowShoot = true;
        public bool AllowPass = true;
        /// <summary>
        /// Only saved and loaded in this class. A missing key loads as true.
        /// </summary>
        public bool AllowInterceptionKick = true;

        /// <summary>
        /// When set, ApplyConfig pushes the AutoplayShootPoint child's world position as the forced
        /// swipe target. Otherwise it clears the target to null.
        /// </summary>
        public bool ForceSwipeTarget;
        
        [Header("--Shoot / Pass Configuration--")]        
        public bool ApplyMinDistance;
        /// <summary>
        /// Used only when ApplyMinDistance is set. Otherwise ApplyConfig writes
        /// SHOOTZONE_MIN_DEFAULT_DIST, so editing this value alone has no effect.
        /// </summary>
        [Range(0, 100)] public float MinDistance = 15;
        public bool ApplyMaxDistance;
        /// <summary>
        /// Used only when ApplyMaxDistance is set. In that case SHOOTZONE_MAX_DEFAULT_DIST is
        /// replaced, so with the flag off the 15 here is ignored. SetupFromJson uses 32 when the
        /// key is absent.
        /// </summary>
        [Range(0, 100)] public float MaxDistance = 15;
        public bool ApplyMaxLowPassDistance;
        /// <summary>
        /// Replaces SHOOTZONE_MAX_DEFAULT_LOWPASS_DIST only while ApplyMaxLowPassDistance is true.
        /// </summary>
        [Range(0, 100)] public float MaxLowPassDistance = 25;
        public bool ApplyAngle;
        /// <summary>
        /// Becomes BallController.ShootZoneAngle only with ApplyAngle on. A missing JSON key loads
        /// SHOOTZONE_DEFUALT_ANGLE here.
        /// </summary>
        public float Angle = 80;
        public bool ApplyMaxLowShootDistance;
        /// <summary>
        /// Replaces MAX_LOW_SHOOT_DISTANCE in ApplyConfig only while ApplyMaxLowShootDistance is
        /// true.
        /// </summary>
        public float MaxLowShootDistance = 25;

        /// <summary>
        /// Written to and read from JSON under the key PassShootBlend rather than its field name.
        /// </summary>
        [Header("--Pass power--")]
        [Tooltip("0: Short pass - 1: Long pass")]
        [Range(0, 1)] public float PassPower = 0f;

        /// <summary>
        /// Set by SetupFromJson, or by GetJson when called with an id of 0 or more. The default
        /// argument of -1 keeps the current value.
        /// </summary>
        internal int Id;

        /// <summary>
        /// The agents averaged by CameraLookAtPosition. Each is saved as its agent Id and resolved
        /// through SequenceMNG on load.
        /// </summary>
        [Header("--Must be visible Agents--")]
        public Agent[] MustBeVisibleAgents;
        /// <summary>
        /// Lerp factor in CameraLookAtPosition: 0 keeps the camera on CameraLookAt, and 1 moves it
        /// fully to the agents' average. Loads as 0.33 when the weight key is empty.
        /// </summary>
        public float MustBeVisibleWeight = 0.33f;

        /// <summary>
        /// Each node pairs an agent with a point it is sent to by NotifyDesmarkingAgents.
        /// </summary>
        [Header("--Agents desmarking--")]
        public List<DesmarkingNode> DesmarkAgents;

        /// <summary>
        /// Applied by NotifyMarkingAgents. An entry with a null MarkedAgent is saved as an empty
        /// MarkedId and loads back as null.
        /// </summary>
        [Header("--Marking Setup--")]
        public List<AgentMarking> MarkingSetup;

        [Header("--Autoplay Config--")]
        public bool AutoplayLowSoot;
        /// <summary>
        /// Saved and loaded with invariant culture. A missing key loads as 0.
        /// </summary>
        public float AutoPlayEffectDirection;
        /// <summary>
        /// The field starts at 1, but SetupFromJson sets 0 when the key is absent.
        /// </summary>
        public float AutoPlayEffectMaxDist = 1f;

        /// <summary>
        /// Written to JSON only when not NONE. A missing key loads back as NONE.
        /// </summary>
        [Header("--Goalkeeper Dificulty--")]
        public SCSequenceDifficulty ForceGoalkeeperDificulty;
        
        /// <summary>
        /// Object to point the player rotation distribution allocated in the child
        /// </summary>
        public Transform PlayerLookAt
        {
            // Resolved from the PlayerLookAt child in Awake. ApplyConfig replaces it with the goal
            // centre when passing is disabled.
            get;
            private set;
        }

        [Header("--Player Configuration--")]
        public bool ApplyPlayerLookAt = true;

        /// <summary>
        /// Objet to point the camera rotation (only vertical) allocated in the child
        /// </summary>
        public Transform CameraLookAt { get; private set; }

        /// <summary>
        /// Moves the camera target toward the must-be-visible agents, leaving out the one holding
        /// the ball. For example, with CameraLookAt at (0,0,0), two agents at (10,0,0) and (20,0,0)
        /// and weight 0.33, the average is (15,0,0) and the result is (4.95,0,0).
        /// </summary>
        public Vector3 CameraLookAtPosition
        {
            get
            {
                Vector3 sum = Vector3.zero;
                int counter = 0;
                for(int i = 0; i < MustBeVisibleAgents.Length; i++)
                {
                    if(MustBeVisibleAgents[i] != AIManager.Instance.AgentWithBall)
                    {
                        sum += MustBeVisibleAgents[i].transform.position;
                        counter++;
                    }
                }

                // With no agents counted (empty array, or every listed agent has the ball), the
                // average is CameraLookAt itself, so the Lerp returns CameraLookAt.position
                // unchanged.
                if(counter > 0)
                    sum = sum / counter;
                else
                    sum = CameraLookAt.position;

                return Vector3.Lerp(CameraLookAt.position, sum, MustBeVisibleWeight);
            }
        }

        /// <summary>
        /// Position where autoplay has to point the ball while shooting
        /// </summary>
        public Transform AutoplayShootPoint { get; private set; }
        
        /// <summary>
        /// A struct, so SetupFromJson fills each array slot through its index rather than through a
        /// copy.
        /// </summary>
        [Serializable]
        public struct AgentMarking
        {
            public Agent MarkingAgent;
            public Agent MarkedAgent;
        }
        #endregion

        #region MONOBEHAVIOR
        /// <summary>
        /// Child names must match exactly. Transform.Find returns null for a missing child, and the
        /// later uses of these properties would then fail.
        /// </summary>
        void Awake()
        {
            PlayerLookAt = transform.Find("PlayerLookAt");
            CameraLookAt = transform.Find("CameraLookAt");
            AutoplayShootPoint = transform.Find("AutoplayShootPoint");
        }

        /// <summary>
        /// Caches the MinigameController once. NotifyMinigame does nothing when none was found
        /// here.
        /// </summary>
        void Start()
        {
            m_minigame = GetComponent<MinigameController>();
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Reads each desmark object's position at call time, so moving the point before this call
        /// changes where the agent is sent.
        /// </summary>
        public void NotifyDesmarkingAgents()
        {
            foreach (DesmarkingNode agentDesmarkingNode in DesmarkAgents)
            {
                agentDesmarkingNode.DesmarkAgent.SetDesmarking(agentDesmarkingNode.DesmarkGameObject.transform
                    .position);
            }
        }

        /// <summary>
        /// Delegates to the minigame cached in Start. Without one, the agent is not passed
        /// anywhere.
        /// </summary>
        public void NotifyMinigame(Agent agent)
        {
            if (m_minigame)
            {
                m_minigame.ExecuteMinigame(agent);
            }
        }

        /// <summary>
        /// Overwrites each marking agent's target. A null MarkedAgent clears that agent's marking
        /// target.
        /// </summary>
        public void NotifyMarkingAgents()
        {
            foreach (var agentMarking in MarkingSetup)
            {
                agentMarking.MarkingAgent.AgentToMark = agentMarking.MarkedAgent;
            }
        }

        /// <summary>
        /// Each entering agent overwrites its current action point, so with overlapping triggers
        /// the last one entered is kept.
        /// </summary>
        private void OnTriggerEnter(Collider collider)
        {
            if (collider.CompareTag("TAG_AGENT"))
            {
                if (collider.GetComponent<Agent>() != null)
                    collider.GetComponent<Agent>().SetCurrentActionPoint(this);
            }
        }

        /// <summary>
        /// The point is kept while the agent is controlling or shooting, so leaving the volume
        /// mid-action does not drop its settings.
        /// </summary>
        private void OnTriggerExit(Collider collider)
        {
            if (collider.CompareTag("TAG_AGENT"))
            {
                if (!collider.GetComponent<Agent>().IsControlling && !collider.GetComponent<Agent>().Shooting)
                {
                    collider.GetComponent<Agent>().SetCurrentActionPoint(null);
                }
            }
        }

        /// <summary>
        /// Writes into the BallController singleton, so these values stay in force until another
        /// action point calls ApplyConfig. Each Apply flag picks this point's value or the global
        /// default independently.
        /// </summary>
        public void ApplyConfig()
        {
            Debugger.Log("TMP", "APPLY ActionPoint", null);


            BallController.Instance.AllowShoot = AllowShoot;
            BallController.Instance.AllowPass = AllowPass;

            // This reassignment persists, so after it CameraLookAtPosition lerps from the goal
            // centre rather than from the CameraLookAt child.
            if (AllowPass == false)
            {
                Transform lookAt = AIManager.Instance.GoalCenterReference;
                PlayerLookAt = lookAt;
                CameraLookAt = lookAt;
            }


            if(ApplyMaxLowPassDistance)
                BallController.Instance.MaxLowPassDistance = MaxLowPassDistance;
            else
                BallController.Instance.MaxLowPassDistance = SCPublicParams.Instance.SHOOTZONE_MAX_DEFAULT_LOWPASS_DIST;

             if(ApplyMaxLowShootDistance)
                BallController.Instance.MaxLowShootDistance = MaxLowShootDistance;            
            else
                BallController.Instance.MaxLowShootDistance = SCPublicParams.Instance.MAX_LOW_SHOOT_DISTANCE;            

            if(ApplyMinDistance)
                BallController.Instance.MinShootZoneDistance = MinDistance;
            else
                BallController.Instance.MinShootZoneDistance = SCPublicParams.Instance.SHOOTZONE_MIN_DEFAULT_DIST;

            if(ApplyMaxDistance)
                BallController.Instance.MaxShootZoneDistance = MaxDistance;
            else
                BallController.Instance.MaxShootZoneDistance = SCPublicParams.Instance.SHOOTZONE_MAX_DEFAULT_DIST;

            if(ApplyAngle)
                BallController.Instance.ShootZoneAngle = Angle;
            else
                BallController.Instance.ShootZoneAngle = SCPublicParams.Instance.SHOOTZONE_DEFUALT_ANGLE;

            // Reads the child's world position once at apply time. Moving the child later does not
            // update the target.
            if(ForceSwipeTarget)
                BallController.Instance.ForceSwipeTarget = AutoplayShootPoint.transform.position;
            else
                BallController.Instance.ForceSwipeTarget = null;

        }

        /// <summary>
        /// Every value is stored as a string. Floats use the invariant culture so the decimal
        /// separator is the same on any locale, and SetupFromJson parses them back the same way.
        /// </summary>
        public JSONClass GetJson(int id = -1)
        {
            if (id >= 0)
                Id = id;

            JSONClass jsonActionPoint = new JSONClass();

            jsonActionPoint.Add("position", transform.position.ToString());
            jsonActionPoint.Add("size", GetComponent<BoxCollider>().size.ToString());
            jsonActionPoint.Add("Id", Id + string.Empty);
            // The children are looked up by name rather than through the properties, so their
            // local positions are saved even after ApplyConfig has pointed the properties at the
            // goal centre.
            jsonActionPoint.Add("PlayerLookAt", transform.Find("PlayerLookAt").localPosition.ToString());
            jsonActionPoint.Add("CameraLookAt", transform.Find("CameraLookAt").localPosition.ToString());
            jsonActionPoint.Add("AutoplayShootPoint", transform.Find("AutoplayShootPoint").localPosition.ToString());

            jsonActionPoint.Add("AllowShoot", AllowShoot.ToString());
            jsonActionPoint.Add("AllowPass", AllowPass.ToString());
            jsonActionPoint.Add("AllowInterceptionKick", AllowInterceptionKick.ToString());
            jsonActionPoint.Add("ForceSwipeTarget", ForceSwipeTarget.ToString());
            
            // Enums are written as integers, matching the integer casts in SetupFromJson.
            jsonActionPoint.Add("ShootType", ((int)ShootType).ToString());
            jsonActionPoint.Add("ShootingLeg", ((int)Leg).ToString());

            jsonActionPoint.Add("ApplyPlayerLookAt", ApplyPlayerLookAt.ToString());
            jsonActionPoint.Add("ApplyMaxLowShootDistance", ApplyMaxLowShootDistance.ToString());
            jsonActionPoint.Add("MaxLowShootDistance", MaxLowShootDistance.ToString(CultureInfo.InvariantCulture));
            jsonActionPoint.Add("ApplyMinDistance", ApplyMinDistance.ToString());
            jsonActionPoint.Add("MinDistance", MinDistance.ToString(CultureInfo.InvariantCulture));
            jsonActionPoint.Add("ApplyMaxLowPassDistance", ApplyMaxLowPassDistance.ToString());
            jsonActionPoint.Add("MaxLowPassDistance", MaxLowPassDistance.ToString(CultureInfo.InvariantCulture));
            jsonActionPoint.Add("ApplyMaxDistance", ApplyMaxDistance.ToString());
            jsonActionPoint.Add("MaxDistance", MaxDistance.ToString(CultureInfo.InvariantCulture));
            jsonActionPoint.Add("ApplyAngle", ApplyAngle.ToString());
            jsonActionPoint.Add("Angle", Angle.ToString(CultureInfo.InvariantCulture));
           
            jsonActionPoint.Add("PassShootBlend", PassPower.ToString(CultureInfo.InvariantCulture));
            
            jsonActionPoint.Add("AutoplayLowSoot", AutoplayLowSoot.ToString());
            jsonActionPoint.Add("AutoPlayEffectDirection", AutoPlayEffectDirection.ToString(CultureInfo.InvariantCulture));
            jsonActionPoint.Add("AutoPlayEffectMaxDist", AutoPlayEffectMaxDist.ToString(CultureInfo.InvariantCulture));

            // A null MustBeVisibleAgents array still yields an empty JSON array, so the key is
            // always present.
            JSONArray mustBeVisibleAgentsArray = new JSONArray();
            if (MustBeVisibleAgents != null)
            {
                foreach (Agent mustBeVisibleAgent in MustBeVisibleAgents)
                {
                    JSONClass agent = new JSONClass();
                    agent.Add("AgentId", mustBeVisibleAgent.Id.ToString());
                    mustBeVisibleAgentsArray.Add(agent);
                }
            }

            jsonActionPoint.Add("MustBeVisibleAgents", mustBeVisibleAgentsArray);
            jsonActionPoint.Add("MustBeVisibleAgentsWeight", MustBeVisibleWeight.ToString(CultureInfo.InvariantCulture));

            // Agents and desmark points are saved only by their Id components and resolved through
            // SequenceMNG on load.
            JSONArray jsonDesmarkingAgentsArray = new JSONArray();
            if (DesmarkAgents != null)
            {
                foreach (DesmarkingNode desmarkingNode in DesmarkAgents)
                {
                    JSONClass desmarkingNodeObject = new JSONClass();
                    desmarkingNodeObject.Add("AgentId",
                        desmarkingNode.DesmarkAgent.GetComponent<Agent>().Id.ToString());
                    desmarkingNodeObject.Add("DesmarkPointId",
                        desmarkingNode.DesmarkGameObject.GetComponent<DesmarkPoint>().Id.ToString());

                    jsonDesmarkingAgentsArray.Add(desmarkingNodeObject);
                }
            }

            jsonActionPoint.Add("DesmarkingAgents", jsonDesmarkingAgentsArray);

            JSONArray jsonMarkingArray = new JSONArray();
            if (MarkingSetup != null)
            {
                foreach (AgentMarking agentMarking in MarkingSetup)
                {
                    JSONClass agentMarkingObject = new JSONClass();
                    // An empty string stands for no marked agent. SetupFromJson checks for it
                    // before resolving an Id.
                    string markedId;
                    if (agentMarking.MarkedAgent != null) markedId = agentMarking.MarkedAgent.Id.ToString();
                    else markedId = string.Empty;

                    agentMarkingObject.Add("MarkingId", agentMarking.MarkingAgent.Id.ToString());
                    agentMarkingObject.Add("MarkedId", markedId);

                    jsonMarkingArray.Add(agentMarkingObject);
                }
            }

            jsonActionPoint.Add("MarkingSetup", jsonMarkingArray);

            jsonActionPoint.Add("AutoplayLowSoot", AutoplayLowSoot.ToString());

            // The minigame type is always written, as None when there is no controller. Only
            // FightRun adds extra fields.
            var minigameController = GetComponent<MinigameController>();
            if (minigameController != null)
            {
                jsonActionPoint.Add("MinigameType", minigameController.Minigame.ToString());
                switch (minigameController.Minigame)
                {
                    case MinigameController.MinigameType.FightRun:
                        jsonActionPoint.Add("MiniGameDefender", minigameController.Defender.GetComponent<Agent>().Id.ToString());
                        jsonActionPoint.Add("FightVictoryType", minigameController.FightVictoryType.ToString());
                        jsonActionPoint.Add("MinigameTestingMode", minigameController.MinigameTestingMode.ToString());
                        jsonActionPoint.Add("MiniGameFightAttackerStat", minigameController.AttackerStat.ToString(CultureInfo.InvariantCulture));
                        jsonActionPoint.Add("MiniGameFightDefenderStat", minigameController.DefenderStat.ToString(CultureInfo.InvariantCulture));
                        jsonActionPoint.Add("MiniGameFightMinLimit", minigameController.MinLimit.ToString(CultureInfo.InvariantCulture));
                        jsonActionPoint.Add("MiniGameFightMaxLimit", minigameController.MaxLimit.ToString(CultureInfo.InvariantCulture));
                        break;
                    case MinigameController.MinigameType.Goalkeeper:
                        break;
                    default:
                        break;
                }
            }
            else
            {
                jsonActionPoint.Add("MinigameType", MinigameController.MinigameType.None.ToString());
            }

            if(ForceGoalkeeperDificulty  != SoccerCore.SCSequenceDifficulty.NONE)
                jsonActionPoint.Add("ForceGoalKeeperDificulty", ((int)ForceGoalkeeperDificulty).ToString());

            return jsonActionPoint;
        }

        /// <summary>
        /// AllowShoot, ApplyMaxLowShootDistance, MaxLowShootDistance, ApplyMaxLowPassDistance,
        /// MaxLowPassDistance, position, size, Id and both look-at positions are parsed without a
        /// presence check. They must be present and well-formed, or the method throws before the
        /// fields after them are set.
        /// </summary>
        public void SetupFromJson(JSONClass jsonActionPoint)
        {
            transform.position = ParseVector3(jsonActionPoint["position"]);
            GetComponent<BoxCollider>().size = ParseVector3(jsonActionPoint["size"]);
            Id = int.Parse(jsonActionPoint["Id"]);
            transform.Find("PlayerLookAt").localPosition = SequenceMNG.ParseVector3(jsonActionPoint["PlayerLookAt"]);
            transform.Find("CameraLookAt").localPosition = SequenceMNG.ParseVector3(jsonActionPoint["CameraLookAt"]);

            // AutoplayShootPoint is optional. When it is missing, the child keeps its current
            // local position.
            if (!string.IsNullOrEmpty(jsonActionPoint["AutoplayShootPoint"]))
                transform.Find("AutoplayShootPoint").localPosition =
                    SequenceMNG.ParseVector3(jsonActionPoint["AutoplayShootPoint"]);

            // Configuración inicial de parámetros de balón
            AllowPass = !string.IsNullOrEmpty(jsonActionPoint["AllowPass"]) ? bool.Parse(jsonActionPoint["AllowPass"]) : true;
            AllowShoot = bool.Parse(jsonActionPoint["AllowShoot"]);
            AllowInterceptionKick = !string.IsNullOrEmpty(jsonActionPoint["AllowInterceptionKick"]) ? bool.Parse(jsonActionPoint["AllowInterceptionKick"]) : true;
            ShootType = (ShotType)(!string.IsNullOrEmpty(jsonActionPoint["ShootType"])
                ? int.Parse(jsonActionPoint["ShootType"])
                : 0);
            Leg = (ShootingLeg)(!string.IsNullOrEmpty(jsonActionPoint["ShootingLeg"])
                ? int.Parse(jsonActionPoint["ShootingLeg"])
                : (int)ShootingLeg.RIGHT);
            ApplyPlayerLookAt = !string.IsNullOrEmpty(jsonActionPoint["ApplyPlayerLookAt"])
                ? bool.Parse(jsonActionPoint["ApplyPlayerLookAt"])
                : true;
            ApplyMaxLowShootDistance = bool.Parse(jsonActionPoint["ApplyMaxLowShootDistance"]);
            MaxLowShootDistance = float.Parse(jsonActionPoint["MaxLowShootDistance"], CultureInfo.InvariantCulture);

            ApplyAngle = !string.IsNullOrEmpty(jsonActionPoint["ApplyAngle"])
                ? bool.Parse(jsonActionPoint["ApplyAngle"])
                : false;

            Angle = !string.IsNullOrEmpty(jsonActionPoint["Angle"])
                ? float.Parse(jsonActionPoint["Angle"], CultureInfo.InvariantCulture)
                : SCPublicParams.Instance.SHOOTZONE_DEFUALT_ANGLE;

            // When ApplyMinDistance is absent, the flag is read from the ApplyMinHighShootDistance
            // key instead, and one of the two must parse.
            ApplyMinDistance = !string.IsNullOrEmpty(jsonActionPoint["ApplyMinDistance"])
                ? bool.Parse(jsonActionPoint["ApplyMinDistance"])
                : bool.Parse(
                    jsonActionPoint["ApplyMinHighShootDistance"]); // Variable por defecto si no existe la nueva

            // Same rule as the flag above: MinDistance falls back to the MinHighShootDistance key.
            MinDistance = !string.IsNullOrEmpty(jsonActionPoint["MinDistance"])
                ? float.Parse(jsonActionPoint["MinDistance"], CultureInfo.InvariantCulture)
                : float.Parse(
                    jsonActionPoint["MinHighShootDistance"], CultureInfo.InvariantCulture); // Variable por defecto si no existe la nueva

            ApplyMaxLowPassDistance = bool.Parse(jsonActionPoint["ApplyMaxLowPassDistance"]);
            MaxLowPassDistance = float.Parse(jsonActionPoint["MaxLowPassDistance"], CultureInfo.InvariantCulture);

            ApplyMaxDistance = !string.IsNullOrEmpty(jsonActionPoint["ApplyMaxDistance"])
                ? bool.Parse(jsonActionPoint["ApplyMaxDistance"])
                : false;

            MaxDistance = !string.IsNullOrEmpty(jsonActionPoint["MaxDistance"])
                ? float.Parse(jsonActionPoint["MaxDistance"], CultureInfo.InvariantCulture)
                : 32; // Variable por defecto si no existe la nueva
            
            PassPower = !string.IsNullOrEmpty(jsonActionPoint["PassShootBlend"])
                ? float.Parse(jsonActionPoint["PassShootBlend"], CultureInfo.InvariantCulture)
                : 0f;

            // Configuración general 
            AutoplayLowSoot = !string.IsNullOrEmpty(jsonActionPoint["AutoplayLowSoot"])
                ? bool.Parse(jsonActionPoint["AutoplayLowSoot"])
                : false;

            ForceSwipeTarget = !string.IsNullOrEmpty(jsonActionPoint["ForceSwipeTarget"])
                ? bool.Parse(jsonActionPoint["ForceSwipeTarget"])
                : false;


            AutoPlayEffectDirection = !string.IsNullOrEmpty(jsonActionPoint["AutoPlayEffectDirection"])
                ? float.Parse(jsonActionPoint["AutoPlayEffectDirection"], CultureInfo.InvariantCulture)
                : 0f;

            AutoPlayEffectMaxDist = !string.IsNullOrEmpty(jsonActionPoint["AutoPlayEffectMaxDist"])
                ? float.Parse(jsonActionPoint["AutoPlayEffectMaxDist"], CultureInfo.InvariantCulture)
                : 0f;

            ForceGoalkeeperDificulty = !string.IsNullOrEmpty(jsonActionPoint["ForceGoalKeeperDificulty"])
                ? (SCSequenceDifficulty) int.Parse(jsonActionPoint["ForceGoalKeeperDificulty"])
                : SCSequenceDifficulty.NONE;

            // The weight is read only inside this branch, so when there is no agent array the
            // current MustBeVisibleWeight is left as it is.
            JSONArray mustBeVisibleAgentsArray = jsonActionPoint["MustBeVisibleAgents"].AsArray;
            if (mustBeVisibleAgentsArray != null)
            {
                MustBeVisibleAgents = new Agent[mustBeVisibleAgentsArray.Count];
                for (int i = 0; i < mustBeVisibleAgentsArray.Count; i++)
                {
                    var agentId = int.Parse(mustBeVisibleAgentsArray[i]["AgentId"]);
                    MustBeVisibleAgents[i] = SequenceMNG.Instance.GetAgentById(agentId).GetComponent<Agent>();
                }
               
                MustBeVisibleWeight = string.IsNullOrEmpty(jsonActionPoint["MustBeVisibleAgentsWeight"]) ? 0.33f : float.Parse(jsonActionPoint["MustBeVisibleAgentsWeight"], CultureInfo.InvariantCulture);
            }

            // An empty or absent array leaves DesmarkAgents unchanged rather than clearing it.
            JSONArray jsonDesmarkingAgentsArray = jsonActionPoint["DesmarkingAgents"].AsArray;
            if (jsonDesmarkingAgentsArray != null && jsonDesmarkingAgentsArray.Count > 0)
            {
                DesmarkingNode[] desmarkingNodes = new DesmarkingNode[jsonDesmarkingAgentsArray.Count];
                for (int i = 0; i < jsonDesmarkingAgentsArray.Count; i++)
                {
                    // One entry without AgentId discards the whole list, and DesmarkAgents keeps
                    // its previous value.
                    if (jsonDesmarkingAgentsArray[i]["AgentId"] == null)
                    {
                        desmarkingNodes = null;
                        break;
                    }

                    var agentId = int.Parse(jsonDesmarkingAgentsArray[i]["AgentId"]);
                    var desmarkPointId = int.Parse(jsonDesmarkingAgentsArray[i]["DesmarkPointId"]);
                    desmarkingNodes[i] = new DesmarkingNode
                    {
                        DesmarkAgent = SequenceMNG.Instance.GetAgentById(agentId).GetComponent<Agent>(),
                        DesmarkGameObject = SequenceMNG.Instance.GetDesmarkPointById(desmarkPointId)
                    };
                }

                if (desmarkingNodes != null)
                    DesmarkAgents = new List<DesmarkingNode>(desmarkingNodes);
            }

            // As with desmarking, an empty or absent MarkingSetup array leaves the existing list
            // in place.
            JSONArray jsonMarkingAgentsArray = jsonActionPoint["MarkingSetup"].AsArray;
            if (jsonMarkingAgentsArray != null && jsonMarkingAgentsArray.Count > 0)
            {
                AgentMarking[] agentMarkings = new AgentMarking[jsonMarkingAgentsArray.Count];
                for (int i = 0; i < jsonMarkingAgentsArray.Count; i++)
                {
                    agentMarkings[i] = new AgentMarking();
                    var markingAgent = SequenceMNG.Instance.GetAgentById(int.Parse(jsonMarkingAgentsArray[i]["MarkingId"]))
                        .GetComponent<Agent>();
                    Agent markedAgent = null;
                    // An empty MarkedId, as written by GetJson for a null marked agent, loads as
                    // null.
                    if (string.IsNullOrEmpty(jsonMarkingAgentsArray[i]["MarkedId"]) == false)
                        markedAgent = SequenceMNG.Instance.GetAgentById(int.Parse(jsonMarkingAgentsArray[i]["MarkedId"])
                            ).GetComponent<Agent>();
                    
                    agentMarkings[i].MarkingAgent = markingAgent;
                    agentMarkings[i].MarkedAgent = markedAgent;
                }

                MarkingSetup = new List<AgentMarking>(agentMarkings);
            }


            // A missing or unrecognised MinigameType makes Enum.Parse throw. The exception, or one
            // from any FightRun field, is caught and logged as a warning instead of stopping the
            // load.
            try
            {
                string minigameType = jsonActionPoint["MinigameType"];
                var minigame =
                    (MinigameController.MinigameType) Enum.Parse(typeof(MinigameController.MinigameType), minigameType);
                if (minigame != MinigameController.MinigameType.None)
                {
                    // The component is added only for types other than None. Its FightRun fields
                    // are filled from the matching keys written by GetJson.
                    var minigameController = gameObject.AddComponent<MinigameController>();
                    minigameController.Minigame = minigame;
                    switch (minigame)
                    {
                        case MinigameController.MinigameType.FightRun:
                            minigameController.Defender = SequenceMNG.Instance.GetAgentById(jsonActionPoint["MiniGameDefender"].AsInt);
                            minigameController.FightVictoryType = (MinigameController.MinigameFightType)Enum.Parse(typeof(MinigameController.MinigameFightType), jsonActionPoint["FightVictoryType"]);
                            minigameController.MinigameTestingMode = jsonActionPoint["MinigameTestingMode"].AsBool;
                            minigameController.AttackerStat = jsonActionPoint["MiniGameFightAttackerStat"].AsFloat;
                            minigameController.DefenderStat = jsonActionPoint["MiniGameFightDefenderStat"].AsFloat;
                            minigameController.MinLimit = jsonActionPoint["MiniGameFightMinLimit"].AsFloat;
                            minigameController.MaxLimit = jsonActionPoint["MiniGameFightMaxLimit"].AsFloat;
                            break;
                        case MinigameController.MinigameType.Goalkeeper:
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Error de parseo de tipo por versión antigua de ActionPoint (no tiene nada de minijuegos): " + e);
            }
        }



        #endregion

        #region variables

        // Minigame controller
        MinigameController m_minigame;

        #endregion
    }

    /// <summary>
    /// One entry of ActionPoint.DesmarkAgents. DesmarkGameObject must carry a DesmarkPoint
    /// component for GetJson to save its Id.
    /// </summary>
    [Serializable]
    public class DesmarkingNode
    {
        public Agent DesmarkAgent;
        public GameObject DesmarkGameObject;
    }
}
