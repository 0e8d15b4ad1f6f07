/*
 * Holds the ball-control and shooting tables for player animations: animator parameter names,
 * per-animation event times and root offsets, and counts of animation variants. GetControlDelay
 * and GetControlOffset take a ball height, a signed angle difference and a control mode. The
 * waiting and chasing modes interpolate over their own endpoint values by angle. The default mode
 * does a bilinear blend over two 3×6 matrices, with rows by angle and columns by height.
 * GetShootDelay and GetShootOffset select by a variation index, blending the pass entries by shot
 * power. Offsets are mirrored on x by the sign of the angle or by a flag.
 */
using UnityEngine;
using UnityEngine.Assertions;
using Telvano.SS.AI;

#pragma warning disable CS0618 // Type or member is obsolete

/// <summary>
/// Has no instance state: every member is a constant, a static field or a static method, so callers
/// read these values straight off the type.
/// </summary>
public static class SCValues
{
    #region PROPERTIES

    #region ANIMATIONS

    public const string ANIM_VELOCITY = "Velocity";
    public const string ANIM_DIR_X = "Direction X";
    public const string ANIM_DIR_Z = "Direction Z";
    public const string ANIM_ANGLE = "Angle";
    public const string ANIM_BALLCONTROL = "BallControl";
    public const string ANIM_HEIGHT = "Height";
    public const string ANIM_SHOOT = "Shoot";
    public const string ANIM_SHOOT_POWER = "ShootPower";
    public const string ANIM_CELEBRATION = "Celebration";
    public const string ANIM_RAGE = "Rage";
    public const string ANIM_WALL = "Wall";
    public const string ANIM_WALL_VARIATION = "WallVariation";
    public const string ANIM_JUMP = "Jump";
    public const string ANIM_VDIR = "ShootVDir";
    public const string ANIM_HDIR = "ShootHDir";
    public const string ANIM_CVARIATION = "CelebrationVariation";
    public const string ANIM_SHOOT_FREEKICK = "ShootFreekick";
    public const string ANIM_SHOOT_CORNER = "ShootCorner";
    public const string ANIM_SHOOT_PENALTY = "ShootPenalty";
    public const string ANIM_SHOOT_TRAINING = "ShootTraining";
    public const string ANIM_SHOOT_VARIATION = "ShootVariation";
    public const string ANIM_MIRROR = "Mirror";
    public const string ANIM_FRONTAL_TACKLE = "FrontalTackle";
    public const string ANIM_LATERAL_TACKLE = "LateralTackle";
    public const string ANIM_TACKLE_VARIATION = "TackleVariation";
    public const string ANIM_PUSH = "Push";
    public const string ANIM_FALL = "Fall";
    public const string ANIM_JUMP_TACKLE = "TackleJump";
    public const string ANIM_MOVE_WITH_BALL = "MoveWithBall";
    public const string ANIM_CONTROL_EVENT = "ControlEvent";
    public const string ANIM_CHASING_BALL = "ChasingBall";
    public const string ANIM_WAITING_BALL = "WaitingBall";
    public const string ANIM_CHANGE_DIRECTION = "ChangeDirection";
    public const string MOVE = "Move";
    public const string ANIM_HEAD_IK = "HeadIK";
    public const string ANIM_BALL_SOUND = "BallSound";
    #endregion

    #region BALL

    public const string NET_INSIDE_COLLIDER = "NetInsideCollider";

    #endregion

    #region CONTROL ANIM LENGTHS AND PERCENTAGES

    private const float RASO_0_LENGTH = 0.567f;
    private const float RASO_90_LENGTH = 0.8f;
    private const float RASO_180_LENGTH = 0.767f;

    private const float RODILLA_0_LENGTH = 0.667f;
    private const float RODILLA_90_LENGTH = 0.8f;
    private const float RODILLA_180_LENGTH = 0.8f;

    private const float CINTURA_0_LENGTH = 0.833f;
    private const float CINTURA_90_LENGTH = 0.833f;
    private const float CINTURA_180_LENGTH = 0.833f;

    private const float CINTURA_SALTO_0_LENGTH = 0.833f;
    private const float CINTURA_SALTO_90_LENGTH = 0.833f;
    private const float CINTURA_SALTO_180_LENGTH = 0.967f;

