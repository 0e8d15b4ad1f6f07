/*
 * Builds, saves and runs a soccer play sequence as a hierarchy of GameObjects under one scene
 * object. The objects are grouped under child roots named teamA, teamD, actionPoints,
 * controlPoints, desmarkPoints and training. LoadJsonData turns a JSON document into agents,
 * points, training props and goalkeeper and ball settings, and GetJson walks the same hierarchy
 * back into that JSON shape, so both must agree on key names and value formats. After a load,
 * PostLoadSetup configures visuals, AI, replay and camera and subscribes to goal events.
 * GoalCelebration, SequenceFail and EndSequence then drive the end of play, and EndSequence
 * unsubscribes and reports the result through a static callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Telvano.SS;
using Telvano.SS.AI;
using Telvano.SS.CameraSystem;
using Telvano.SS.Ball;
using Telvano.Debugging;
using Telvano.RTween;
using Telvano.SoccerCORE;
using static Telvano.SoccerCORE.SoccerCore;
using System;

/// <summary>
/// ExecuteInEditMode lets this component run in the editor as well as in play mode. That is why New
/// destroys children with DestroyImmediate: the deferred Destroy is not permitted outside play
/// mode.
/// </summary>
[ExecuteInEditMode]
public class SequenceMNG : MonoBehaviour {

    #region public_vars
    /// <summary>
    /// Read from the useGoalkeeper key on load, defaulting to true when the key is absent, and
    /// written back by GetJson. PostLoadSetup enables or disables the enemy goalkeeper from it.
    /// </summary>
    public bool UseGoalKeeper = true;
    /// <summary>
    /// Copied from the sequence config in PostLoadSetup; unlike SequenceDifficulty it is not
    /// written to the saved JSON.
    /// </summary>
    public SCSequenceDifficulty SequenceDifficultyMode = SCSequenceDifficulty.NORMAL;
    #endregion

    #region static_params
    /// <summary>
    /// Singleton backing field; Awake assigns it, and the Instance getter falls back to a scene
    /// search while it is still null.
    /// </summary>
    private static SequenceMNG instance;
    /// <summary>
    /// Invoked by EndSequence with SequenceResultData unless the caller passes ignoreCallback.
    /// Because it is static, one handler is shared by every instance and every sequence played.
    /// </summary>
    public static SoccerCore.SequenceCallBack SequenceEndCallback;

    /// <summary>
    /// Next Id handed out by the position overload of AddActionPoint. RestoreContent sets it to the
    /// largest Id found in the hierarchy, and New and ClearSequence reset it to 0; being static, it
    /// is shared by every instance.
    /// </summary>
    private static int actionIdCounter = 0;
    /// <summary>
    /// Set like actionIdCounter: to the largest desmark point Id in RestoreContent, and back to 0
    /// by New and ClearSequence.
    /// </summary>
    private static int desmarkIdCounter = 0;

    public static string LastLoadedSequenceName;

    public static SequenceMNG Instance
    {
        get
        {
            // Searches the scene only while the cache is null, so code that runs before Awake, for
            // example in edit mode, still gets an object; returns null when the scene has none.
            if (instance == null)
                instance = (SequenceMNG)FindObjectOfType(typeof(SequenceMNG));

            return instance;
        }
    }
    #endregion

    #region editor_references
    /// <summary>
    /// The Add methods instantiate these prefabs and call GetComponent on the copy without checks.
    /// Each prefab must therefore carry its matching component: Agent and MovementZone,
    /// ActionPoint, ControlPoint or DesmarkPoint.
    /// </summary>
    public GameObject AgentPrefab;
    public GameObject ActionPointPrefab;
    public GameObject ControlPointPrefab;
    public GameObject DesmarkPointPrefab;

    /// <summary>
    /// Agent that starts the play, set by AddAgent with startAgent or by placing an INICIO training
    /// element. PostLoadSetup calls SetAsStartAgent on it and aims the camera at it, so it must be
    /// set before that call.
    /// </summary>
    public GameObject StartAgent;
    /// <summary>
    /// Set only by AddAgent when player is true, and compared with StartAgent by
    /// IsPlayerStartingAgent.
    /// </summary>
    public GameObject PlayerAgent;

    public SCTypes.SequenceType SequenceType;
    /// <summary>
    /// Saved under the SequenceDifficulty key and reset to 0 before each load. The Range attribute
    /// limits the Inspector slider to 0–10 but does not clamp loaded values.
    /// </summary>
    [Range(0, 10)]
    public int SequenceDifficulty;

    /// <summary>
    /// Prefab slots for training props, looked up by GetTrainingPrefab from enum values or saved
    /// type names. An element's saved type is its prefab's name, so renaming a prefab changes what
    /// GetJson writes and what LoadJsonData can find.
    /// </summary>
    [Header("Prefabs Entrenamientos"), Space(10)]
    public GameObject Barrera;
    public GameObject BarreraLarga;
    public GameObject BarreraDerribable;
    public GameObject Diana;
    public GameObject ParedA;
    public GameObject ParedB;
    public GameObject ParedC;
    public GameObject Rail;
    public GameObject Aro;
    public GameObject Target;
    public GameObject ParedMovil;
    public GameObject Inicio;
    public GameObject Rueda;
    public GameObject Caja;

    /// <summary>
    /// Flag is reachable only through the string lookup. Flags carry a TrainingPositionDummy Id and
    /// are the training elements kept in m_trainingElements.
    /// </summary>
    public GameObject Flag;

    [Space(7)]
    public GameObject TrainingAgent;

    #endregion

    #region private_params
    /// <summary>
    /// Runtime indexes of the hierarchy: New and ClearSequence empty them, RestoreContent refills
    /// them from the children, and each Add method appends to them. Lookups such as GetAgentById
    /// search these lists, not the hierarchy.
    /// </summary>
    private List<GameObject> m_attackAgents;
    private List<GameObject> m_defenseAgents;
    private List<GameObject> m_actionPoints;
    private List<GameObject> m_controlPoints;
    private List<GameObject> m_desmarkPoints;
    private List<GameObject> m_trainingElements;

    /// <summary>
    /// Returns the live list rather than a copy. Changes made through it affect lookups such as
    /// GetAgentById, but GetJson rebuilds the lists from the hierarchy before it serialises.
    /// </summary>
    public List<GameObject> AttackAgents
    {
        get
        {
            return m_attackAgents;
        }
    }

    public List<GameObject> DefenseAgents
    {
        get
        {
            return m_defenseAgents;
        }
    }

    public List<GameObject> DesmarkPoints
    {
        get
        {
            return m_desmarkPoints;
        }
    }

    /// <summary>
    /// Parent transforms for each group. Added objects are registered both as children here and in
    /// the lists above, and RestoreContent and GetJson trust the children.
    /// </summary>
    private Transform m_teamA;
    private Transform m_teamD;
    private Transform m_actionPointsRoot;
    private Transform m_controlPointsRoot;
    private Transform m_desmarkPointsRoot;
    private Transform m_trainingRoot;

    /// <summary>
    /// Set by the string overload of AddTrainingElement so that LoadJsonData can attach tween
    /// components to the element it created in the same loop iteration.
    /// </summary>
    private GameObject m_lastAddedTrainingElement;

    /// <summary>
    /// Raw JSON of the last completed LoadJsonData call, replayed by LoadLastLoadedSequence.
    /// </summary>
    private string m_lastLoadedSequence;

    /// <summary>
    /// Average position of the defenders flagged as Wall, computed at the end of LoadJsonData. It
    /// is null when there are none and is cleared by New.
    /// </summary>
    public Vector3? WallPosition = null;

    /// <summary>
    /// PostLoadSetup replaces it with a fresh result object, and EndSequence passes it to
    /// SequenceEndCallback.
    /// </summary>
    public SCSequenceResult SequenceResultData;

    /// <summary>
    /// Autoplay changes several things: which team gets enemy materials in AddAgent, the camera
    /// mode, the celebration length, and whether the goal replay plays.
    /// </summary>
    public bool Autoplay = false;
    public bool GoalCinematic = false;
    /// <summary>
    /// Guards SequenceFail against overlapping failures; it is cleared by EndSequence and by
    /// EnableFail once a replay stops playing.
    /// </summary>
    public bool FailInProgress = false;
    public bool AutoplaySkipEnabled = false;
    /// <summary>
    /// Handle to the running SaltarSecuencia coroutine. It is kept so the coroutine can be stopped
    /// on a goal, when SequenceSkipSetup restarts it, or in EndSequence.
    /// </summary>
    private IEnumerator m_autoplaySkipCoroutine;
    /// <summary>
    /// Set by SaltarSecuencia before it raises BallGoal, so that GoalCelebration ends the sequence
    /// at once instead of playing the celebration and the replay.
    /// </summary>
    private bool m_autoplaySkip = false;
    /// <summary>
    /// True while GoalCelebration waits for the goal replay; OnGoalReplayFinished clears it on the
    /// GoalReplayFinished event.
    /// </summary>
    private bool m_playingGoalReplay = false;
    /// <summary>
    /// Countdown shared by every WaitForSecondsOrTap call, so starting a second wait also resets
    /// the time left on one already running.
    /// </summary>
    private float m_coroutineTime = 0;


    private static GUIContent[] labelIcons;
    #endregion

    void Awake()
    {
        // Claims the singleton even if the Instance getter had cached another object earlier.
        instance = this;
    }

    /// <summary>
    /// Rebuilds every list from the current children of the group roots, for when the hierarchy was
    /// changed outside the Add methods. The lists are read through Instance, while the root fields
    /// below use this object's transform. Every root must exist, because a foreach over a null Find
    /// result throws.
    /// </summary>
    public void RestoreContent()
    {
        m_attackAgents = new List<GameObject>();
        m_defenseAgents = new List<GameObject>();
        m_actionPoints = new List<GameObject>();
        m_controlPoints = new List<GameObject>();
        m_desmarkPoints = new List<GameObject>();
        m_trainingElements = new List<GameObject>();

        // Each counter ends at the largest Id seen, or 0 when the group is empty; for example,
        // action points with Ids 0, 4 and 2 leave actionIdCounter at 4.
        actionIdCounter = 0;
        desmarkIdCounter = 0;

        foreach (Transform child in Instance.transform.Find("teamA")) { m_attackAgents.Add(child.gameObject); }
        foreach (Transform child in Instance.transform.Find("teamD")) { m_defenseAgents.Add(child.gameObject); }
        foreach (Transform child in Instance.transform.Find("actionPoints"))
        {
            m_actionPoints.Add(child.gameObject);
            if (child.GetComponent<ActionPoint>().Id > actionIdCounter) { actionIdCounter = child.GetComponent<ActionPoint>().Id; }
        }
        foreach (Transform child in Instance.transform.Find("desmarkPoints"))
        {
            m_desmarkPoints.Add(child.gameObject);
            if (child.GetComponent<DesmarkPoint>().Id > desmarkIdCounter) { desmarkIdCounter = child.GetComponent<DesmarkPoint>().Id; }
        }
        foreach (Transform child in Instance.transform.Find("controlPoints")) { m_controlPoints.Add(child.gameObject); }
        foreach (Transform child in Instance.transform.Find("training")) { m_trainingElements.Add(child.gameObject); }

        // Caches the roots that the Add methods use as parents and that GetJson walks for training
        // elements.
        m_teamA = transform.Find("teamA");
        m_teamD = transform.Find("teamD");
        m_actionPointsRoot = transform.Find("actionPoints");
        m_controlPointsRoot = transform.Find("controlPoints");
        m_trainingRoot = transform.Find("training");
        m_desmarkPointsRoot = transform.Find("desmarkPoints");

    }

    /// <summary>
    /// Resets to an empty sequence at once: all children are destroyed immediately and six empty
    /// group roots are created and parented. The Add methods and LoadJsonData can therefore run
    /// right after it in the same frame.
    /// </summary>
    public void New()
    {        
        m_attackAgents = new List<GameObject>();
        m_defenseAgents = new List<GameObject>();
        m_actionPoints = new List<GameObject>();
        m_controlPoints = new List<GameObject>();
        m_desmarkPoints = new List<GameObject>();
        m_trainingElements = new List<GameObject>();

        // Children are copied to a list first, because destroying them while enumerating the
        // transform would change the collection being iterated.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in transform) { children.Add(child.gameObject); }
        children.ForEach(child => DestroyImmediate(child));

        m_teamA = new GameObject("teamA").transform;
        m_teamD = new GameObject("teamD").transform;
        m_actionPointsRoot = new GameObject("actionPoints").transform;
        m_controlPointsRoot = new GameObject("controlPoints").transform;
        m_desmarkPointsRoot = new GameObject("desmarkPoints").transform;
        m_trainingRoot = new GameObject("training").transform;

        m_teamA.parent = this.transform;
        m_teamD.parent = this.transform;
        m_actionPointsRoot.parent = this.transform;
        m_controlPointsRoot.parent = this.transform;
        m_trainingRoot.parent = this.transform;
        m_desmarkPointsRoot.parent = this.transform;

        desmarkIdCounter = actionIdCounter = 0;

        WallPosition = null;
    }

    /// <summary>
    /// Play-mode reset that uses Destroy, which is deferred. The old children therefore still
    /// exist, and can still be found by name through transform.Find, until the end of the frame,
    /// next to the new roots.
    /// </summary>
    public void ClearSequence()
    {
        m_attackAgents = new List<GameObject>();
        m_defenseAgents = new List<GameObject>();
        m_actionPoints = new List<GameObject>();
        m_controlPoints = new List<GameObject>();
        m_desmarkPoints = new List<GameObject>();
        m_trainingElements = new List<GameObject>();

        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in transform) { children.Add(child.gameObject); }
        children.ForEach(child => Destroy(child));

        m_teamA = new GameObject("teamA").transform;
        m_teamD = new GameObject("teamD").transform;
        m_actionPointsRoot = new GameObject("actionPoints").transform;
        m_controlPointsRoot = new GameObject("controlPoints").transform;
        m_desmarkPointsRoot = new GameObject("desmarkPoints").transform;

        m_teamA.parent = this.transform;
        m_teamD.parent = this.transform;
        m_actionPointsRoot.parent = this.transform;
        m_controlPointsRoot.parent = this.transform;
        m_desmarkPointsRoot.parent = this.transform;

        desmarkIdCounter = actionIdCounter = 0;
    }

    /// <summary>
    /// Loads a sequence from a TextAsset under a Resources folder; the path is relative to that
    /// folder and has no extension. The camera is marked uninitialised before the scene is rebuilt,
    /// and boots are applied after all agents exist. A missing asset only logs an error and leaves
    /// the current sequence in place.
    /// </summary>
    public void LoadSequence(string path)
    {
        TextAsset _json = Resources.Load<TextAsset>(path);

        if (_json != null)
        {
            SSCamera.Instance.Initialized = false;
            New();
            LoadJsonData(_json.text);

            MaterialConfigurer.Instance.SetAgentBoots();
        }
        else
            Debug.LogError("No se encuentra " + path);
    }

    /// <summary>
    /// Same rebuild as LoadSequence, but from JSON text already in memory; null or empty text only
    /// logs an error and changes nothing.
    /// </summary>
    public void LoadJSONSequence(string json) {
        if(!string.IsNullOrEmpty(json)) {
            SSCamera.Instance.Initialized = false;
            New();
            LoadJsonData(json);
            MaterialConfigurer.Instance.SetAgentBoots();
        } else {
            Debug.LogError("LoadJSONSequence FAILED, json is empty or null");
        }
    }

    /// <summary>
    /// Rebuilds from the JSON kept by the last LoadJsonData call. New runs even when nothing was
    /// stored, so with no stored JSON the result is an empty sequence; the camera flag and the
    /// boots are not touched here.
    /// </summary>
    public void LoadLastLoadedSequence()
    {
        New();
        if (!string.IsNullOrEmpty(m_lastLoadedSequence))
        {
            LoadJsonData(m_lastLoadedSequence);
        }
    }

    /// <summary>
    /// Reads the whole file as text and returns its root as a SimpleJSON object.
    /// </summary>
    public static JSONClass ParseFileToJson(System.IO.FileInfo file)
    {
        string s = System.IO.File.ReadAllText(file.ToString());
        return JSON.Parse(s).AsObject;
    }

    /// <summary>
    /// Returns true only when at least one attack entry has a non-empty start value and at least
    /// one attack entry, possibly a different one, has a non-empty player value. For example,
    /// attack entries [{start:1},{player:1}] pass, while [{start:1}] alone returns false.
    /// </summary>
    public static bool IntegrityCheck(JSONClass datos)
    {
        JSONArray attackTeam = JSON.Parse(datos["attack"].ToString()).AsArray;
        JSONArray defenseTeam = JSON.Parse(datos["defense"].ToString()).AsArray;

        bool check = false;
        for (int i = 0; i < attackTeam.Count; i++)
        {
            if (!string.IsNullOrEmpty((string)attackTeam[i]["start"]))
                check = true;
        }

        if (check)
        {
            check = false;
            for (int i = 0; i < attackTeam.Count; i++)
            {
                if (!string.IsNullOrEmpty((string)attackTeam[i]["player"]))
                    check = true;
            }
        }

        return check;
    }

    /// <summary>
    /// Reads SequenceDifficulty from a parsed sequence; when the key's text is empty it logs a
    /// warning and returns 0.
    /// </summary>
    public static int GetSequenceDifficulty(JSONClass sequenceJson)
    {
        int diff = 0;
        if(!string.IsNullOrEmpty(sequenceJson["SequenceDifficulty"].ToString())) {
            diff = sequenceJson["SequenceDifficulty"].AsInt;
        } else {
            Debug.LogWarning("Se ha intentado obtener la dificultad de una secuencia que no tiene dificultad configurada.");
        }
        return diff;
    }

    /// <summary>
    /// Creates an agent from editor parameters and registers it under teamA or teamD. The id
    /// argument means different things by team: an attacker takes it as its own Id, while a
    /// defender is set to mark the attacker with that Id. That attacker must already be registered,
    /// otherwise Find returns null and the GetComponent call on it throws.
    /// </summary>
    public void AddAgent(Vector3 position, SCTypes.AgentType type, Quaternion rotation, SCTypes.AgentRol rol, 
        bool startAgent = false, Rect? area = null, int id = -1, bool wall = false, bool player = false)
    {
        GameObject agent = (GameObject)GameObject.Instantiate(AgentPrefab, position, Quaternion.identity);
        agent.transform.rotation = rotation;

        // Every type other than Defensa is treated as an attacker.
        if (type == SCTypes.AgentType.Defensa)
        {
            agent.transform.parent = m_teamD;
            m_defenseAgents.Add(agent);

            // Enemy materials go to defenders in normal play and to attackers in autoplay, so
            // which team looks like the opponent flips with Autoplay.
            if (!Autoplay)
                MaterialConfigurer.Instance.SetEnemyMaterials(agent);

            SetLabelColor(agent, 6);
        }
        else
        {
            agent.transform.parent = m_teamA;
            m_attackAgents.Add(agent);

            if (Autoplay)
                MaterialConfigurer.Instance.SetEnemyMaterials(agent);

            SetLabelColor(agent, 3);
        }
        agent.GetComponent<Agent>().AgentType = type;
        agent.GetComponent<Agent>().Rol = rol;
        agent.gameObject.name = rol.ToString();

        // With no area given, the movement zone becomes the rectangle at (-1,-1) with size 2 by 2,
        // spanning -1 to 1 on both axes; it is set field by field on the component's Area.
        if (!area.HasValue)
        {
            MovementZone zone = agent.GetComponent<MovementZone>();
            zone.Area.x = -1;
            zone.Area.y = -1;
            zone.Area.width = 2;
            zone.Area.height = 2;
        }
        else {
            agent.GetComponent<MovementZone>().Area = area.Value;
        }


        // Both flags overwrite the previous StartAgent or PlayerAgent, so the last agent added
        // with a flag wins.
        if (startAgent)
        {
            StartAgent = agent;
        }

        if(player) {
            PlayerAgent = agent;
        }

        if (id >= 0)
        {
            if (type == SCTypes.AgentType.Atacante)
                agent.GetComponent<Agent>().Id = id;

            if (type == SCTypes.AgentType.Defensa)
                agent.GetComponent<Agent>().AgentToMark = m_attackAgents.Find(go => go.GetComponent<Agent>().Id == id).GetComponent<Agent>();
        }

        // LoadJsonData averages the positions of the defenders with Wall set into WallPosition.
        agent.GetComponent<Agent>().Wall = wall;
    }

    /// <summary>
    /// JSON counterpart of the method above. Agent.SetupFromJson is told whether the agent attacks,
    /// while team parenting and the material rule match the other overload.
    /// </summary>
    public void AddAgent(SCTypes.AgentType type, JSONClass json)
    {
        GameObject agent = (GameObject)GameObject.Instantiate(AgentPrefab, Vector3.zero, Quaternion.identity);
        agent.GetComponent<Agent>().SetupFromJson(json, type == SCTypes.AgentType.Atacante);
        agent.GetComponent<Agent>().AgentType = type;

        if (type == SCTypes.AgentType.Defensa)
        {
            agent.transform.parent = m_teamD;
            m_defenseAgents.Add(agent);

            if (!Autoplay)
                MaterialConfigurer.Instance.SetEnemyMaterials(agent);

            SetLabelColor(agent, 6);
        }
        else
        {
            agent.transform.parent = m_teamA;
            m_attackAgents.Add(agent);

            if (Autoplay)
                MaterialConfigurer.Instance.SetEnemyMaterials(agent);

            SetLabelColor(agent, 3);
        }
    }

    /// <summary>
    /// Searches attackers first, then defenders, and returns null when no agent matches. GetJson
    /// numbers both teams from one counter, so after a save the Ids do not collide.
    /// </summary>
    public GameObject GetAgentById(int id)
    {
        GameObject attAgent = m_attackAgents.Find(go => go.GetComponent<Agent>().Id == id);
        if (attAgent != null)
            return attAgent;
        else
            return m_defenseAgents.Find(go => go.GetComponent<Agent>().Id == id);
    }

    /// <summary>
    /// Returns null when no desmark point has the Id.
    /// </summary>
    public GameObject GetDesmarkPointById(int id) {
        return m_desmarkPoints.Find(go => go.GetComponent<DesmarkPoint>().Id == id);
    }

    /// <summary>
    /// Editor-side creation. The new point takes the current actionIdCounter as its Id and the
    /// counter advances, so three calls after New give Ids 0, 1 and 2.
    /// </summary>
    public void AddActionPoint(Vector3 position)
    {
        GameObject actionPoint = (GameObject)GameObject.Instantiate(ActionPointPrefab, position, Quaternion.identity);
        actionPoint.transform.parent = m_actionPointsRoot;

        m_actionPoints.Add(actionPoint);
        actionPoint.name = "ActionPoint";

        actionPoint.GetComponent<ActionPoint>().Id = actionIdCounter;
        actionIdCounter++;
    }

    /// <summary>
    /// Instantiated at the prefab's default pose and then configured by SetupFromJson; the Id
    /// counter is neither used nor advanced here.
    /// </summary>
    public void AddActionPoint(JSONClass jsonData)
    {
        GameObject actionPoint = (GameObject)GameObject.Instantiate(ActionPointPrefab);
        actionPoint.GetComponent<ActionPoint>().SetupFromJson(jsonData);
        actionPoint.transform.parent = m_actionPointsRoot;

        m_actionPoints.Add(actionPoint);
        actionPoint.name = "ActionPoint";
    }

    /// <summary>
    /// ControlPoint.SetupFromJson receives the action point list and the given agents, so action
    /// points must be loaded before control points. LoadJsonData passes the defenders.
    /// </summary>
    public void AddControlPoint(JSONClass jsonData, List<GameObject> agents)
    {
        GameObject controlPoint = (GameObject)GameObject.Instantiate(ControlPointPrefab);
        controlPoint.GetComponent<ControlPoint>().SetupFromJson(jsonData, m_actionPoints, agents);
        controlPoint.transform.parent = m_controlPointsRoot;

        m_controlPoints.Add(controlPoint);
        controlPoint.name = "ControlPoint";
    }

    public void AddControlPoint(Vector3 position)
    {
        GameObject controlPoint = (GameObject)GameObject.Instantiate(ControlPointPrefab, position, Quaternion.identity);
        controlPoint.transform.parent = m_controlPointsRoot;

        m_controlPoints.Add(controlPoint);
        controlPoint.name = "ControlPoint";
    }

    /// <summary>
    /// Returns the new point so the caller can configure it. Its Id is not set here, and GetJson
    /// later numbers desmark points by list order.
    /// </summary>
    public GameObject AddDesmarkPoint(Vector3 position) {
        GameObject desmarkPoint = (GameObject)GameObject.Instantiate(DesmarkPointPrefab, position, Quaternion.identity);
        desmarkPoint.transform.parent = m_desmarkPointsRoot;

        m_desmarkPoints.Add(desmarkPoint);
        desmarkPoint.name = "DesmarkPoint";

        return desmarkPoint;
    }

    public void AddDesmarkPoint(JSONClass jsonData) {
        GameObject desmarkPoint = (GameObject)GameObject.Instantiate(DesmarkPointPrefab);
        desmarkPoint.GetComponent<DesmarkPoint>().SetupFromJson(jsonData);
        desmarkPoint.transform.parent = m_desmarkPointsRoot;

        m_desmarkPoints.Add(desmarkPoint);
        desmarkPoint.name = "DesmarkPoint";
    }

    /// <summary>
    /// Enum overload for placing elements in the editor. The element is named after its prefab, so
    /// GetJson records the prefab name as its type.
    /// </summary>
    public GameObject AddTrainingElement(Vector3 position, SCTypes.TrainingElement type)
    {
        GameObject element = (GameObject)GameObject.Instantiate(GetTrainingPrefab(type), position, Quaternion.identity);
        element.transform.parent = m_trainingRoot;

        element.name = GetTrainingPrefab(type).name;

        // The Inicio prefab must contain children named Agent and ActionPoint. The agent becomes
        // StartAgent and joins the attack list. The action point is moved under the actionPoints
        // root, so it is saved and numbered with the other action points.
        if (type == SCTypes.TrainingElement.INICIO)
        {
            StartAgent = element.transform.Find("Agent").gameObject;
            m_attackAgents.Add(StartAgent);

            m_actionPoints.Add(element.transform.Find("ActionPoint").gameObject);
            element.transform.Find("ActionPoint").parent = m_actionPointsRoot;
        }

        if (type == SCTypes.TrainingElement.FLAG)
            m_trainingElements.Add(element);

        return element;
    }
    
    /// <summary>
    /// String overload used by LoadJsonData. The element is parented under the training root before
    /// localPosition and localRotation are set, so the values are relative to that root, matching
    /// what GetJson writes. ID is applied only to Flag elements, and the element is remembered in
    /// m_lastAddedTrainingElement for tween setup.
    /// </summary>
    public GameObject AddTrainingElement(Vector3 position, Quaternion rotation, string type, Vector3? scale = null, int ID = -1)
    {
        GameObject element = (GameObject)GameObject.Instantiate(GetTrainingPrefab(type), position, Quaternion.identity);
        element.transform.parent = m_trainingRoot;
        element.transform.localPosition = position;
        element.transform.localRotation = rotation;

        if (scale.HasValue)
            element.transform.localScale = scale.Value;

        if (type == "Flag")
        {
            element.GetComponent<TrainingPositionDummy>().Id = ID;
            m_trainingElements.Add(element);
        }

        element.name = GetTrainingPrefab(type).name;

        m_lastAddedTrainingElement = element;

        return element;
    }

    /// <summary>
    /// Finds an agent by GameObject name under teamA, then teamD, and returns it only when its
    /// AgentType matches, otherwise null. AddAgent names agents after their role, so agents sharing
    /// a role share a name and Find returns the first of them.
    /// </summary>
    public GameObject GetAgentByNameAndType(string name, SCTypes.AgentType type)
    {
        Transform attackTransform = transform.Find("teamA/" + name);
        Transform defenseTransform = transform.Find("teamD/" + name);
        GameObject attackAgent = attackTransform != null ? attackTransform.gameObject : null;
        GameObject defenseAgent = defenseTransform != null ? defenseTransform.gameObject : null;

        if (attackAgent != null && attackAgent.GetComponent<Agent>().AgentType == type)
        {
            return attackAgent;
        }
        else if (defenseAgent != null && defenseAgent.GetComponent<Agent>().AgentType == type)
        {
            return defenseAgent;
        }

        return null;
    }

    /// <summary>
    /// True when one object holds both roles; also true when neither has been set.
    /// </summary>
    public bool IsPlayerStartingAgent()
    {
        return StartAgent == PlayerAgent;
    }

    /// <summary>
    /// Re-finds the root when the cached reference is null, a check that with Unity's null
    /// comparison also covers a destroyed object.
    /// </summary>
    public Transform GetAttackTeam()
    {
        if (m_teamA == null)
            m_teamA = transform.Find("teamA");

        return m_teamA;
    }

    public Transform GetDefenseTeam()
    {
        if (m_teamD == null)
            m_teamD = transform.Find("teamD");

        return m_teamD;
    }

    /// <summary>
    /// m_trainingElements holds only elements added as flags, and the name check relies on
    /// AddTrainingElement naming each one after its prefab.
    /// </summary>
    public GameObject GetTrainingFlagById(int id) {
        foreach(GameObject go in m_trainingElements) {
            if (go.name == "Flag" && go.GetComponent<TrainingPositionDummy>().Id == id)
                return go;
        }
        return null;
    }

    /// <summary>
    /// Builds the sequence from JSON into the current hierarchy, which callers clear first with
    /// New. The order matters: attackers before defenders, desmark and action points before the
    /// control points that use action points and defenders, then goalkeeper, ball and training
    /// props. WallPosition is computed last from the loaded defenders. An optional key counts as
    /// absent when its text is empty.
    /// </summary>
    public void LoadJsonData(string json)
    {
        JSONClass data = JSON.Parse(json).AsObject;

        // Difficulty is reset first, so a sequence without the key does not inherit the previous
        // value.
        SequenceDifficulty = 0;
        if(!string.IsNullOrEmpty(data["SequenceDifficulty"].ToString())) {
            SequenceDifficulty = data["SequenceDifficulty"].AsInt;
        }

        JSONArray attackTeam = JSON.Parse(data["attack"].ToString()).AsArray;
        JSONArray defenseTeam = JSON.Parse(data["defense"].ToString()).AsArray;

        JSONArray actionPoints = JSON.Parse(data["actionPoints"].ToString()).AsArray;
        JSONArray controlPoints = JSON.Parse(data["controlPoints"].ToString()).AsArray;
        JSONArray desmarkPoints;
        // Files without desmarkPoints get an empty array, so the loop below does nothing.
        if (data["desmarkPoints"] != null) { 
            desmarkPoints = JSON.Parse(data["desmarkPoints"].ToString()).AsArray;
        } else {
            desmarkPoints = new JSONArray();
        }

        for (int i = 0; i < attackTeam.Count; i++)
        {
            AddAgent(SCTypes.AgentType.Atacante, attackTeam[i].AsObject);
        }

        for (int i = 0; i < defenseTeam.Count; i++)
        {
            AddAgent(SCTypes.AgentType.Defensa, defenseTeam[i].AsObject);
        }

        for(int i = 0; i < desmarkPoints.Count; i++)
        {
            AddDesmarkPoint(desmarkPoints[i].AsObject);
        }

        for (int i = 0; i < actionPoints.Count; i++)
        {
            AddActionPoint(actionPoints[i].AsObject);
        }

        for (int i = 0; i < controlPoints.Count; i++)
        {
            // Control points receive only the defence list as their agents.
            AddControlPoint(controlPoints[i].AsObject, this.m_defenseAgents);
        }

        // An absent useGoalkeeper key means true.
        UseGoalKeeper = true;
        if (!string.IsNullOrEmpty(data["useGoalkeeper"].ToString()))
            UseGoalKeeper = data["useGoalkeeper"].AsBool;

        if (UseGoalKeeper)
        {
            // A PorteroIA must exist in the scene, and each optional key overrides only its own
            // setting. The miss factor is also copied to FactorFalloDefault, keeping the two equal
            // after a load.
            PorteroIA porteroIA = GameObject.FindObjectOfType<PorteroIA>();

            if (!string.IsNullOrEmpty((string)data["goalkeeperPos"]))
                porteroIA.transform.position = ParseVector3((string)data["goalkeeperPos"]);

            if (!string.IsNullOrEmpty((string)data["goalkeeperRot"]))
                porteroIA.transform.localRotation = ParseQuaternion((string)data["goalkeeperRot"]);

            if (!string.IsNullOrEmpty((string)data["goalkeeperFactorFallo"])) {
                // Invariant culture keeps the decimal point independent of the device locale,
                // matching how GetJson writes these factors.
                porteroIA.FactorFallo = float.Parse((string)data["goalkeeperFactorFallo"], System.Globalization.CultureInfo.InvariantCulture);
                porteroIA.FactorFalloDefault = porteroIA.FactorFallo;
            }

            if (!string.IsNullOrEmpty((string)data["goalkeeperFactorPosicionamiento"]))
                porteroIA.FactorPosicionamiento = float.Parse((string)data["goalkeeperFactorPosicionamiento"], System.Globalization.CultureInfo.InvariantCulture);
        }

        // The controller and the simulation object are moved to the same point; without
        // ballPosition both go to the world origin.
        if (!string.IsNullOrEmpty((string)data["ballPosition"]))
        {
            Vector3 ballPosition = ParseVector3((string)data["ballPosition"]);
            GameObject.FindObjectOfType<BallController>().transform.position = ballPosition;
            GameObject.FindObjectOfType<BallSim>().transform.position = ballPosition;
        }
        else
        {
            GameObject.FindObjectOfType<BallController>().transform.position = Vector3.zero;
            GameObject.FindObjectOfType<BallSim>().transform.position = Vector3.zero;
        }

        // Each element's type string selects the prefab and decides which child transforms are
        // restored. The child paths used here (Aro, Palo, Pared/Barrera, Pared/Railes,
        // Diana/Degradado) must exist in those prefabs.
        if (!string.IsNullOrEmpty(data["trainingElements"].ToString()))
        {
            JSONArray trainingElements = JSON.Parse(data["trainingElements"].ToString()).AsArray;
            for (int i = 0; i < trainingElements.Count; i++)
            {
                // INSTANTIATE TRAINING ELEMENT
                if (trainingElements[i]["type"].Value == "Flag")
                {
                    AddTrainingElement(ParseVector3(trainingElements[i]["position"].Value), ParseQuaternion(trainingElements[i]["rotation"].Value),
                        trainingElements[i]["type"].Value, null, trainingElements[i]["Id"].AsInt);
                }
                else if (trainingElements[i]["type"].Value == "Aro")
                {
                    GameObject ring = AddTrainingElement(ParseVector3(trainingElements[i]["position"].Value), ParseQuaternion(trainingElements[i]["rotation"].Value), trainingElements[i]["type"].Value);
                    // Child positions were saved in world space and scales in local space, and
                    // they are restored the same way.
                    ring.transform.Find("Aro").position = ParseVector3(trainingElements[i]["ringPos"].Value);
                    ring.transform.Find("Aro").localScale = ParseVector3(trainingElements[i]["ringScale"].Value);
                    ring.transform.Find("Palo").position = ParseVector3(trainingElements[i]["stickPos"].Value);
                    ring.transform.Find("Palo").localScale = ParseVector3(trainingElements[i]["stickScale"].Value);
                }
                else if (trainingElements[i]["type"].Value == "ParedMovil")
                {
                    GameObject wall = AddTrainingElement(ParseVector3(trainingElements[i]["position"].Value), ParseQuaternion(trainingElements[i]["rotation"].Value), trainingElements[i]["type"].Value);
                    wall.transform.Find("Pared/Barrera").position = ParseVector3(trainingElements[i]["wallPos"].Value);
                    wall.transform.Find("Pared/Barrera").localScale = ParseVector3(trainingElements[i]["wallScale"].Value);
                    wall.transform.Find("Pared/Railes").position = ParseVector3(trainingElements[i]["railPos"].Value);
                    wall.transform.Find("Pared/Railes").localScale = ParseVector3(trainingElements[i]["railScale"].Value);
                }
                else if (trainingElements[i]["type"].Value == "Rueda")
                {
                    GameObject element = AddTrainingElement(ParseVector3(trainingElements[i]["position"].Value), ParseQuaternion(trainingElements[i]["rotation"].Value), trainingElements[i]["type"].Value);
                    element.transform.localScale = ParseVector3(trainingElements[i]["scale"].Value);
                }
                else if (trainingElements[i]["type"].Value == "Target")
                {
                    GameObject target = AddTrainingElement(ParseVector3(trainingElements[i]["position"].Value), ParseQuaternion(trainingElements[i]["rotation"].Value), trainingElements[i]["type"].Value);

                    List<Transform> sticks = new List<Transform>();

                    // Sticks are the children whose names contain Palo, in hierarchy order. The
                    // first two are stick1 and stick2, the same order GetJson uses, so at least
                    // two must exist.
                    foreach (Transform child in target.transform)
                    {
                        if (child.transform.name.Contains("Palo"))
                            sticks.Add(child);
                    }

                    sticks[0].position = ParseVector3(trainingElements[i]["stick1Pos"].Value);
                    sticks[0].localScale = ParseVector3(trainingElements[i]["stick1Scale"].Value);
                    sticks[1].position = ParseVector3(trainingElements[i]["stick2Pos"].Value);
                    sticks[1].localScale = ParseVector3(trainingElements[i]["stick2Scale"].Value);

                    target.transform.Find("Diana/Degradado").position = ParseVector3(trainingElements[i]["gradientPos"].Value);
                    target.transform.Find("Diana/Degradado").localScale = ParseVector3(trainingElements[i]["gradientScale"].Value);
                }
                else
                {
                    // Any other type takes an optional scale. Of the resizable props, Diana, Caja
                    // and ParedA reach this branch with a saved scale; the rest keep their prefab
                    // scale.
                    Vector3? scale = null;

                    if (!string.IsNullOrEmpty(trainingElements[i]["scale"].Value))
                        scale = ParseVector3(trainingElements[i]["scale"].Value);

                    AddTrainingElement(ParseVector3(trainingElements[i]["position"].Value), ParseQuaternion(trainingElements[i]["rotation"].Value), trainingElements[i]["type"].Value, scale);
                }

                // SETTING TWEEN POSITION
                if (!string.IsNullOrEmpty(trainingElements[i]["tween"].ToString()))
                {
                    // Tweens go on m_lastAddedTrainingElement, which every branch above has just
                    // set through AddTrainingElement, so they land on this iteration's element.
                    // initDelta is optional.
                    RTweenPosition tween = m_lastAddedTrainingElement.AddComponent<RTweenPosition>();
                    tween.From = ParseVector3(trainingElements[i]["tween"]["from"].Value);
                    tween.To = ParseVector3(trainingElements[i]["tween"]["to"].Value);
                    tween.Duration = float.Parse(trainingElements[i]["tween"]["duration"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    tween.loop = trainingElements[i]["tween"]["loop"].AsBool;

                    if (!string.IsNullOrEmpty(trainingElements[i]["tween"]["initDelta"].ToString()))
                        tween.InitDelta = float.Parse(trainingElements[i]["tween"]["initDelta"].Value, System.Globalization.CultureInfo.InvariantCulture);
                }

                // SETTING TWEEN ROTATION
                if (!string.IsNullOrEmpty(trainingElements[i]["tweenRotation"].ToString()))
                {
                    RTweenRotation tween = m_lastAddedTrainingElement.AddComponent<RTweenRotation>();
                    // Rotation tweens store from and to as single floats about an axis vector,
                    // while position and scale tweens use vectors.
                    tween.From = float.Parse(trainingElements[i]["tweenRotation"]["from"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    tween.To = float.Parse(trainingElements[i]["tweenRotation"]["to"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    tween.Axis = ParseVector3(trainingElements[i]["tweenRotation"]["axis"].Value);
                    tween.Duration = float.Parse(trainingElements[i]["tweenRotation"]["duration"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    tween.loop = trainingElements[i]["tweenRotation"]["loop"].AsBool;

                    if (!string.IsNullOrEmpty(trainingElements[i]["tweenRotation"]["initDelta"].ToString()))
                        tween.InitDelta = float.Parse(trainingElements[i]["tweenRotation"]["initDelta"].Value, System.Globalization.CultureInfo.InvariantCulture);
                }

                // SETTING TWEEN SCALE
                if (!string.IsNullOrEmpty(trainingElements[i]["tweenScale"].ToString()))
                {
                    RTweenScale tween = m_lastAddedTrainingElement.AddComponent<RTweenScale>();
                    tween.From = ParseVector3(trainingElements[i]["tweenScale"]["from"].Value);
                    tween.To = ParseVector3(trainingElements[i]["tweenScale"]["to"].Value);
                    tween.Duration = float.Parse(trainingElements[i]["tweenScale"]["duration"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    tween.loop = trainingElements[i]["tweenScale"]["loop"].AsBool;

                    if (!string.IsNullOrEmpty(trainingElements[i]["tweenScale"]["initDelta"].ToString()))
                        tween.InitDelta = float.Parse(trainingElements[i]["tweenScale"]["initDelta"].Value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        // Stored only after the whole document has been applied.
        m_lastLoadedSequence = json;

        // Save the wall position
        List<Vector3> wallPositions = new List<Vector3>();
        // WallPosition is the mean position of the wall defenders; for example, walls at (0,0,10)
        // and (2,0,12) give (1,0,11).
        foreach (GameObject agent in m_defenseAgents)
        {
            if (agent.GetComponent<Agent>().Wall)
                wallPositions.Add(agent.transform.position);
        }

        if (wallPositions.Count == 0)
            this.WallPosition = null;
        else
        {
            Vector3 wall = Vector3.zero;
            foreach (Vector3 pos in wallPositions)
                wall += pos;

            this.WallPosition = wall / wallPositions.Count;
        }

    }

    /// <summary>
    /// Serialises the scene into the JSON shape LoadJsonData reads. It first rebuilds the lists
    /// from the hierarchy, so objects added, moved or deleted outside the Add methods are included.
    /// Saving also renumbers everything: attackers get Ids 0 to n-1, defenders continue from n, and
    /// desmark and action points are numbered from 0 in list order.
    /// </summary>
    public string GetJson()
    {
        this.RestoreContent();

        JSONClass data = new JSONClass();

        JSONArray attackAgentsArray = new JSONArray();
        JSONArray defenseAgentsArray = new JSONArray();
        JSONArray actionPointsArray = new JSONArray();
        JSONArray controlPointsArray = new JSONArray();
        JSONArray desmarkPointsArray = new JSONArray();

        // One counter across both teams keeps agent Ids unique: 3 attackers get 0, 1 and 2, and 2
        // defenders then get 3 and 4. The Ids are written onto the live Agent components as well
        // as into the JSON.
        int idCounter = 0;
        foreach (GameObject go in m_attackAgents)
        {
            // Null entries are skipped without using up an Id.
            if (go == null)
                continue;

            go.GetComponent<Agent>().Id = idCounter;
            attackAgentsArray.Add(go.GetComponent<Agent>().GetJson());
            idCounter++;
        }

        foreach (GameObject go in m_defenseAgents)
        {
            if (go == null)
                continue;

            go.GetComponent<Agent>().Id = idCounter;
            defenseAgentsArray.Add(go.GetComponent<Agent>().GetJson());
            idCounter++;
        }

        // Desmark and action point Ids restart at 0 and are passed to each point's GetJson rather
        // than stored on the component here.
        idCounter = 0;
        foreach (GameObject go in m_desmarkPoints)
        {
            if (go == null)
                continue;

            desmarkPointsArray.Add(go.GetComponent<DesmarkPoint>().GetJson(idCounter));
            idCounter++;
        }

        idCounter = 0;
        foreach (GameObject go in m_actionPoints)
        {
            if (go == null)
                continue;

            actionPointsArray.Add(go.GetComponent<ActionPoint>().GetJson(idCounter));
            idCounter++;
        }

        foreach (GameObject go in m_controlPoints)
        {
            if (go == null)
                continue;

            controlPointsArray.Add(go.GetComponent<ControlPoint>().GetJson());
        }

        // The goalkeeper's values are written whatever UseGoalKeeper is, so a PorteroIA must be
        // present in the scene.
        PorteroIA porteroIA = GameObject.FindObjectOfType<PorteroIA>();
        string goalKeeperPos = porteroIA.transform.position.ToString();
        string goalKeeperRot = porteroIA.transform.localRotation.ToString();
        string goalKeeperFactorFallo = porteroIA.FactorFallo.ToString(System.Globalization.CultureInfo.InvariantCulture);
        string goalKeeperFactorPosicionamiento = porteroIA.FactorPosicionamiento.ToString(System.Globalization.CultureInfo.InvariantCulture);

        JSONArray trainingElements = new JSONArray();
        // Training elements are read from the children of m_trainingRoot rather than from
        // m_trainingElements, so every prop is saved, flags included.
        if (m_trainingRoot.childCount > 0)
        {
            foreach (Transform trElement in m_trainingRoot)
            {
                JSONClass element = new JSONClass();

                // The GameObject name is saved as the type, so it must still be a name
                // GetTrainingPrefab(string) accepts. The position and rotation are local to the
                // training root.
                element.Add("type", trElement.name);
                element.Add("position", trElement.localPosition.ToString());
                element.Add("rotation", QuaternionToString(trElement.localRotation));

                // CASO ESPECIAL: ARO
                if (trElement.name == "Aro")
                {
                    element.Add("ringPos", trElement.Find("Aro").position.ToString());
                    element.Add("ringScale", trElement.Find("Aro").localScale.ToString());

                    element.Add("stickPos", trElement.Find("Palo").position.ToString());
                    element.Add("stickScale", trElement.Find("Palo").localScale.ToString());
                }

                //CASO ESPECIAL: PARED MOVIL
                else if (trElement.name == "ParedMovil")
                {
                    element.Add("wallPos", trElement.Find("Pared/Barrera").position.ToString());
                    element.Add("wallScale", trElement.Find("Pared/Barrera").localScale.ToString());

                    element.Add("railPos", trElement.Find("Pared/Railes").position.ToString());
                    element.Add("railScale", trElement.Find("Pared/Railes").localScale.ToString());
                }
                // CASO ESPECIAL: ELEMENTOS REDIMENSIONABLES
                else if (trElement.name == "Rueda" || trElement.name == "Diana" || trElement.name == "Caja" || trElement.name == "ParedA")
                {
                    element.Add("scale", trElement.localScale.ToString());
                }

                // CASO ESPECIAL: TARGET
                else if (trElement.name == "Target")
                {
                    List<Transform> sticks = new List<Transform>();

                    foreach (Transform child in trElement)
                    {
                        if (child.transform.name.Contains("Palo"))
                            sticks.Add(child);
                    }

                    element.Add("stick1Pos", sticks[0].position.ToString());
                    element.Add("stick1Scale", sticks[0].localScale.ToString());
                    element.Add("stick2Pos", sticks[1].position.ToString());
                    element.Add("stick2Scale", sticks[1].localScale.ToString());

                    element.Add("gradientPos", trElement.Find("Diana/Degradado").position.ToString());
                    element.Add("gradientScale", trElement.Find("Diana/Degradado").localScale.ToString());
                }

                else if (trElement.name == "Flag")
                {
                    element.Add("Id", trElement.GetComponent<TrainingPositionDummy>().Id.ToString());
                }

                // SAVING TWEEN POSITION
                if (trElement.GetComponent<RTweenPosition>() != null)
                {
                    JSONClass tween = new JSONClass();

                    tween.Add("from", trElement.GetComponent<RTweenPosition>().From.ToString());
                    tween.Add("to", trElement.GetComponent<RTweenPosition>().To.ToString());
                    tween.Add("duration", trElement.GetComponent<RTweenPosition>().Duration.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    tween.Add("loop", trElement.GetComponent<RTweenPosition>().loop.ToString());
                    tween.Add("initDelta", trElement.GetComponent<RTweenPosition>().InitDelta.ToString(System.Globalization.CultureInfo.InvariantCulture));

                    element.Add("tween", tween);
                }

                // SAVING TWEEN ROTATION
                if (trElement.GetComponent<RTweenRotation>() != null)
                {
                    JSONClass tween = new JSONClass();

                    tween.Add("from", trElement.GetComponent<RTweenRotation>().From.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    tween.Add("to", trElement.GetComponent<RTweenRotation>().To.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    tween.Add("axis", trElement.GetComponent<RTweenRotation>().Axis.ToString());
                    tween.Add("duration", trElement.GetComponent<RTweenRotation>().Duration.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    tween.Add("loop", trElement.GetComponent<RTweenRotation>().loop.ToString());
                    tween.Add("initDelta", trElement.GetComponent<RTweenRotation>().InitDelta.ToString(System.Globalization.CultureInfo.InvariantCulture));

                    element.Add("tweenRotation", tween);
                }

                // SAVING TWEEN SCALE
                if (trElement.GetComponent<RTweenScale>() != null)
                {
                    JSONClass tween = new JSONClass();

                    tween.Add("from", trElement.GetComponent<RTweenScale>().From.ToString());
                    tween.Add("to", trElement.GetComponent<RTweenScale>().To.ToString());
                    tween.Add("duration", trElement.GetComponent<RTweenScale>().Duration.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    tween.Add("loop", trElement.GetComponent<RTweenScale>().loop.ToString());
                    tween.Add("initDelta", trElement.GetComponent<RTweenScale>().InitDelta.ToString(System.Globalization.CultureInfo.InvariantCulture));

                    element.Add("tweenScale", tween);
                }

                trainingElements.Add(element);
            }
        }

        // Every value is stored as a string, including the difficulty and the goalkeeper flag,
        // which LoadJsonData reads back with AsInt and AsBool.
        data.Add("SequenceDifficulty", SequenceDifficulty.ToString());
        data.Add("attack", attackAgentsArray);
        data.Add("defense", defenseAgentsArray);
        data.Add("actionPoints", actionPointsArray);
        data.Add("controlPoints", controlPointsArray);
        data.Add("desmarkPoints", desmarkPointsArray);
        data.Add("goalkeeperPos", goalKeeperPos);
        data.Add("goalkeeperRot", goalKeeperRot);
        data.Add("goalkeeperFactorFallo", goalKeeperFactorFallo);
        data.Add("goalkeeperFactorPosicionamiento", goalKeeperFactorPosicionamiento);
        data.Add("useGoalkeeper", UseGoalKeeper.ToString());
        data.Add("trainingElements", trainingElements);

        // ballPosition is written only when a BallController exists; without it, loading puts the
        // ball at the origin.
        if (GameObject.FindObjectOfType<BallController>() != null)
            data.Add("ballPosition", GameObject.FindObjectOfType<BallController>().transform.position.ToString());

        return data.ToString();
    }

    /// <summary>
    /// Maps editor enum values to the prefab slots on the singleton; a value without a branch
    /// returns null.
    /// </summary>
    public GameObject GetTrainingPrefab(SCTypes.TrainingElement type)
    {
        if (type == SCTypes.TrainingElement.BARRERA)
            return Instance.Barrera;

        else if (type == SCTypes.TrainingElement.BARRERA_DERRIBABLE)
            return Instance.BarreraDerribable;

        else if (type == SCTypes.TrainingElement.BARRERA_LARGA)
            return Instance.BarreraLarga;

        else if (type == SCTypes.TrainingElement.DIANA)
            return Instance.Diana;

        else if (type == SCTypes.TrainingElement.PARED_A)
            return Instance.ParedA;

        else if (type == SCTypes.TrainingElement.PARED_B)
            return Instance.ParedB;

        else if (type == SCTypes.TrainingElement.PARED_C)
            return Instance.ParedC;

        else if (type == SCTypes.TrainingElement.RAIL)
            return Instance.Rail;

        else if (type == SCTypes.TrainingElement.ARO)
            return Instance.Aro;

        else if (type == SCTypes.TrainingElement.TARGET)
            return Instance.Target;

        else if (type == SCTypes.TrainingElement.PARED_MOVIL)
            return Instance.ParedMovil;

        else if (type == SCTypes.TrainingElement.RUEDA)
            return Instance.Rueda;

        else if (type == SCTypes.TrainingElement.CAJA)
            return Instance.Caja;

        else if (type == SCTypes.TrainingElement.INICIO)
            return Instance.Inicio;

        return null;
    }

    /// <summary>
    /// Maps saved type names, which are the prefab names, back to prefab slots; unknown names
    /// return null.
    /// </summary>
    public GameObject GetTrainingPrefab(string type)
    {
        if (type == "Barrera")
            return Instance.Barrera;

        else if (type == "BarreraLarga")
            return Instance.BarreraLarga;

        else if (type == "BarreraDerribable")
            return Instance.BarreraDerribable;

        else if (type == "Diana")
            return Instance.Diana;

        else if (type == "ParedA")
            return Instance.ParedA;

        else if (type == "ParedB")
            return Instance.ParedB;

        else if (type == "ParedC")
            return Instance.ParedC;

        else if (type == "Rail")
            return Instance.Rail;

        else if (type == "Aro")
            return Instance.Aro;

        else if (type == "Target")
            return Instance.Target;

        else if (type == "ParedMovil")
            return Instance.ParedMovil;

        else if (type == "Rueda")
            return Instance.Rueda;

        else if (type == "Caja")
            return Instance.Caja;

        else if (type == "Inicio")
            return Instance.Inicio;

        else if (type == "Flag")
            return Instance.Flag;

        return null;
    }

    /// <summary>
    /// Arms the tap-to-skip watcher for autoplay. Any previous watcher is stopped first, so only
    /// one is listening at a time. The skip flag is cleared even when skipping is disabled.
    /// </summary>
    void SequenceSkipSetup()
    {
        bool autoplay = Autoplay;

        m_autoplaySkip = false;

        if (autoplay && AutoplaySkipEnabled)
        {
            if (m_autoplaySkipCoroutine != null)
                StopCoroutine(m_autoplaySkipCoroutine);
            m_autoplaySkipCoroutine = SaltarSecuencia();
            StartCoroutine(m_autoplaySkipCoroutine);
        }
    }

    public bool FailAlreadyCalled {
        get;
        set;
    }

    /// <summary>
    /// Waits frame by frame for a left mouse press, then silences ball events. In a goal cinematic
    /// it fades out, waits one second past the fade, sets the skip flag and raises AutoplaySkip,
    /// then BallGoal. BallGoal reaches OnBallGoalCelebration, whose GoalCelebration sees the flag
    /// and ends the sequence as a victory. Outside a cinematic the tap only silences ball events.
    /// </summary>
    public IEnumerator SaltarSecuencia()
    {
        bool tap = false;

        while (!tap)
        {
            if (Input.GetMouseButtonDown(0))
                tap = true;

            yield return null;
        }

        BallController.Instance.DontSendEvents();

        if (Instance.GoalCinematic)
        {
            SSCamera.Instance.FadeOut(SCPublicParams.Instance.FADE_OUT_TIME, 0);
            yield return new WaitForSeconds(1 + SCPublicParams.Instance.FADE_OUT_TIME);

            SSCamera.Instance.Initialized = false;

            m_autoplaySkip = true;
            SCEvents.Notify(SCEvents.SCEventTypes.AutoplaySkip);

            SCEvents.Notify(SCEvents.SCEventTypes.BallGoal);
        }
        yield return null;
    }

    /// <summary>
    /// Handler for GoalReplayFinished; it releases the wait loop in GoalCelebration.
    /// </summary>
    private void OnGoalReplayFinished()
    {
        m_playingGoalReplay = false;
    }

    /// <summary>
    /// Waits up to time seconds of scaled time, or until a tap, checking once per frame. Because
    /// Time.deltaTime is scaled, the countdown stops while the game is paused, and taps are ignored
    /// then too. For example, with time 3 and a tap after 1 second, the wait ends on the next
    /// frame.
    /// </summary>
    IEnumerator WaitForSecondsOrTap(float time)
    {
        m_coroutineTime = time;

        while (m_coroutineTime > 0)
        {
            m_coroutineTime -= Time.deltaTime;

            if (Input.GetMouseButtonDown(0) && Time.timeScale > 0) {
                m_coroutineTime = 0;
            }

            yield return null;
        }
    }

    /// <summary>
    /// The goalkeeper reacts first. In normal play a realtime pause follows, unaffected by
    /// timeScale, then the camera celebrates; autoplay stops recording instead. A pending autoplay
    /// skip ends the sequence at once. Otherwise the optional celebration wait, the optional goal
    /// replay and a fade run before victory is reported, but under the editor launcher the sequence
    /// is reset to play again instead of ending.
    /// </summary>
    IEnumerator GoalCelebration()
    {
        // Primero el portero
        AIManager.Instance.EnemyGoalkeeper.OnGoalEvent();

        // Tiempo para que el portero determine el gol o ver en autoplay
        if (!Instance.Autoplay)
            yield return new WaitForSecondsRealtime(SCPublicParams.Instance.EXTRA_TIME_BEFORE_CELEBRATION);

        // Autoplay stops all recording instead of starting the celebration camera.
        if (Instance.Autoplay)
            ReplayMNG.Instance.StopRecordingAll();

        else
        {
            // Focuses on the last agent that had the ball, falling back to the current holder when
            // that is null.
            if (AIManager.Instance.LastAgentWithBall != null)
                SSCamera.Instance.CelebrationMode(AIManager.Instance.LastAgentWithBall.transform, true);
            else
                SSCamera.Instance.CelebrationMode(AIManager.Instance.AgentWithBall.transform, true);
        }

        // Set only by SaltarSecuencia; it is cleared here so that a later goal is celebrated
        // normally.
        if (m_autoplaySkip) {
            m_autoplaySkip = false;
            SCEvents.Notify(SCEvents.SCEventTypes.SequenceVictory);
            EndSequence();
        }
        else
        {
            if (!SoccerCore.SkipCelebration)
            {
                // Normal play waits the configured CELEBRATION_TIME and autoplay a fixed 2
                // seconds; a tap cuts either wait short.
                if (!Autoplay) {
                    yield return Instance.StartCoroutine(WaitForSecondsOrTap(SCPublicParams.Instance.CELEBRATION_TIME));
                } else {
                    yield return Instance.StartCoroutine(WaitForSecondsOrTap(2f));
                }
            }

            // The replay runs only in normal play with SkipGoalReplay off. Otherwise
            // m_playingGoalReplay stays false and the loop below ends at once.
            if (!Instance.Autoplay && !SoccerCore.SkipGoalReplay)
            {
                m_playingGoalReplay = true;
                ReplayMNG.Instance.GoalScored();
            }

            while (m_playingGoalReplay)
            {
               // In a Unity coroutine, yielding a plain value waits one frame.
               yield return 1;
            }


            // Without the editor launcher the sequence ends as a victory after the fade. With it,
            // the AI and camera are reset and the behaviour trees restarted, so the same sequence
            // can be played again.
            if (SCEditorLauncher.Instance == null)
            {
                SSCamera.Instance.StopCelebrationMode();

                SSCamera.Instance.FadeOut(SCPublicParams.Instance.FADE_OUT_TIME, 0);
                yield return new WaitForSecondsRealtime(SCPublicParams.Instance.FADE_OUT_TIME);

                SCEvents.Notify(SCEvents.SCEventTypes.SequenceVictory);
                EndSequence();
            }
            else
            {
                AIManager.Instance.IsReady = false;
                AIManager.Instance.StopAllBehaviourTrees();

                // Resets the goalkeeper and clears FailInProgress once no replay is playing.
                ReplayOK();

                SSCamera.Instance.InitSetup(null, null, true);

                AIManager.Instance.Init();
                AIManager.Instance.EnableAllBehaviourTrees();
            }
        }
    }

    /// <summary>
    /// Only fades out; it raises no event and does not call EndSequence.
    /// </summary>
    public void EndAutoplayFailSequence()
    {
        StartCoroutine(AutoplayFailSequence());
    }

    IEnumerator AutoplayFailSequence()
    {
        SSCamera.Instance.FadeOut(SCPublicParams.Instance.FADE_OUT_TIME, 0);
        yield return new WaitForSecondsRealtime(SCPublicParams.Instance.FADE_OUT_TIME);
    }

    /// <summary>
    /// Prepares a loaded sequence for play, so it must run after a load: StartAgent must be set and
    /// the agents in place. Visual setup comes first, then difficulty, stats and goalkeeper, then
    /// ball, AI and start agent, then replay settings, the skip watcher, the goal event
    /// subscriptions and the camera. The result object is recreated last.
    /// </summary>
    public void PostLoadSetup(SCSequenceConfig sequenceConfig)
    {
        MaterialConfigurer.Instance.SetAgentBoots();

        MaterialConfigurer.Instance.ConfigureAllyMaterials(sequenceConfig.friendShirtColor1, sequenceConfig.friendShirtColor2, sequenceConfig.friendPantsColor, sequenceConfig.friendClothesType);
        MaterialConfigurer.Instance.ConfigureEnemyMaterials(sequenceConfig.enemyShirtColor1, sequenceConfig.enemyShirtColor2, sequenceConfig.enemyPantsColor, sequenceConfig.enemyClothesType);
        MaterialConfigurer.Instance.ConfigureGoalkeeperMaterials(sequenceConfig.goalKeeperColor);

        MaterialConfigurer.Instance.RenderNamesAndNumbers(
            sequenceConfig.PlayerTeamNames, sequenceConfig.PlayerTeamNumbers,
            sequenceConfig.OpponentTeamNames, sequenceConfig.OpponentTeamNumbers,
            sequenceConfig.PlayerTeamAspectId, sequenceConfig.EnemyTeamAspectId);

        MaterialConfigurer.Instance.SetAgentNameAndNumbers();

        MaterialConfigurer.Instance.ConfigureAllyShields(sequenceConfig.friendShield, sequenceConfig.randomShields);
        MaterialConfigurer.Instance.ConfigureEnemyShields(sequenceConfig.enemyShield, sequenceConfig.randomShields);

        // Hacemos aspects
        MatchAvatarAspectConfigMNG.Instance.SetAgentsAspect
        (
            sequenceConfig.PlayerTeamAspectId, sequenceConfig.EnemyTeamAspectId,
            sequenceConfig.PlayerAgentAspect
        );

        // Set Sequence Difficulty
        SequenceDifficultyMode = sequenceConfig.DifficultyMode;

        // Setee stats setting
        AIManager.Instance.ConfigureAgentsStats(
            sequenceConfig.PlayerTeamPower, sequenceConfig.EnemyTeamPower,
            sequenceConfig.PlayerSkills);

        // Activar / Desactivar Portero
        if (UseGoalKeeper || SoccerCore.IsSCEditorLauncher)
        {
            // The goalkeeper stays enabled under the editor launcher even when the sequence turns
            // it off.
            AIManager.Instance.EnemyGoalkeeper.EnableGoalkeeper();
        }
        else
        {
            AIManager.Instance.EnemyGoalkeeper.DisableGoalkeeper();
        }

        BallController.Instance.OnSequenceLoaded();
        AIManager.Instance.Init();
        Instance.StartAgent.GetComponent<Agent>().SetAsStartAgent();
        // set MaxReplay
        ReplayMNG.Instance.MaxReplayTime = sequenceConfig.maxReplayTime;
        // set Replay Enabled
        if (sequenceConfig.ReplayEnabled)
            ReplayMNG.Instance.EnableReplay();
        else {
            ReplayMNG.Instance.DisableReplay();
        }

        ReplayMNG.Instance.OnSequenceLoaded();

        SequenceSkipSetup();

        // Both handlers are removed again by UnsubscribeFromEvents when EndSequence runs.
        SCEvents.Subscribe(SCEvents.SCEventTypes.GoalReplayFinished, new SCEvents.SCDelegate(OnGoalReplayFinished), false);
        SCEvents.Subscribe(SCEvents.SCEventTypes.BallGoal, new SCEvents.SCDelegate(OnBallGoalCelebration ), true);

        // Normal play sets the camera up on the start agent; autoplay uses the camera's autoplay
        // mode.
        if (!Autoplay)
        {
            SSCamera.Instance.InitSetup(StartAgent.transform, StartAgent.GetComponent<Agent>(), true);
        }
        else
            SSCamera.Instance.AutoplayMode();

        SequenceResultData = new SCSequenceResult();
    }

    /// <summary>
    /// Stops the tap-to-skip watcher, so a later tap cannot raise AutoplaySkip and BallGoal again,
    /// then runs GoalCelebration on the singleton.
    /// </summary>
    void OnBallGoalCelebration()
    {
        if (m_autoplaySkipCoroutine != null)
            Instance.StopCoroutine(m_autoplaySkipCoroutine);

        Instance.StartCoroutine(GoalCelebration());
    }

    private void UnsubscribeFromEvents()
    {
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallGoal, OnBallGoalCelebration);
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.GoalReplayFinished, OnGoalReplayFinished);
    }

    /// <summary>
    /// Ends play in this order: stops the skip watcher, drops the goal subscriptions, clears the
    /// fail guard and raises SequenceEnd. It then reports SequenceResultData through
    /// SequenceEndCallback, unless ignoreCallback is true or no callback is set.
    /// </summary>
    public void EndSequence(bool ignoreCallback = false)
    {
        Debugger.Log("MATCH", "EndSequence");

        if (m_autoplaySkipCoroutine != null)
            StopCoroutine(m_autoplaySkipCoroutine);

        UnsubscribeFromEvents();

        FailInProgress = false;

        SCEvents.Notify(SCEvents.SCEventTypes.SequenceEnd);
        if (!ignoreCallback && SequenceEndCallback != null) {
            SequenceEndCallback(SequenceResultData);
        }
    }

    /// <summary>
    /// Starts at most one failure at a time; calls made while FailInProgress is true only log. The
    /// guard stays set after the failure event until EndSequence or EnableFail clears it.
    /// </summary>
    public void SequenceFail(float delay = 0)
    {
        if (!FailInProgress)
        {
            FailInProgress = true;

            StartCoroutine(DelayedSequenceFail(delay));
            return;
        }

        Debugger.Log("AI_MANAGER", "Se ha llamado a SequenceFail con un fallo ya en progreso.");
    }

    /// <summary>
    /// The delay is measured in real time, so timeScale does not affect it. In autoplay, a failure
    /// during a goal cinematic is also logged as an error after the event.
    /// </summary>
    IEnumerator DelayedSequenceFail(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        SCEvents.Notify(SCEvents.SCEventTypes.PlaySequenceFailed);

        if (Autoplay && GoalCinematic)
            Debug.LogError("Error: La cinematica de gol no ha acabado en gol.");
    }

    /// <summary>
    /// Called after a replay: the goalkeeper is reset now, while failures stay blocked until
    /// ReplayMNG stops playing.
    /// </summary>
    public void ReplayOK()
    {
        AIManager.Instance.EnemyGoalkeeper.ResetStatus();
        StartCoroutine(EnableFail());
    }

    IEnumerator EnableFail()
    {
        while (ReplayMNG.Instance.Playing)
        {
            yield return null;
        }

        FailInProgress = false;
    }

    /// <summary>
    /// Parses text shaped like Vector3.ToString output: the first and last characters, the
    /// brackets, are dropped and the rest is split on commas. For example, "(1.5, 0.0, -2.0)" gives
    /// 1.5, 0 and -2. Invariant culture requires a dot as the decimal separator, and fewer than
    /// three parts throw.
    /// </summary>
    public static Vector3 ParseVector3(string vector)
    {
        string[] values = vector.Substring(1, vector.Length - 2).Split(',');
        System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
        return new Vector3(float.Parse(values[0], ci), float.Parse(values[1], ci), float.Parse(values[2], ci));
    }

    /// <summary>
    /// Same format with four components in x, y, z, w order, as written by QuaternionToString.
    /// </summary>
    public static Quaternion ParseQuaternion(string quaternion)
    {
        string[] values = quaternion.Substring(1, quaternion.Length - 2).Split(',');
        System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
        return new Quaternion(float.Parse(values[0], ci), float.Parse(values[1], ci), float.Parse(values[2], ci), float.Parse(values[3], ci));
    }

    /// <summary>
    /// Writes x, y, z and w in invariant culture with no spaces, so identity becomes "(0,0,0,1)",
    /// which ParseQuaternion reads back.
    /// </summary>
    public static string QuaternionToString(Quaternion quaternion)
    {
        System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
        return "(" + quaternion.x.ToString(ci) + "," + quaternion.y.ToString(ci) + "," + quaternion.z.ToString(ci) + "," + quaternion.w.ToString(ci) + ")";
    }

    private static void SetLabelColor(GameObject go, int i) {
    }
}
