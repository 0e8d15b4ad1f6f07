using static Telvano.SoccerCORE.SoccerCore;
using UnityEngine;

// Values constants for global SSHero use
public class SSHeroValues : PlayfabValues
{
	#region Data Configurations (SS Hero)
	/// <summary>
	/// These are static fields, not constants, so any code can reassign them at run time.
	/// </summary>
	public static int LEVELS_PER_SEASON = 20;
	public static int MAX_ENERGY_UNITS = 16;
	public static int VIDEO_REWARDS_PER_SEASON = 3;
	#endregion

	#region Popup Constants
	public static string POPUP_CLOSE_TRIGGER_NAME = "Close";
	#endregion

	#region References
	public static string GLOBAL_SCENE_NAME = "GlobalScene";
	public static string MAP_SCENE_NAME = "MapScene";
	public static string MATCH_UI_SCENE_NAME = "MatchUIScene";

	public static int SEASON_MAP_SIZE = 2328;
	#endregion

	#region Money Parameters
	/// <summary>
	/// This has no initializer, so it stays 0 until something assigns it.
	/// </summary>
	public static int COINS_MAP_VIDEO_REWARD;

	public static int COINS_CHOOSE_TEAM_REWARD = 10;
	public static int COINS_FACEBOOK_REWARD= 10;
	public static int COINS_FIRST_REWARD = 1;

	/// <summary>
	/// This has no initializer, so it stays 0 until something assigns it.
	/// </summary>
	public static int UNLOCK_NEW_SEASON_STAR_COST;
	public static int SHOP_COINS_VIDEO_REWARD = 5;
	public static int COINS_NEW_SEASON_COST = 1; 
	#endregion



	#region Energy parameters
	public static int ENERGY_CONSUME_REPLAY = 10;
	public static int ENERGY_VIDEO_REWARD = 2;
	public static int STARS_NEEDED_PER_SEASON = 1;

	public static int COIN_VIDEOS_PER_DAY = 3;
	public static int ENERGY_VIDEOS_PER_DAY = 3;

	public static float FREE_RETRY_PROBABILITY = 0.125f; // 1/8 => 0.125f

	public static float ENERGY_UNIT_RECOVERY_TIME = 4.5f; //minutes
	#endregion

	#region Assesment
	public static int ShowAssesmentPopUpLevel = 12; //en la pantalla de que ha llegado a nivel 12 despues de ganar.
	public static int ShowAgainIfNoVoteLevel = 5; // la pregunta se repite cada 5 niveles

	// App version for Android and IOS
   	public static string ANDROID_VERSION;
    public static string IOS_VERSION;

    //control del tutorial de lab
    public static int MaxTutorialLevelAutoPopUp = -1; //mas allá de este nivel no tiene sentido buscar el tutorial

	// Enum for Tabs
    public enum MainTab { BUSINESS, MAP, SHOP };
    #endregion

    //Parameters timings, etc
    public static float WaitTimeForStarsUpdated = 0.5f;

    // Gameplay
	public static int COINS_RETRY_COST = 1;
}