    private const float PECHO_0_LENGTH = 0.767f;
    private const float PECHO_90_LENGTH = 0.8f;
    private const float PECHO_180_LENGTH = 0.967f;

    private const float PECHO_SALTO_0_LENGTH = 0.8f;
    private const float PECHO_SALTO_90_LENGTH = 0.867f;
    private const float PECHO_SALTO_180_LENGTH = 0.967f;

    private const float RASO_90_CHASING_LENGTH = 0.633f;
    private const float RASO_180_CHASING_LENGTH = 0.567f;

    private const float RASO_90_WAITING_LENGTH = 0.833f;
    private const float RASO_180_WAITING_LENGTH = 0.9f;

    

    private const float RASO_0_PERCENTAGE = 0.34f;
    private const float RASO_90_PERCENTAGE = 0.25f;
    private const float RASO_180_PERCENTAGE = 0.26f;

    private const float RODILLA_0_PERCENTAGE = 0.3f;
    private const float RODILLA_90_PERCENTAGE = 0.27f;
    private const float RODILLA_180_PERCENTAGE = 0.26f;

    private const float CINTURA_0_PERCENTAGE = 0.24f;
    private const float CINTURA_90_PERCENTAGE = 0.24f;
    private const float CINTURA_180_PERCENTAGE = 0.24f;

    private const float CINTURA_SALTO_0_PERCENTAGE = 0.28f;
    private const float CINTURA_SALTO_90_PERCENTAGE = 0.26f;
    private const float CINTURA_SALTO_180_PERCENTAGE = 0.24f;

    private const float PECHO_0_PERCENTAGE = 0.3f;
    private const float PECHO_90_PERCENTAGE = 0.37f;
    private const float PECHO_180_PERCENTAGE = 0.34f;

    private const float PECHO_SALTO_0_PERCENTAGE = 0.33f;
    private const float PECHO_SALTO_90_PERCENTAGE = 0.34f;
    private const float PECHO_SALTO_180_PERCENTAGE = 0.33f;

    private const float RASO_90_CHASING_PERCENTAGE = 0.31f;
    private const float RASO_180_CHASING_PERCENTAGE = 0.33f;

    private const float RASO_90_WAITING_PERCENTAGE = 0.2f;
    private const float RASO_180_WAITING_PERCENTAGE = 0.2f;

    private const float RASO_0_EVENT_TIME = 0.19277999f;
    private const float RASO_90_EVENT_TIME = 0.2f;
    private const float RASO_180_EVENT_TIME = 0.19942f;

    private const float RODILLA_0_EVENT_TIME = 0.2001f;
    private const float RODILLA_90_EVENT_TIME = 0.216f;
    private const float RODILLA_180_EVENT_TIME = 0.20799999f;

    private const float CINTURA_0_EVENT_TIME = 0.19992f;
    private const float CINTURA_90_EVENT_TIME = 0.19992f;
    private const float CINTURA_180_EVENT_TIME = 0.19992f;

    private const float CINTURA_SALTO_0_EVENT_TIME = 0.23324001f;
    private const float CINTURA_SALTO_90_EVENT_TIME = 0.21657999f;
    private const float CINTURA_SALTO_180_EVENT_TIME = 0.23208f;

    private const float PECHO_0_EVENT_TIME = 0.23010002f;
    private const float PECHO_90_EVENT_TIME = 0.296f;
    private const float PECHO_180_EVENT_TIME = 0.32878f;

    private const float PECHO_SALTO_0_EVENT_TIME = 0.26400003f;
    private const float PECHO_SALTO_90_EVENT_TIME = 0.29478f;
    private const float PECHO_SALTO_180_EVENT_TIME = 0.31911f;

    private const float RASO_90_CHASING_EVENT_TIME = 0.19623001f;
    private const float RASO_180_CHASING_EVENT_TIME = 0.18710999f;

    private const float RASO_90_WAITING_EVENT_TIME = 0.1666f;
    private const float RASO_180_WAITING_EVENT_TIME = 0.17999999f;

    public const float VELOCITY_RESTORATION_MULTIPLIER = 0.75f;

