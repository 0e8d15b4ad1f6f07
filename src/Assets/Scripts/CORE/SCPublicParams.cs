/*
 * Holds tunable gameplay, camera, agent and timing values in one ScriptableObject asset and
 * exposes it through a lazily loaded static Instance. The field initializers only seed a newly
 * created asset; at runtime, the values saved in the asset loaded from Resources are the ones
 * used. Instance looks the asset up by the product name plus _CoreParams, so each product needs
 * its own copy under a Resources folder.
 */
using UnityEngine;

/// <summary>
/// Adds an entry to the Assets &gt; Create menu, so the asset can be made in the editor.
/// </summary>
[CreateAssetMenu]
public class SCPublicParams : ScriptableObject
{
    /// <summary>
    /// Cached after the first successful load and shared by all callers, so runtime edits to its
    /// fields are seen everywhere.
    /// </summary>
    private static SCPublicParams m_instance;

    public float
            MAX_PASS_DISTANCE = 42;

    // la longitud máxima del disparo baja se utiliza para designar el punto máximo de intercepción del control.
    public float
            MAX_LOW_SHOOT_DISTANCE = 20;

    public float
            MIN_HIGH_SHOOT_DISTANCE = 4;

    public float
            MIN_HIGH_PASS_DISTANCE = 12;

    public float
            LOW_SHOOT_HEIGHT = .75f;

    public float
            LOW_PASS_HEIGHT = .5f;

    public float
            PATH_DURATION_MIN = .825f;

    public float
            PATH_DURATION_MAX = 5.225f;

    public float
            PATH_DURATION_SHOOT_MIN = .66f;

    public float
            PATH_DURATION_SHOOT_MAX = 3.33f;

    /// <summary>
    /// Header and Space only group fields in the Inspector; they do not change any values.
    /// </summary>
    [Header("BALL")]
    public bool
            BALL_DEBUG;

    /// <summary>
    /// This field has no initializer, so a new asset starts at 0 here; BALL_DEBUG and
    /// SHOOTZONE_CAMERA_ALIGNED likewise start false.
    /// </summary>
    public float
            BALL_TRAIL_MIN_TIME;

    public float
            BALL_TRAIL_MAX_TIME = .75f;

    public float
            FORCED_SWIPE_THERSHOLD = 2f;

    [Header("SHOOT ZONE")]

    public float
            SHOOTZONE_MIN_DEFAULT_DIST = 6;

    public float
            SHOOTZONE_MAX_DEFAULT_DIST = 30;

    public float
            SHOOTZONE_MAX_DEFAULT_LOWPASS_DIST = 20;

    public float
            SHOOTZONE_DEFUALT_ANGLE = 80;

    public bool SHOOTZONE_CAMERA_ALIGNED;

    [Space(10)]
    [Header("MATCH")]

    public float
            CELEBRATION_TIME = 8;

    public float
            EXTRA_TIME_BEFORE_CELEBRATION = 0;

    public float
            REPLAY_TIME = 2;

    public float
            REPLAY_TIME_TUTORIAL = 5;

    [Space(10)]
    [Header("CAMERA")]

    public float
            CAMERA_BASE_DISTANCE = 12f;

    public float
            CAMERA_ZOOM_SHOOT_FAR = .9f;

    public float
            CAMERA_ZOOM_SHOOT_NEAR = .7f;

    public float
            CAMERA_ZOOM_SHOOT_MIN = .6f;

    public float
            CAMERA_ZOOM_DEFAULT_MIN = .85f;

    public float
            CAMERA_BASE_HEIGHT = 5f;

    public float
            CAMERA_BASE_PITCH = 26f;

