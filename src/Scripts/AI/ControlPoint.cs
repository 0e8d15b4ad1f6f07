/*
 * Trigger box that steers agents entering it and saves or restores its setup as JSON. An agent
 * without the ball may be sent at its maximum speed to the child Target, optionally only for one
 * role. Every tagged agent is registered with this point on entry and cleared on exit. The Notify
 * methods push desmark positions, marking assignments or a minigame run onto agents when called.
 * GetJson writes position, collider size, target settings, the linked action's Id, and agent and
 * desmark Ids as strings. SetupFromJson reads them back, resolving Ids through the passed action
 * point list and SequenceMNG, and adds a MinigameController when a type other than None is stored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

namespace Telvano.SS.AI
{
    public class ControlPoint : MonoBehaviour
    {
        [Header("Target position if an agent HAVE the ball")]
        public ActionPoint Action;

        [Header("Target position if an agent DOESN'T HAVE the ball")]
        public bool GoToTarget;
        public Transform Target;
        /// <summary>
        /// UNDEFINED lets an agent of any role go to Target; any other value restricts the move to
        /// agents of that role.
        /// </summary>
        public SCTypes.AgentRol TargetIfRol;

        [Header("--Agents desmarking--")]
        public List<DesmarkingNode> DesmarkAgents;

        [Header("--Marking Setup--")]
        public List<ActionPoint.AgentMarking> MarkingSetup;

        /// <summary>
        /// Filled by Start and by the Minigame getter. NotifyMinigame reads this field directly, so
        /// it runs nothing until one of those has cached a controller.
        /// </summary>
        private MinigameController m_minigame;


        public MinigameController Minigame
        {
            get
            {
                if (m_minigame == null)
                {
                    m_minigame = GetComponent<MinigameController>();
                }

                return m_minigame;
            }
        }



        void Start()
        {
            // Replaces any Target set in the inspector with the child named Target, or with null
            // when there is none. A null Target turns off go-to-target on entry.
            Target = transform.Find("Target");
            m_minigame = GetComponent<MinigameController>();
        }

        public void NotifyDesmarkingAgents()
        {
            // Agents holding the ball are skipped. The others get the desmark object's world
            // position as it is at call time.
            foreach (DesmarkingNode node in DesmarkAgents)
            {
                if (!node.DesmarkAgent.IHaveTheBall)
                    node.DesmarkAgent.SetDesmarking(node.DesmarkGameObject.transform.position);
            }
        }

        public void NotifyMinigame(Agent agent)
        {
            if (m_minigame)
            {
                m_minigame.ExecuteMinigame(agent);
            }
        }

        public void NotifyMarkingAgents()
        {
            foreach (ActionPoint.AgentMarking agent in MarkingSetup)
            {
                // Overwrites each marking agent's target. MarkedAgent is null when it was loaded
                // from an empty MarkedId.
                agent.MarkingAgent.AgentToMark = agent.MarkedAgent;
            }
        }

        // Trigger
        void OnTriggerEnter(Collider collider)
        {
            // Assumes every TAG_AGENT collider carries an Agent component.
            if (collider.CompareTag("TAG_AGENT"))
            {
                Agent agent = collider.GetComponent<Agent>();

                if (!agent.IHaveTheBall)
                {
                    if (GoToTarget && Target != null)
                    {
                        // When TargetIfRol names one role, agents of other roles are not moved,
                        // but they are still registered below.
                        if (TargetIfRol == SCTypes.AgentRol.UNDEFINED || TargetIfRol == agent.Rol)
                            agent.Move(Target.position, Target.position, agent.MaxSpeed, true, false);
                    }
                }

                // Runs for every tagged agent, with or without the ball, after any move order.
                agent.SetCurrentControlPoint(this);
            }
        }
        void OnTriggerExit(Collider collider)
        {
            if (collider.CompareTag("TAG_AGENT"))
            {
                // Clears the agent's control point without checking that it is this one, so
                // leaving one of two overlapping points clears it.
                collider.GetComponent<Agent>().SetCurrentControlPoint(null);
            }
        }

        public JSONClass GetJson()
        {
            JSONClass jsonControlPoint = new JSONClass();
            jsonControlPoint.Add("position", transform.position.ToString());
            jsonControlPoint.Add("scale", GetComponent<BoxCollider>().size.ToString());
            jsonControlPoint.Add("goToTarget", GoToTarget.ToString());
            // Empty when there is no Target; SetupFromJson then places Target at the origin.
            jsonControlPoint.Add("goToTargetPosition", Target ? Target.position.ToString() : string.Empty);
            jsonControlPoint.Add("goToTargetIfRol", TargetIfRol.ToString());
            // -1 means no linked action, which matches the actionId >= 0 test on load.
            jsonControlPoint.Add("actionId", Action != null ? Action.Id.ToString() : "-1");

            //Save AgentDesmarking data
            JSONArray jsonDesmarkingAgents = new JSONArray();
            if (DesmarkAgents != null)
            {
                foreach (DesmarkingNode node in DesmarkAgents)
                {
                    JSONClass jsonDesmarkingNode = new JSONClass();
                    // Entries are keyed by Agent and DesmarkPoint Ids, which SetupFromJson
                    // resolves through SequenceMNG.
                    jsonDesmarkingNode.Add("AgentId", node.DesmarkAgent.GetComponent<Agent>().Id.ToString());
                    jsonDesmarkingNode.Add("DesmarkPointId", node.DesmarkGameObject.GetComponent<DesmarkPoint>().Id.ToString());
                    jsonDesmarkingAgents.Add(jsonDesmarkingNode);
                }
            }
            jsonControlPoint.Add("DesmarkingAgents", jsonDesmarkingAgents);

            //Save Marking Setup data
            JSONArray jsonMarkingSetup = new JSONArray();
            if (MarkingSetup != null)
            {
                foreach (ActionPoint.AgentMarking markingData in MarkingSetup)
                {
                    JSONClass jsonMarkingSetupAgent = new JSONClass();
                    string markedAgent;
                    if (markingData.MarkedAgent != null)
                        markedAgent = markingData.MarkedAgent.Id.ToString();
                    else
                        markedAgent = string.Empty;

                    jsonMarkingSetupAgent.Add("MarkingId", markingData.MarkingAgent.Id.ToString());
                    jsonMarkingSetupAgent.Add("MarkedId", markedAgent);
                    jsonMarkingSetup.Add(jsonMarkingSetupAgent);
                }
            }
            jsonControlPoint.Add("MarkingSetup", jsonMarkingSetup);

            // This local hides the field and looks the component up afresh.
            MinigameController m_minigame = GetComponent<MinigameController>();
            if (m_minigame!=null)
            {
                // The type is always written, as None when there is no controller, so the loader
                // always has a value to parse.
                jsonControlPoint.Add("MinigameType" , m_minigame.Minigame.ToString());
                switch (m_minigame.Minigame)
                {
                    // Goalkeeper stores only its type.
                    case MinigameController.MinigameType.Goalkeeper:
                        break;

                    case MinigameController.MinigameType.FightRun:
                        jsonControlPoint.Add("MiniGameDefender", m_minigame.Defender.GetComponent<Agent>().Id.ToString());
                        jsonControlPoint.Add("FightVictoryType", m_minigame.FightVictoryType.ToString());
                        jsonControlPoint.Add("MinigameTestingMode", m_minigame.MinigameTestingMode.ToString());
                        // Invariant culture keeps the decimal separator a dot whatever the
                        // machine's locale.
                        jsonControlPoint.Add("MiniGameFightAttackerStat", m_minigame.AttackerStat.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        jsonControlPoint.Add("MiniGameFightDefenderStat", m_minigame.DefenderStat.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        jsonControlPoint.Add("MiniGameFightMinLimit", m_minigame.MinLimit.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        jsonControlPoint.Add("MiniGameFightMaxLimit", m_minigame.MaxLimit.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        break;

                    default:
                        break;
                }
            }
            else
            {
                jsonControlPoint.Add("MinigameType", MinigameController.MinigameType.None.ToString());
            }

            return jsonControlPoint;
        }

        /// <summary>
        /// Needs a child named Target, an entry in actionPoints for any stored action Id, and
        /// agents and desmark points already known to SequenceMNG. A missing one raises an
        /// exception, and only the minigame part below catches it.
        /// </summary>
        public void SetupFromJson(JSONClass jsonControlPoint, List<GameObject> actionPoints, List<GameObject> agents)
        {
            // Setup data
            transform.position = SequenceMNG.ParseVector3(jsonControlPoint["position"]);
            GetComponent<BoxCollider>().size = SequenceMNG.ParseVector3(jsonControlPoint["scale"]);
            // A missing or empty goToTarget reads as false.
            GoToTarget = !string.IsNullOrEmpty(jsonControlPoint["goToTarget"]) ? bool.Parse(jsonControlPoint["goToTarget"]) : false;
            Target = transform.Find("Target");
            Target.position = !string.IsNullOrEmpty(jsonControlPoint["goToTargetPosition"]) ? SequenceMNG.ParseVector3(jsonControlPoint["goToTargetPosition"]) : Vector3.zero;
            // Enum.Parse throws on an unknown role name, and nothing here catches it.
            TargetIfRol = (SCTypes.AgentRol)System.Enum.Parse(typeof(SCTypes.AgentRol), jsonControlPoint["goToTargetIfRol"]);
            int actionId = int.Parse(jsonControlPoint["actionId"]);

            if (actionId >= 0)
            {
                // List.Find gives null when no action point has the Id, and the GetComponent call
                // on that null then throws.
                Action = actionPoints.Find(go => go.GetComponent<ActionPoint>().Id == actionId).GetComponent<ActionPoint>();
            }

            //Get possible Desmarking info
            JSONArray jsonDesmarkingAgents = jsonControlPoint["DesmarkingAgents"].AsArray;
            // A missing or empty array leaves DesmarkAgents as it was.
            if (jsonDesmarkingAgents != null && jsonDesmarkingAgents.Count > 0)
            {
                DesmarkingNode[] desmarkingData = new DesmarkingNode[jsonDesmarkingAgents.Count];
                for (int i = 0; i < jsonDesmarkingAgents.Count; i++)
                {
                    int agentId = int.Parse(jsonDesmarkingAgents[i]["AgentId"]);
                    int desmarkPointId = int.Parse(jsonDesmarkingAgents[i]["DesmarkPointId"]);

                    desmarkingData[i] = new DesmarkingNode();
                    desmarkingData[i].DesmarkAgent = SequenceMNG.Instance.GetAgentById(agentId).GetComponent<Agent>();
                    desmarkingData[i].DesmarkGameObject = SequenceMNG.Instance.GetDesmarkPointById(desmarkPointId);
                }
                DesmarkAgents = new List<DesmarkingNode>(desmarkingData);
            }

            //Get possible Marking Setup info
            JSONArray jsonMarkingSetup = jsonControlPoint["MarkingSetup"].AsArray;
            // Likewise, MarkingSetup is only replaced when entries are present.
            if (jsonMarkingSetup != null && jsonMarkingSetup.Count > 0)
            {
                ActionPoint.AgentMarking[] markingData = new ActionPoint.AgentMarking[jsonMarkingSetup.Count];
                for (int i = 0; i < jsonMarkingSetup.Count; i++)
                {
                    markingData[i] = new ActionPoint.AgentMarking();
                    int markingId = int.Parse(jsonMarkingSetup[i]["MarkingId"]);
                    Agent markingAgent = SequenceMNG.Instance.GetAgentById(markingId).GetComponent<Agent>();

                    Agent markedAgent = null;
                    if (!string.IsNullOrEmpty(jsonMarkingSetup[i]["MarkedId"]))
                    {
                        int markedId = int.Parse(jsonMarkingSetup[i]["MarkedId"]);
                        markedAgent = SequenceMNG.Instance.GetAgentById(markedId).GetComponent<Agent>();
                    }

                    markingData[i].MarkingAgent = markingAgent;
                    markingData[i].MarkedAgent = markedAgent;
                }
                MarkingSetup = new List<ActionPoint.AgentMarking>(markingData);
            }

            // Any failure from here on, such as an unparseable MinigameType, is logged as a
            // warning and leaves the rest of the setup in place.
            try
            {
                // Añadir Minijuegos
                MinigameController.MinigameType minigameType = (MinigameController.MinigameType)System.Enum.Parse(typeof(MinigameController.MinigameType), jsonControlPoint["MinigameType"]);
                if (minigameType != MinigameController.MinigameType.None)
                {
                    // A new controller is added on every call that names a minigame type.
                    MinigameController minigameController = gameObject.AddComponent<MinigameController>();
                    minigameController.Minigame = minigameType;

                    switch (minigameType)
                    {
                        case MinigameController.MinigameType.FightRun:
                            // Fight settings are read with SimpleJSON's As accessors, under the
                            // same keys GetJson writes for FightRun.
                            minigameController.Defender = SequenceMNG.Instance.GetAgentById(jsonControlPoint["MiniGameDefender"].AsInt);
                            minigameController.FightVictoryType = (MinigameController.MinigameFightType)System.Enum.Parse(typeof(MinigameController.MinigameFightType), jsonControlPoint["FightVictoryType"]);
                            minigameController.MinigameTestingMode = jsonControlPoint["MinigameTestingMode"].AsBool;
                            minigameController.AttackerStat = jsonControlPoint["MiniGameFightAttackerStat"].AsFloat;
                            minigameController.DefenderStat = jsonControlPoint["MiniGameFightDefenderStat"].AsFloat;
                            minigameController.MinLimit = jsonControlPoint["MiniGameFightMinLimit"].AsFloat;
                            minigameController.MaxLimit = jsonControlPoint["MiniGameFightMaxLimit"].AsFloat;
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Error de parseo de tipo por versión antigua de ControlPoint (no tiene nada de minijuegos): " + e);
            }
        }
    }
}