    /// <summary>
    /// These offsets are declared above the blend matrix that copies them, because static
    /// initializers run in textual order and the matrix must see them already assigned.
    /// </summary>
    private static readonly Vector3 RASO_0_OFFSET = new Vector3(0.0000f, 0.0000f, -0.5804f);
    private static readonly Vector3 RASO_90_OFFSET = new Vector3(-0.0981f, 0.0000f, -0.0214f);
    private static readonly Vector3 RASO_180_OFFSET = new Vector3(-0.4656f, 0.0000f, -0.2434f);

    private static readonly Vector3 RODILLA_0_OFFSET = new Vector3(0.0000f, 0.0000f, -0.3330f);
    private static readonly Vector3 RODILLA_90_OFFSET = new Vector3(-0.0981f, 0.0000f, -0.1224f);
    private static readonly Vector3 RODILLA_180_OFFSET = new Vector3(-0.4656f, 0.0000f, -0.2434f);

    private static readonly Vector3 CINTURA_0_OFFSET = new Vector3(0.0000f, 0.0000f, -0.33972f);
    private static readonly Vector3 CINTURA_90_OFFSET = new Vector3(-0.1307f, 0.0000f, -0.3038f);
    private static readonly Vector3 CINTURA_180_OFFSET = new Vector3(-0.3991f, 0.0000f, -0.0645f);

    private static readonly Vector3 CINTURA_SALTO_0_OFFSET = new Vector3(0.0000f, 0.0000f, -0.33972f);
    private static readonly Vector3 CINTURA_SALTO_90_OFFSET = new Vector3(-0.1307f, 0.0000f, -0.3038f);
    private static readonly Vector3 CINTURA_SALTO_180_OFFSET = new Vector3(-0.3991f, 0.0000f, -0.0645f);

    private static readonly Vector3 PECHO_0_OFFSET = new Vector3(0.0000f, 0.0000f, -0.1578f);
    private static readonly Vector3 PECHO_90_OFFSET = new Vector3(-0.144f, 0.0000f, -0.1097f);
    private static readonly Vector3 PECHO_180_OFFSET = new Vector3(-0.1097f, 0.0000f, -0.0739f);

    private static readonly Vector3 PECHO_SALTO_0_OFFSET = new Vector3(0.0000f, 0.0000f, -0.1060f);
    private static readonly Vector3 PECHO_SALTO_90_OFFSET = new Vector3(-0.1440f, 0.0000f, -0.1097f);
    private static readonly Vector3 PECHO_SALTO_180_OFFSET = new Vector3(-0.1884f, 0.0000f, -0.0020f);

    private static readonly Vector3 RASO_90_CHASING_OFFSET = new Vector3(-0.3342f, 0.0000f, -0.4857f);
    private static readonly Vector3 RASO_180_CHASING_OFFSET = new Vector3(-0.49660f, 0.0000f, -0.0521f);

    private static readonly Vector3 RASO_90_WAITING_OFFSET = new Vector3(0.05080f, 0.0000f, 0.1227f);
    private static readonly Vector3 RASO_180_WAITING_OFFSET = new Vector3(0.12270f, 0.0000f, -0.0508f);

    /// <summary>
    /// These are the column breakpoints of both blend matrices, one per column. They must stay
    /// ascending, and their count must match the matrix width of 6, because the lookup loops pair
    /// entry j-1 with entry j.
    /// </summary>
    public static readonly float[] CONTROL_HEIGHTS = { 0f, 0.55f, 1f, 1.2f, 1.5f, 1.8f };
    /// <summary>
    /// These are the row breakpoints of both blend matrices: rows 0, 1 and 2 hold the 0, 90 and 180
    /// degree values.
    /// </summary>
    public static readonly float[] CONTROL_ANGLES = { 0f, 90f, 180f };

    /// <summary>
    /// Indexed as [angle row, height column], matching CONTROL_ANGLES and CONTROL_HEIGHTS. Adding a
    /// height or angle means adding a column or row here and in CONTROL_OFFSET_BLEND_MATRIX, or the
    /// lookups read the wrong cell or go out of range.
    /// </summary>
    public static readonly float[,] CONTROL_EVENT_BLEND_MATRIX =
    {
        { RASO_0_EVENT_TIME, RODILLA_0_EVENT_TIME, CINTURA_0_EVENT_TIME, CINTURA_SALTO_0_EVENT_TIME, PECHO_0_EVENT_TIME, PECHO_SALTO_0_EVENT_TIME }, // 0 deg
        { RASO_90_EVENT_TIME, RODILLA_90_EVENT_TIME, CINTURA_90_EVENT_TIME, CINTURA_SALTO_90_EVENT_TIME, PECHO_90_EVENT_TIME, PECHO_SALTO_90_EVENT_TIME },     // 90 deg
        { RASO_180_EVENT_TIME, RODILLA_180_EVENT_TIME, CINTURA_180_EVENT_TIME, CINTURA_SALTO_180_EVENT_TIME, PECHO_180_EVENT_TIME, PECHO_SALTO_180_EVENT_TIME }        // 180 deg
    };

