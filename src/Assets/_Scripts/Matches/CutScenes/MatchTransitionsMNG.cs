/*
 * Plays the cut-scenes between match phases: the kickoff intro, half time, extra time, penalties
 * and full time. LaunchTransition stores both teams' aspect ids, fades the camera in, picks a path
 * by transition type and then notifies the matching event. The intro and full-time paths are
 * coroutines that show prefab instances one after another, each with one randomly chosen child
 * camera, waiting a fixed time or until a tap. The half-time-style paths only activate a freshly
 * loaded prefab and finish when FinishHalfTimeTransition is called from outside.
 */
using Telvano.SoccerCORE;
using Telvano.SS;
using Telvano.SS.AI;
using Telvano.SS.Ball;
using Telvano.SS.CameraSystem;
using Telvano.TimeManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MatchTransitionsMNG : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one reached through this field.
    /// </summary>
    public static MatchTransitionsMNG Instance;

    /// <summary>
    /// Guards LoadTransitionGameObjects so the intro prefabs are instantiated once, whether Start
    /// or StartMatchTransition gets there first.
    /// </summary>
    private bool m_initialized;

    private Transform m_cutScenesParent;

    private GameObject m_matchIntroPlayersWalk;
    private GameObject m_matchIntroHandshake;
    /// <summary>
    /// One shared instance for half time, extra time and penalties; LoadHalfTimeCutscene replaces
    /// it on each of those transitions.
    /// </summary>
    private GameObject m_matchHalfTime;

    /// <summary>
    /// Stored by LaunchTransition and read later, after yields, by the coroutines that skin the
    /// cut-scene agents.
    /// </summary>
    private int m_playerTeamAspectId;
    private int m_enemyTeamAspectId;

    private float m_fadeInTime = 0.5f;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        LoadTransitionGameObjects();
    }

    private void LoadTransitionGameObjects()
    {
        if (!m_initialized)
        {
            // Transform.Find with a plain name looks only at direct children of the scene root;
            // every cut-scene instance is parented here.
            m_cutScenesParent = transform.root.Find("CutScenes");

            // Intro
            GameObject loadedCutScene = (Random.Range(0, 2) != 0) ? Resources.Load<GameObject>("MatchIntro_PlayersWalk_02") : Resources.Load<GameObject>("MatchIntro_PlayersWalk_01");
            // Random.Range(0, 2) with ints returns 0 or 1, so each walk variant is picked with
            // equal odds.
            m_matchIntroPlayersWalk = Instantiate(loadedCutScene, m_cutScenesParent);

            loadedCutScene = Resources.Load<GameObject>("MatchIntro_Handshake");
            m_matchIntroHandshake = Instantiate(loadedCutScene, m_cutScenesParent);

            m_initialized = true;
        }
    }

    private void LoadHalfTimeCutscene()
    {
        // Drops the previous half-time copy so each half-time-style transition starts from a fresh
        // instance; Unity destroys it at the end of the frame.
        Destroy(m_matchHalfTime);
        GameObject loadedCutSceneHalfTime = Resources.Load<GameObject>("Match_HalfTime");
        m_matchHalfTime = Instantiate(loadedCutSceneHalfTime, m_cutScenesParent);
    }

    /// <summary>
    /// skipSecondCutscene only affects the final branch. Any type not named here falls through to
    /// the end-match path, where EndMatchTransition tells victory and draw apart and treats
    /// everything else as defeat.
    /// </summary>
    public void LaunchTransition(SoccerCore.SCTransitionType type, int playerTeamAspectId, int enemyTeamAspectId, bool skipSecondCutscene = false)
    {
        m_playerTeamAspectId = playerTeamAspectId;
        m_enemyTeamAspectId = enemyTeamAspectId;

        TimeScaleHelper.Instance.EnableTimeInstantly();

        if (type == SoccerCore.SCTransitionType.StartMatch)
        {
            SSCamera.Instance.FadeIn(m_fadeInTime, 0.1f);

            StartCoroutine(StartMatchTransition());

            // StartCoroutine runs the intro synchronously up to its first yield, so the walk
            // cut-scene is already active when MatchStart is notified.
            SCEvents.Notify(SCEvents.SCEventTypes.MatchStart);
        }
        else if (type == SoccerCore.SCTransitionType.HalfTime)
        {
            SSCamera.Instance.FadeIn(m_fadeInTime, 0.1f);

            HalfTimeTransition();

            SCEvents.Notify(SCEvents.SCEventTypes.MatchHalfTime);
        }
        else if (type == SoccerCore.SCTransitionType.ExtraTime)
        {
            SSCamera.Instance.FadeIn(m_fadeInTime, 0.1f);

            ExtraTimeTransition();

            SCEvents.Notify(SCEvents.SCEventTypes.MatchExtraTimeStart);
        }
        else if (type == SoccerCore.SCTransitionType.ExtraTimeHalfTime)
        {
            SSCamera.Instance.FadeIn(m_fadeInTime, 0.1f);

            HalfTimeTransition();

            SCEvents.Notify(SCEvents.SCEventTypes.MatchExtraTimeHalfTime);
        }
        else if (type == SoccerCore.SCTransitionType.PenaltyShootout)
        {
            SSCamera.Instance.FadeIn(m_fadeInTime, 0.1f);

            PenaltiesTransition();

            SCEvents.Notify(SCEvents.SCEventTypes.MatchPenaltyShootout);
        }
        else
        {
            SSCamera.Instance.FadeIn(m_fadeInTime, 0.1f);

            StartCoroutine(EndMatchTransition(type, skipSecondCutscene));

            SCEvents.Notify(SCEvents.SCEventTypes.MatchEnd);
        }
    }

    /// <summary>
    /// The only way the half time, extra time and penalty paths notify TransitionEnd and end the
    /// sequence; m_matchHalfTime must already have been loaded by one of them.
    /// </summary>
    public void FinishHalfTimeTransition()
    {
        m_matchHalfTime.SetActive(false);

        SCEvents.Notify(SCEvents.SCEventTypes.TransitionEnd);
        SCEvents.Notify(SCEvents.SCEventTypes.MatchHalfTimeTransitionEnd);

        SequenceMNG.Instance.EndSequence(false);
    }

    private IEnumerator StartMatchTransition()
    {
        // Hide the veeeery first time we started this transition so we didn't see the ball
        BallController.Instance.Ball.GetComponent<Renderer>().enabled = false;
        BallController.Instance.Ball.transform.Find("FakeShadow").GetComponent<Renderer>().enabled = false;

        if (!m_initialized)
        {
            // Covers a StartMatch transition launched before this component's Start has run.
            LoadTransitionGameObjects();
        }

        // Both intro cut-scenes are skinned up front, before either is shown.
        MatchAvatarAspectConfigMNG.Instance.SetAgentsAspectCutScene(m_matchIntroPlayersWalk, m_playerTeamAspectId, m_enemyTeamAspectId);
        MatchAvatarAspectConfigMNG.Instance.SetAgentsAspectCutScene(m_matchIntroHandshake, m_playerTeamAspectId, m_enemyTeamAspectId);

        m_matchIntroPlayersWalk.SetActive(true);
        EnableCutSceneRandomCamera(m_matchIntroPlayersWalk);

        yield return StartCoroutine(WaitForSecondsOrTap(4f));

        // GetMouseButtonDown stays true for the whole frame of the press. Waiting one frame stops
        // a single tap that skipped the walk from also skipping the handshake wait, which would
        // otherwise start in the same frame.
        yield return null;

        m_matchIntroPlayersWalk.SetActive(false);

        m_matchIntroHandshake.SetActive(true);
        EnableCutSceneRandomCamera(m_matchIntroHandshake);

        // The handshake ends with a fade-out, so the match is revealed by the camera fading back
        // rather than by a cut.
        yield return StartCoroutine(WaitForSecondsOrTapAndFadeOut(3f));

        m_matchIntroHandshake.SetActive(false);

        SCEvents.Notify(SCEvents.SCEventTypes.TransitionEnd);
        SCEvents.Notify(SCEvents.SCEventTypes.MatchStartTransitionEnd);

        // The sequence is ended before the intro objects are destroyed and before the ball and its
        // shadow are shown again.
        SequenceMNG.Instance.EndSequence(false);

        Destroy(m_matchIntroPlayersWalk);
        Destroy(m_matchIntroHandshake);

        BallController.Instance.Ball.GetComponent<Renderer>().enabled = true;
        BallController.Instance.Ball.transform.Find("FakeShadow").GetComponent<Renderer>().enabled = true;
    }

    private void HalfTimeTransition()
    {
        LoadHalfTimeCutscene();

        TimeScaleHelper.Instance.EnableTimeInstantly();
        SSCamera.Instance.TurnOff();
        MatchAvatarAspectConfigMNG.Instance.SetAgentsAspectCutScene(m_matchHalfTime, m_playerTeamAspectId, m_enemyTeamAspectId);

        // Only the half-time and extra-time half-time transitions come through here, so only they
        // disable the enemy goalkeeper; extra time and penalties do not.
        AIManager.Instance.EnemyGoalkeeper.DisableGoalkeeper();

        m_matchHalfTime.SetActive(true);
    }

    private void ExtraTimeTransition()
    {
        LoadHalfTimeCutscene();

        TimeScaleHelper.Instance.EnableTimeInstantly();
        SSCamera.Instance.TurnOff();
        MatchAvatarAspectConfigMNG.Instance.SetAgentsAspectCutScene(m_matchHalfTime, m_playerTeamAspectId, m_enemyTeamAspectId);

        m_matchHalfTime.SetActive(true);
    }

    private void PenaltiesTransition()
    {
        LoadHalfTimeCutscene();

        TimeScaleHelper.Instance.EnableTimeInstantly();
        SSCamera.Instance.TurnOff();
        MatchAvatarAspectConfigMNG.Instance.SetAgentsAspectCutScene(m_matchHalfTime, m_playerTeamAspectId, m_enemyTeamAspectId);

        m_matchHalfTime.SetActive(true);
    }

    private IEnumerator EndMatchTransition(SoccerCore.SCTransitionType type, bool skipSecondCutscene = false)
    {
        TimeScaleHelper.Instance.EnableTimeInstantly();
        SSCamera.Instance.TurnOff();

        GameObject loadedCutScene;
        GameObject matchEndCutScene1;
        GameObject matchEndCutScene2;

        // Both stages are loaded and skinned up front, even when skipSecondCutscene will leave the
        // second one hidden.
        if (type == SoccerCore.SCTransitionType.MatchEndVictory)
        {
            loadedCutScene = Resources.Load<GameObject>("Match_FullTime_Victory_01");
            matchEndCutScene1 = Instantiate(loadedCutScene, m_cutScenesParent);
            loadedCutScene = Resources.Load<GameObject>("Match_FullTime_Victory_02");
            matchEndCutScene2 = Instantiate(loadedCutScene, m_cutScenesParent);
        }
        else if (type == SoccerCore.SCTransitionType.MatchEndDraw)
        {
            loadedCutScene = Resources.Load<GameObject>("Match_FullTime_Draw_01");
            matchEndCutScene1 = Instantiate(loadedCutScene, m_cutScenesParent);
            loadedCutScene = Resources.Load<GameObject>("Match_FullTime_Draw_02");
            matchEndCutScene2 = Instantiate(loadedCutScene, m_cutScenesParent);
        }
        else
        {
            loadedCutScene = Resources.Load<GameObject>("Match_FullTime_Defeat_01");
            matchEndCutScene1 = Instantiate(loadedCutScene, m_cutScenesParent);
            loadedCutScene = Resources.Load<GameObject>("Match_FullTime_Defeat_02");
            matchEndCutScene2 = Instantiate(loadedCutScene, m_cutScenesParent);
        }

        MatchAvatarAspectConfigMNG.Instance.SetAgentsAspectCutScene(matchEndCutScene1, m_playerTeamAspectId, m_enemyTeamAspectId);
        MatchAvatarAspectConfigMNG.Instance.SetAgentsAspectCutScene(matchEndCutScene2, m_playerTeamAspectId, m_enemyTeamAspectId);

        matchEndCutScene1.SetActive(true);
        EnableCutSceneRandomCamera(matchEndCutScene1);

        // Only the first full-time stage can be skipped with a tap; the second always runs its
        // full 3 seconds.
        yield return StartCoroutine(WaitForSecondsOrTap(3f));

        matchEndCutScene1.SetActive(false);

        if (!skipSecondCutscene)
        {
            matchEndCutScene2.SetActive(true);
            EnableCutSceneRandomCamera(matchEndCutScene2);

            yield return new WaitForSeconds(3.0f);

            matchEndCutScene2.SetActive(false);
        }

        SCEvents.Notify(SCEvents.SCEventTypes.TransitionEnd);
        SCEvents.Notify(SCEvents.SCEventTypes.MatchEndTransitionEnd);

        SequenceMNG.Instance.EndSequence(false);
    }

    /// <summary>
    /// Picks among direct children whose names contain "Camera" (case-sensitive). With three such
    /// children, Random.Range(0, 3) returns 0 to 2; the child at that index is activated and the
    /// other two are deactivated. With none, the count is 0 and the loop does nothing, so the
    /// cut-scene's cameras are left as they were.
    /// </summary>
    private void EnableCutSceneRandomCamera(GameObject cutScene)
    {
        List<GameObject> cameras = new List<GameObject>(2);

        foreach (Transform t in cutScene.transform)
        {
            if (t.name.Contains("Camera"))
            {
                cameras.Add(t.gameObject);
            }
        }

        int random = Random.Range(0, cameras.Count);

        for (int i = 0; i < cameras.Count; i++)
        {
            if (i == random)
            {
                cameras[i].SetActive(true);
            }
            else
            {
                cameras[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Uses scaled Time.time. Started at Time.time 10 with time 4, it yields every frame until 14,
    /// or until the frame in which the left button or a tap goes down. The check also runs in the
    /// starting frame.
    /// </summary>
    private IEnumerator WaitForSecondsOrTap(float time)
    {
        float start = Time.time;

        while (Time.time < start + time && !Input.GetMouseButtonDown(0))
        {
            yield return null;
        }
    }

    private IEnumerator WaitForSecondsOrTapAndFadeOut(float time)
    {
        float start = Time.time;

        while (Time.time < start + time && !Input.GetMouseButtonDown(0))
        {
            yield return null;
        }

        // The realtime wait matches the 0.5-second fade, so the coroutine returns only after the
        // fade whatever the time scale is.
        SSCamera.Instance.FadeOut(0.5f, 0f);

        yield return new WaitForSecondsRealtime(0.5f);
    }
}