    /// <summary>
    /// Four fields are declared in one statement. The goal and training pairs start with identical
    /// values but can be edited separately.
    /// </summary>
    public Vector3
            CAMERA_GOAL_CAMERA_REF = new Vector3(0, 2.35f, 34.2f),
            CAMERA_GOAL_TARGET_REF = new Vector3(0, 1.75f, 42.75f),
            CAMERA_TRAINING_CAMERA_REF = new Vector3(0, 2.35f, 34.2f),
            CAMERA_TRAINING_TARGET_REF = new Vector3(0, 1.75f, 42.75f);

    public float FADE_OUT_TIME = .5f;
    public int AMMOUNT_OF_GOAL_REPLAYS=3;

    [Space(10)]
    [Header("MINIGAMES")]
    public float
            CAMERA_ZOOM_FIGHT_MINIGAME = .1f;

    [Space(10)]
    [Header("SKILLS")]
    public float
            POWER_BALL_SPEED_MIN = 1.15f;

    public float
            POWER_BALL_SPEED_MAX = .85f;

    public float
            POWER_GOALKEEPER_FACTOR = .1f;

    [Space(10)]
    [Header("AGENT")]

    public float
            AGENT_MAX_MASS = 80f;

    public float
            MAX_LOW_CONTROL_HEIGHT = 0.95f;

    public float
            MAX_HIGH_CONTROL_HEIGHT = 1.8f;

    public float
            UNREACHABLE_HEIGHT = 2.3f;

    /// <summary>
    /// All nineteen fields share the float type from this single declaration and are still edited
    /// individually in the Inspector.
    /// </summary>
    public float
            AGENT_MAX_SPEED = 8f,
            AGENT_ROTATION_SPEED = 6f,
            AGENT_WITH_BALL_ROTATION_SPEED = 2,
            INTERCEPT_TRESHOLD_DISTANCE = 4f,
            AGENT_CHOSEN_ONE_DISTANCE_THRESHOLD = 1.5f,
            AGENT_CHOSEN_ONE_ANGLE_THRESHOLD = 30f,
            AGENT_OVER_MAX_SPEED_MULTIPLIER = 1.2f,
            VOLEY_MIN_HEIGHT = .6f,
            VOLEY_MAX_HEIGHT = 1.2f,
            HEADSHOOT_MIN_HEIGHT = 1.6f,
            CHILENA_MIN_HEIGHT = 1.7f,
            SPECIAL_SHOOT_WAITING_TIME = 1.5f,
            ERROR_FACTOR = .3f,
            AGENT_BOCADILLO_HEIGHT_OFFSET = 2.5f,
            ACCELERATION_LERP_TIME = 1f,
            DECELERATION_LERP_TIME = .3f,
            MAX_FORWARD_ANGLE = 60f,
            CHANGE_DIRECTION_MIN_ANGLE = 30f,
            CAMERA_OFF_ANIMATION_ZMARGIN = 15f;

    public float MAX_AGENTS_CAMERA_OFF_ANIMATION_ANDROID = 16f;

    [Space(10)]
    public float
            AILongPassDistance = 90f;

    public float
            AIMaxShootDistance = 140f;

    [Space(10)]
    public float
            BallTimeOut = 3f,
            BallTimeOutTraining = 1.5f;

    [Space(10)]
    public float
            TrainingTimeOut = 1.33f;

    public float FIXED_DELTA = 0.033f;

    /// <summary>
    /// A Texture reference stays null unless one is assigned in the asset.
    /// </summary>
    public Texture PLAYER_NAME;

    /// <summary>
    /// Returns null when the asset is missing; in that case the load is retried, and the error
    /// logged again, on every access.
    /// </summary>
    public static SCPublicParams Instance
    {
        get
        {
            // Resources.Load searches Resources folders by path without extension; for a product
            // named X, it asks for X_CoreParams.
            if (m_instance == null) m_instance = Resources.Load<SCPublicParams>(Application.productName+ "_CoreParams");
            if (m_instance == null) Debug.LogError(Application.productName + "_CoreParams.asset no ha sido encontrado.");
            return m_instance;
        }
    }
}