    /// <summary>
    /// Same layout as CONTROL_EVENT_BLEND_MATRIX. Because Vector3 is a struct, each cell is a copy
    /// of the named offset taken when the type is initialized.
    /// </summary>
    public static readonly Vector3[,] CONTROL_OFFSET_BLEND_MATRIX =
    {
        { RASO_0_OFFSET, RODILLA_0_OFFSET, CINTURA_0_OFFSET, CINTURA_SALTO_0_OFFSET, PECHO_0_OFFSET, PECHO_SALTO_0_OFFSET }, // 0 deg
        { RASO_90_OFFSET, RODILLA_90_OFFSET, CINTURA_90_OFFSET, CINTURA_SALTO_90_OFFSET, PECHO_90_OFFSET, PECHO_SALTO_90_OFFSET },     // 90 deg
        { RASO_180_OFFSET, RODILLA_180_OFFSET, CINTURA_180_OFFSET, CINTURA_SALTO_180_OFFSET, PECHO_180_OFFSET, PECHO_SALTO_180_OFFSET }        // 180 deg
    };

    public static float GetControlAnimationDuration(float height, float angleDiff = 0f)
    {
        return 1f;
    }

    /// <summary>
    /// Returns the event time at which the control happens. Only the magnitude of angleDiff is used
    /// here, so positive and negative angles give the same delay. The height argument is read only
    /// in the default mode; the waiting and chasing branches ignore it.
    /// </summary>
    public static float GetControlDelay(float height, float angleDiff, Agent.BallControlMode mode = Agent.BallControlMode.DEFAULT)
    {
        Telvano.Debugging.Debugger.Log("ANIMATIONS", "GetControlDelay (height: " + height + ", angle: " + angleDiff + ", mode: " + mode + ")");

        // The waiting mode only has 90 and 180 degree entries. Mathf.Lerp clamps its factor to
        // 0..1, so any angle that Remap places below 90 yields the 90-degree time.
        if (mode == Agent.BallControlMode.WAITING_BALL)
        {
            float angle = Telvano.RMath.Remap(Mathf.Abs(angleDiff), 90f, 180f, 0f, 1f);
            return Mathf.Lerp(RASO_90_WAITING_EVENT_TIME, RASO_180_WAITING_EVENT_TIME, angle);
        }
        else if (mode == Agent.BallControlMode.CHASING_BALL)
        {
            float angle = Mathf.Abs(angleDiff);
            // The chasing mode splits at 90 degrees. At exactly 90 it takes the else branch with a
            // factor of 0, which gives the same RASO_90_CHASING value the first branch approaches,
            // so the curve is continuous.
            if (angle < 90f)
            {
                float factor = Telvano.RMath.Remap(angle, 0f, 90f, 0f, 1f);
                return Mathf.Lerp(RASO_0_EVENT_TIME, RASO_90_CHASING_EVENT_TIME, factor);
            }
            else
            {
                float factor = Telvano.RMath.Remap(angle, 90f, 180f, 0f, 1f);
                return Mathf.Lerp(RASO_90_CHASING_EVENT_TIME, RASO_180_CHASING_EVENT_TIME, factor);
            }
        }

        // This is the default path: it finds the angle segment and the height segment that contain
        // the inputs, then blends the four surrounding matrix cells.
        float absAngleDiff = Mathf.Abs(angleDiff);
        float lerpAngle = 0f;
        int indexAngles = -1;
        // The loop stops at the first segment whose bounds include the value. A value sitting
        // exactly on an interior breakpoint, such as 90, matches the lower segment with a factor
        // of 1 rather than the upper one with 0. The matrix reads below use indexAngles - 1, so
        // absAngleDiff has to fall within 0..180 for an index to be set.
        for (int i = 1; i < CONTROL_ANGLES.Length; i++)
        {
            if (absAngleDiff >= CONTROL_ANGLES[i - 1] && absAngleDiff <= CONTROL_ANGLES[i])
            {
                lerpAngle = Telvano.RMath.Remap(absAngleDiff, CONTROL_ANGLES[i - 1], CONTROL_ANGLES[i], 0f, 1f);
                indexAngles = i;
                break;
            }
        }

        float lerpHeight = 0f;
        int indexHeight = -1;
        // Same search over heights. height has to lie within 0..1.8 for indexHeight to be set
        // before it is used to index the matrix.
        for (int j = 1; j < CONTROL_HEIGHTS.Length; j++)
        {
            if (height >= CONTROL_HEIGHTS[j - 1] && height <= CONTROL_HEIGHTS[j])
            {
                lerpHeight = Telvano.RMath.Remap(height, CONTROL_HEIGHTS[j - 1], CONTROL_HEIGHTS[j], 0f, 1f);
                indexHeight = j;
                break;
            }
        }

        // The lerp runs along the angle for the lower and upper height columns, then along the
        // height. For example, height 0.775 lies halfway through the 0.55..1 segment (j = 2), and
        // 45 degrees lies halfway through 0..90 (i = 1). The left value is the midpoint of 0.2001
        // and 0.216, which is 0.20805. The right value is the midpoint of 0.19992 and 0.19992,
        // which is 0.19992. The final result is 0.203985.
        float lerpAngleLeft = Mathf.Lerp(CONTROL_EVENT_BLEND_MATRIX[indexAngles - 1, indexHeight - 1], CONTROL_EVENT_BLEND_MATRIX[indexAngles, indexHeight - 1], lerpAngle);
        float lerpAngleRight = Mathf.Lerp(CONTROL_EVENT_BLEND_MATRIX[indexAngles - 1, indexHeight], CONTROL_EVENT_BLEND_MATRIX[indexAngles, indexHeight], lerpAngle);
        float finalLerp = Mathf.Lerp(lerpAngleLeft, lerpAngleRight, lerpHeight);

        Telvano.Debugging.Debugger.Log("ANIMATIONS", "controlDelay " + finalLerp);

        return finalLerp;
    }

