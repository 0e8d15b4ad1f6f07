/*
 * When EditorLaunch is set, this component plays one gameplay sequence in an endless loop without
 * the game's normal menus. Start caps the frame rate and starts Init, which reads the sequence
 * JSON from SequenceMNG once, waits a frame, subscribes the event handlers and starts Launch.
 * Launch fades in, waits two frames, then builds an SCSequenceConfig. The config uses fixed kits,
 * names and numbers plus the static power and skill fields, and passes it to
 * SoccerCore.LaunchSequence. EndSequence restarts Launch, so the loop reuses the cached JSON. The
 * static fields are read on every Launch, so setting them before a relaunch changes the next run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Telvano;
using Telvano.Debugging;
using Telvano.SS.CameraSystem;
using Telvano.SoccerCORE;
using static Telvano.SoccerCORE.SoccerCore;
using Telvano.SS.Ball;

public class SSHEditorLauncher : SCEditorLauncher
{
	/// <summary>
	/// When false, Start returns at once: no events are subscribed and no sequence is launched.
	/// </summary>
	public bool EditorLaunch;

	public static int PlayerTeamPower;
	public static int EnemyTeamPower;
	public static float PlayerSpeed;
	public static float PlayerShoot;
	public static float PlayerFreekicks;
	public static float PlayerEffect;

	/// <summary>
	/// Filled once in Init; every looped Launch reuses this same string.
	/// </summary>
	private string json;

	void Start()
	{
		if(!EditorLaunch)
			return;
		
        Debugger.Log("HIGHLIGHTS", "Editor Launcher Start");

		Application.targetFrameRate = 30;
		// Unity ignores targetFrameRate while vSyncCount is nonzero, so vSync is turned off for
		// the 30 fps cap to apply.
		QualitySettings.vSyncCount = 0;

		StartCoroutine(Init());
	}

	IEnumerator Init()
	{
		json = SequenceMNG.Instance.GetJson();
		yield return null;

		// Subscriptions are made here rather than in Launch, so looping through EndSequence does
		// not add duplicate handlers.
		SCEvents.Subscribe(SCEvents.SCEventTypes.ReplayTimeStart, OnRetryTimeStart);

		SCEvents.Subscribe(SCEvents.SCEventTypes.BallGoal, OnBallGoal);
		SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, OnSequenceLoaded);

        StartCoroutine(Launch());
	}

	IEnumerator Launch()
    {
    	SSHFade.FadeIn();

        yield return null;
		yield return null;

        SCSequenceConfig config = new SCSequenceConfig();

        config.sequenceJson = json;
        config.sequenceType = SCSequenceType.PlayerGamePlay;
        config.playSequenceType = SCTypes.SequenceType.Attack;
        config.maxReplayTime = SCPublicParams.Instance.REPLAY_TIME;

        config.PlayerAgentAspect = null;
        config.friendClothesType = SCTypes.TipoEquipacion.Lisa;
        config.friendPantsColor = Color.white;
        config.friendShirtColor1 = Color.blue;
        config.friendShirtColor2 = Color.white;

        config.enemyClothesType = SCTypes.TipoEquipacion.Lisa;
        config.enemyPantsColor = Color.white;
        config.enemyShirtColor1 = Color.red;
        config.enemyShirtColor2 = Color.black;

        config.SetShields(0, 1, false);

        config.PlayerTeamPower = PlayerTeamPower;
        config.EnemyTeamPower = EnemyTeamPower;

        config.ReplayEnabled = true;

        config.useTimeStop = true;
        config.skipCelebration = true;
        config.skipGoalReplay = true;
        config.drawShootZone = true;
        config.skipSlowmo = true;

        SCPlayerSkills playerSkills = new SCPlayerSkills();

        playerSkills.Speed = PlayerSpeed;
        playerSkills.Shoot = PlayerShoot;
        playerSkills.Freekicks = PlayerFreekicks;
    	playerSkills.Effect = PlayerEffect;

        config.PlayerSkills = playerSkills;

        // Names and numbers are index-aligned ten-entry arrays: "Uno" pairs with shirt number 2
        // and "Diez" with 11.
        config.PlayerTeamNames = new string[10] { "Uno", "Dos", "Tres", "Cuatro", "Cinco", "Seis", "Siete", "Ocho", "Nueve", "Diez" };
        config.OpponentTeamNames = new string[10] { "Uno", "Dos", "Tres", "Cuatro", "Cinco", "Seis", "Siete", "Ocho", "Nueve", "Diez" };

        config.PlayerTeamNumbers = new int[10] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
        config.OpponentTeamNumbers = new int[10] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };

        // EndSequence is the completion callback; it ignores the result and relaunches, closing
        // the loop.
        SoccerCore.LaunchSequence(config, EndSequence);
    }

	void OnRetryTimeStart()
	{
		// Runs on every replay start, then broadcasts OnRetryStart through SSHeroEvents to
		// components subscribed to it.
		LevelManager.Instance.DebugSetFreeRerty(true);

		SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnRetryStart);
	}

	void EndSequence(SCSequenceResult result)
	{
		StartCoroutine(Launch());
	}

	#region Result
	static void OnBallGoal()
	{
		// Nine separator lines make each goal block stand out in the log.
		for(int i = 0; i < 9; i++)
			Debugger.Log("MESSAGES", "---");
		
		// "Standard Goal" prints for every goal. The flags below are checked independently, so one
		// goal can print several lines, for example both Hero Goal and Top Corner Goal.
		Debugger.Log("MESSAGES", "<color=#ffcc00>Standard Goal</color>");
		if(SequenceMNG.Instance.SequenceResultData.heroGoal)
			Debugger.Log("MESSAGES", "<color=#ffcc00>Hero Goal</color>");
		if(SequenceMNG.Instance.SequenceResultData.topCorner)
			Debugger.Log("MESSAGES", "<color=#ffcc00>Top Corner Goal</color>");
		if(SequenceMNG.Instance.SequenceResultData.heroAssist)
			Debugger.Log("MESSAGES", "<color=#ffcc00>Hero Assist</color>");
		if(SequenceMNG.Instance.SequenceResultData.bottomCorner)
			Debugger.Log("MESSAGES", "<color=#ffcc00>Bottom Corner Goal</color>");
		if(SequenceMNG.Instance.SequenceResultData.offTheWoodwork)
			Debugger.Log("MESSAGES", "<color=#ffcc00>Off The Woodwork</color>");
		if(SequenceMNG.Instance.SequenceResultData.headerGoal)
			Debugger.Log("MESSAGES", "<color=#ffcc00>Header goal</color>");
		if(SequenceMNG.Instance.SequenceResultData.scissorKickGoal)
			Debugger.Log("MESSAGES", "<color=#ffcc00>Scissor kick goal</color>");
		if(SequenceMNG.Instance.SequenceResultData.volleyGoal)
			Debugger.Log("MESSAGES", "<color=#ffcc00>Volley goal</color>");
		if(SequenceMNG.Instance.SequenceResultData.freekickGoal)
			Debugger.Log("MESSAGES", "<color=#ffcc00>Free kick goal</color>");
		if(SequenceMNG.Instance.SequenceResultData.penaltyGoal)
			Debugger.Log("MESSAGES", "<color=#ffcc00>Penalty goal</color>");
	}
	#endregion

	static void OnSequenceLoaded()
    {
    	// Mark Hero's agent
    	Instantiate(AssetReferences.Instance.HeroAgentMark, SequenceMNG.Instance.PlayerAgent.transform);

    	// Get global scene camera and disable it
        Scene targetScene = SceneManager.GetSceneByName(SSHeroValues.GLOBAL_SCENE_NAME);
        // GetSceneByName returns an invalid scene when none is loaded by that name, and isLoaded
        // is then false, so nothing is touched.
        if(targetScene.isLoaded)
        {
            Scene scene = SceneManager.GetSceneByName(SSHeroValues.GLOBAL_SCENE_NAME);
            // Only root objects are checked; a Camera on a child object stays enabled.
            foreach(var root in scene.GetRootGameObjects())
            {
                if(root.GetComponent<Camera>() != null)
                    root.GetComponent<Camera>().enabled = false;
            }
        }
    }
}