    /// <summary>
    /// Uses the same branches and lookup as GetControlDelay but blends Vector3 offsets. The sign of
    /// angleDiff is not discarded: a negative angle mirrors the resulting x component, so one set
    /// of table entries serves both sides.
    /// </summary>
    public static Vector3 GetControlOffset(float height, float angleDiff, Agent.BallControlMode mode = Agent.BallControlMode.DEFAULT)
    {
        Telvano.Debugging.Debugger.Log("ANIMATIONS", "GetControlOffset (height: " + height + ", angle: " + angleDiff + ", mode: " + mode + ")");

        if (mode == Agent.BallControlMode.WAITING_BALL)
        {
            float angle = Telvano.RMath.Remap(Mathf.Abs(angleDiff), 90f, 180f, 0f, 1f);
            Vector3 teleportOffset = Vector3.Lerp(RASO_90_WAITING_OFFSET, RASO_180_WAITING_OFFSET, angle);
            // The table values describe one side; flipping x gives the other side for negative
            // angles. Only x changes, so y and z stay the same on both sides.
            if (angleDiff < 0f)
            {
                teleportOffset.x = -teleportOffset.x;
            }
            return teleportOffset;
        }
        else if (mode == Agent.BallControlMode.CHASING_BALL)
        {
            // The chasing offsets run from RASO_0_OFFSET up to 90 degrees and from the 90-degree
            // chasing offset to the 180-degree one beyond it, matching the split used in
            // GetControlDelay.
            float angle = Mathf.Abs(angleDiff);
            Vector3 teleportOffset;
            if (angle < 90f)
            {
                float factor = Telvano.RMath.Remap(angle, 0f, 90f, 0f, 1f);
                teleportOffset = Vector3.Lerp(RASO_0_OFFSET, RASO_90_CHASING_OFFSET, factor);
            }
            else
            {
                float factor = Telvano.RMath.Remap(angle, 90f, 180f, 0f, 1f);
                teleportOffset = Vector3.Lerp(RASO_90_CHASING_OFFSET, RASO_180_CHASING_OFFSET, factor);
            }
            if (angleDiff < 0f)
            {
                teleportOffset.x = -teleportOffset.x;
            }
            return teleportOffset;
        }

        // The segment search repeats the one in GetControlDelay, so the same input ranges apply
        // and the same edge values resolve to the same cells.
        float absAngleDiff = Mathf.Abs(angleDiff);
        float lerpAngle = 0f;
        int indexAngles = -1;
        for (int i = 1; i < CONTROL_ANGLES.Length; i++)
        {
            if (absAngleDiff >= CONTROL_ANGLES[i - 1] && absAngleDiff <= CONTROL_ANGLES[i])
            {
                lerpAngle = Telvano.RMath.Remap(absAngleDiff, CONTROL_ANGLES[i - 1], CONTROL_ANGLES[i], 0f, 1f);
                indexAngles = i;
                break;
            }
        }

        float lerpHeight = 0f;
        int indexHeight = -1;
        for (int j = 1; j < CONTROL_HEIGHTS.Length; j++)
        {
            if (height >= CONTROL_HEIGHTS[j - 1] && height <= CONTROL_HEIGHTS[j])
            {
                lerpHeight = Telvano.RMath.Remap(height, CONTROL_HEIGHTS[j - 1], CONTROL_HEIGHTS[j], 0f, 1f);
                indexHeight = j;
                break;
            }
        }

        Vector3 finalLerpLeft = Vector3.Lerp(CONTROL_OFFSET_BLEND_MATRIX[indexAngles - 1, indexHeight - 1], CONTROL_OFFSET_BLEND_MATRIX[indexAngles, indexHeight - 1], lerpAngle);
        Vector3 finalLerpRight = Vector3.Lerp(CONTROL_OFFSET_BLEND_MATRIX[indexAngles - 1, indexHeight], CONTROL_OFFSET_BLEND_MATRIX[indexAngles, indexHeight], lerpAngle);
        Vector3 finalLerp = Vector3.Lerp(finalLerpLeft, finalLerpRight, lerpHeight);

        // The mirror is applied after the bilinear blend. With angleDiff -45, for example, the
        // blend runs on 45 degrees and only the final x is negated.
        if (angleDiff < 0)
        {
            finalLerp.x = -finalLerp.x;
        }

        Telvano.Debugging.Debugger.Log("ANIMATIONS", "controlOffset " + finalLerp.ToString("F4"));

        return finalLerp;
    }

    /// <summary>
    /// Variations 0, 1, 4 and 5 return fixed times. Variations 2 and 3 blend a short pass toward a
    /// long pass by shootPower, which Mathf.Lerp clamps to 0..1.
    /// </summary>
    public static float GetShootDelay(int shootVariation, float shootPower)
    {
        float shootDelay = 0f;
        switch (shootVariation)
        {
            case 0:
                {
                    shootDelay = SHOOT_01_EVENT_TIME;
                }
                break;
            case 1:
                {
                    shootDelay = SHOOT_02_EVENT_TIME;
                }
                break;
            case 2:
                {
                    // For example, shootPower 0.5 gives the midpoint of 0.19057998 and 0.23010002,
                    // which is 0.21034.
                    shootDelay = Mathf.Lerp(SHORT_PASS_01_EVENT_TIME, LONG_PASS_01_EVENT_TIME, shootPower);
                }
                break;
            case 3:
                {
                    shootDelay = Mathf.Lerp(SHORT_PASS_02_EVENT_TIME, LONG_PASS_02_EVENT_TIME, shootPower);
                }
                break;
            case 4:
                {
                    shootDelay = CROSSING_PASS_01_TIME;
                }
                break;
            case 5:
                {
                    shootDelay = CROSSING_PASS_02_TIME;
                }
                break;
        }
        // Any variation outside 0..5 matches no case and returns the initial 0.
        return shootDelay;
    }

    /// <summary>
    /// Mirrors the case layout of GetShootDelay so that a variation index picks the matching delay
    /// and offset. A variation outside 0..5 returns Vector3.zero, which stays zero even when
    /// mirrored.
    /// </summary>
    public static Vector3 GetShootOffset(int shootVariation, float shootPower, bool mirror)
    {
        Vector3 shootOffset = Vector3.zero;
        switch (shootVariation)
        {
            case 0:
                {
                    shootOffset = SHOOT_01_OFFSET;
                }
                break;
            case 1:
                {
                    shootOffset = SHOOT_02_OFFSET;
                }
                break;
            case 2:
                {
                    shootOffset = Vector3.Lerp(SHORT_PASS_01_OFFSET, LONG_PASS_01_OFFSET, shootPower);
                }
                break;
            case 3:
                {
                    // For example, shootPower 0.5 gives (-0.213, 0, -0.4785). With mirror set,
                    // this becomes (0.213, 0, -0.4785).
                    shootOffset = Vector3.Lerp(SHORT_PASS_02_OFFSET, LONG_PASS_02_OFFSET, shootPower);
                }
                break;
            case 4:
                {
                    shootOffset = CROSSING_PASS_01_OFFSET;
                }
                break;
            case 5:
                {
                    shootOffset = CROSSING_PASS_02_OFFSET;
                }
                break;
        }

        // The flag flips only x, the same convention the control offsets use for negative angles.
        if (mirror)
        {
            shootOffset.x = -shootOffset.x;
        }

        return shootOffset;
    }

    #endregion

    #region SHOOT ANIM LENGHTS AND PERCENTAGES

    /// <summary>
    /// These are read by GetShootDelay: the SHOOT_ entries for variations 0 and 1, the pass
    /// EVENT_TIME pairs for 2 and 3, and the CROSSING_ times for 4 and 5. The DURATION and
    /// PERCENTAGE values here are not read by any method shown.
    /// </summary>
    public const float SHOOT_01_EVENT_TIME = 0.272f;
    public const float SHOOT_02_EVENT_TIME = 0.329f;

    public const float SHORT_PASS_01_DURATION = 0.733f;
    public const float SHORT_PASS_01_PERCENTAGE = 0.26f;
    public const float SHORT_PASS_01_EVENT_TIME = 0.19057998f;

    public const float LONG_PASS_01_DURATION = 0.767f;
    public const float LONG_PASS_01_PERCENTAGE = 0.3f;
    public const float LONG_PASS_01_EVENT_TIME = 0.23010002f;

    public const float SHORT_PASS_02_DURATION = 0.733f;
    public const float SHORT_PASS_02_PERCENTAGE = 0.24f;
    public const float SHORT_PASS_02_EVENT_TIME = 0.17592f;

    public const float LONG_PASS_02_DURATION = 0.733f;
    public const float LONG_PASS_02_PERCENTAGE = 0.40f;
    public const float LONG_PASS_02_EVENT_TIME = 0.2932f;

    public const float CROSSING_PASS_01_TIME = 0.287f;
    public const float CROSSING_PASS_02_TIME = 0.4107f;

    /// <summary>
    /// These are read by GetShootOffset using the same index mapping as the event times. Both
    /// crossing offsets have x of 0, so mirroring leaves them unchanged.
    /// </summary>
    public static readonly Vector3 SHOOT_01_OFFSET = new Vector3(-0.35f, 0f, -0.275f);
    public static readonly Vector3 SHOOT_02_OFFSET = new Vector3(-0.475f, 0f, -0.300f);

    public static readonly Vector3 SHORT_PASS_01_OFFSET = new Vector3(-0.256f, 0f, -0.539f);
    public static readonly Vector3 LONG_PASS_01_OFFSET = new Vector3(-0.325f, 0f, -0.25f);

    public static readonly Vector3 SHORT_PASS_02_OFFSET = new Vector3(-0.170f, 0f, -0.550f);
    public static readonly Vector3 LONG_PASS_02_OFFSET = new Vector3(-0.256f, 0f, -0.407f);

    public static readonly Vector3 CROSSING_PASS_01_OFFSET = new Vector3(0f, 0f, -0.400f);
    public static readonly Vector3 CROSSING_PASS_02_OFFSET = new Vector3(0f, 0f, -0.400f);

    #endregion

    #region VOLEY ANIM

    public const float VOLEY_SHOOT_TIME = 0.5f;

    /// <summary>
    /// The two volley offsets are mirror images of each other: they differ only in the sign of x.
    /// </summary>
    public static readonly Vector3 OFFSET_LEFT_VOLEY = new Vector3(1.175f, 0f, 0.150f);
    public static readonly Vector3 OFFSET_RIGHT_VOLEY = new Vector3(-1.175f, 0f, 0.150f);

    #endregion

    #region HEAD SHOOT ANIM

    public const float HEAD_SHOOT_TIME = 0.49f;
    public const float HEAD_SHOOT_JUMPING_TIME = 0.4f;

    public static readonly Vector3 OFFSET_HEADSHOOT = new Vector3(0f, 0f, -0.5f);
    public static readonly Vector3 OFFSET_HEADSHOOT_JUMPING = new Vector3(0.066f, 0f, -0.480f);

    /// <summary>
    /// These are vertical offsets, kept apart from the horizontal offset vectors, whose y
    /// components are 0.
    /// </summary>
    public const float HEADSHOOT_Y_OFFSET = 1.70f;
    public const float HEADSHOOT_JUMPING_Y_OFFSET = 2.100f;

    #endregion

    #region CHILENA ANIM

    public const float CHILENA_SHOOT_TIME = 0.720f;

    public static readonly Vector3 OFFSET_CHILENA = new Vector3(-0.23f, 0f, 0.36f);

    public const float CHILENA_Y_OFFSET = 1.80f;

    #endregion

    #region FREE KICK ANIM

    /// <summary>
    /// These fields are not readonly, but FREEKICK_OFFSET copies their values when the type is
    /// initialized. Because Vector3 is a struct, assigning to these fields later does not change
    /// the array.
    /// </summary>
    private static Vector3 FREEKICK_01_OFFSET = new Vector3(-1.425f, 0f, -2.06f);
    private static Vector3 FREEKICK_02_OFFSET = new Vector3(-2.200f, 0f, -3.85f);
    private static Vector3 FREEKICK_03_OFFSET = new Vector3(0.1f, 0f, -3.525f);
    
    /// <summary>
    /// The array order sets the variant index: entry 0 is FREEKICK_01_OFFSET, entry 1 is
    /// FREEKICK_02_OFFSET and entry 2 is FREEKICK_03_OFFSET.
    /// </summary>
    public static readonly Vector3[] FREEKICK_OFFSET = new Vector3[] { FREEKICK_01_OFFSET, FREEKICK_02_OFFSET, FREEKICK_03_OFFSET };

    #endregion

    #region CORNER ANIM

    private static Vector3 CORNER_01_OFFSET = new Vector3(-0.300f, 0f, -2.320f);
    private static Vector3 CORNER_02_OFFSET = new Vector3(0.05f, 0f, -1.6f);
    
    /// <summary>
    /// The array holds two entries, indexed 0 and 1, copied from the private fields above in the
    /// same way as the free-kick offsets.
    /// </summary>
    public static readonly Vector3[] CORNER_OFFSET = new Vector3[] { CORNER_01_OFFSET, CORNER_02_OFFSET };

    #endregion

    #region PENALTY ANIM

    private static Vector3 PENALTY_01_OFFSET = new Vector3(-0.19f, 0f, -4.35f);
    private static Vector3 PENALTY_02_OFFSET = new Vector3(-0.05f, 0f, -4.7f);
    private static Vector3 PENALTY_03_OFFSET = new Vector3(-0.1f, 0f, -3.87f);
    
    /// <summary>
    /// The array holds three entries, indexed 0 to 2, copied from the private fields above when the
    /// type is initialized.
    /// </summary>
    public static readonly Vector3[] PENALTY_OFFSET = new Vector3[] { PENALTY_01_OFFSET, PENALTY_02_OFFSET, PENALTY_03_OFFSET };

    #endregion

    #region EXTRAORDINARY ANIMATIONS

    /// <summary>
    /// These are counts of animation variants; a variant index drawn for one of them would range
    /// from 0 to the count minus 1.
    /// </summary>
    public const int CELEBRATION_COUNT = 15;
    public const int RAGE_COUNT = 7;
    public const int FRONTAL_TACKLE_COUNT = 3;
    public const int LATERAL_TACKLE_COUNT = 1;

    #endregion

    #region TRAINING PHASES
    
    public static readonly Vector3 TRAINING_SPECIAL_OFFSET = new Vector3(-0.125f, 0f, -1.5f);
    /// <summary>
    /// This field is static but neither const nor readonly, so any assignment at runtime changes
    /// the value seen by every reader.
    /// </summary>
    public static float TRAINING_SPECIAL_EVENT_TIME = 0.81f;
    #endregion

    #endregion
}
