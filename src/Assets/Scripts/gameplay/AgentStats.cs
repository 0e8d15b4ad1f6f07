/*
 * Keeps per-agent base stats and multipliers; each final stat is base times multiplier, computed
 * on every read, and speed is clamped to 0.625..1. Base stats come from InitBaseStats, while only
 * the multipliers round-trip through JSON as invariant-culture strings.
 */
using UnityEngine;
using SimpleJSON;

public class AgentStats : MonoBehaviour
{
    // Base stats, calculated from a team power table and a player position
    public float BaseShoot { get; private set; }
    public float BaseEffect { get; private set; }
    public float BaseFreeKicks { get; private set; }
    public float BaseAnticipation { get; private set; }
    public float BaseSpeed { get; private set; }

    // Stat multipliers, calculated from the powerups
    [Range(0.0f, 1.0f)]
    public float ShootMultiplier = 1f;

    [Range(0.0f, 1.0f)]
    public float EffectMultiplier = 1f;

    [Range(0.0f, 1.0f)]
    public float FreeKicksMultiplier = 1f;

    [Range(0.0f, 1.0f)]
    public float AnticipationMultiplier = 1f;

    [Range(0.0f, 2.0f)]
    public float SpeedMultiplier = 1f;

    const float c_MIN_SPEED = 0.625F;
    const float c_MAX_SPEED = 1F;

    // Final stats, includes base stats and multipliers
    public float Shoot { get { return (BaseShoot * ShootMultiplier); } }
    public float Effect { get { return (BaseEffect * EffectMultiplier); } }
    public float FreeKicks { get { return (BaseFreeKicks * FreeKicksMultiplier); } }
    public float Anticipation { get { return (BaseAnticipation * AnticipationMultiplier); } }
    /// <summary>
    /// Base 0.5 × 1 = 0.5 reads as 0.625; base 0.8 × 2 = 1.6 reads as 1.
    /// </summary>
    public float Speed { get { return Mathf.Clamp((BaseSpeed * SpeedMultiplier), c_MIN_SPEED, c_MAX_SPEED); } }

    public void InitBaseStats(float shoot, float effect, float freekicks, float anticipation, float speed)
    {
        BaseShoot = shoot;
        BaseEffect = effect;
        BaseFreeKicks = freekicks;
        BaseAnticipation = anticipation;
        BaseSpeed = speed;
    }

    /// <summary>
    /// Power is clamped to 0..100 and divided by 100, giving all five stats the same value: 75
    /// gives 0.75, 150 gives 1, -5 gives 0.
    /// </summary>
    public void InitBaseStats(int teamPower)
    {
        int power = Mathf.Clamp(teamPower, 0, 100);
        var normalized = (power / 100f);

        InitBaseStats(normalized, normalized, normalized, normalized, normalized);
    }

    public JSONClass GetJson()
    {
        var stats = new JSONClass();

        // Keys differ from the member names (Power for shoot, Technique for effect, Strength for
        // anticipation), and SetupFromJson must read the same keys. Invariant culture keeps "." as
        // the decimal mark on any device locale.
        stats.Add("Power", ShootMultiplier.ToString(System.Globalization.CultureInfo.InvariantCulture));
        stats.Add("Technique", EffectMultiplier.ToString(System.Globalization.CultureInfo.InvariantCulture));
        stats.Add("FreeKicks", FreeKicksMultiplier.ToString(System.Globalization.CultureInfo.InvariantCulture));
        stats.Add("Strength", AnticipationMultiplier.ToString(System.Globalization.CultureInfo.InvariantCulture));
        stats.Add("Speed", SpeedMultiplier.ToString(System.Globalization.CultureInfo.InvariantCulture));

        return stats;
    }

    /// <summary>
    /// Only the multipliers are loaded; base stats stay untouched.
    /// </summary>
    public void SetupFromJson(JSONClass statsJson)
    {
        // A value float.Parse rejects throws here, leaving any multipliers assigned above already
        // changed.
        ShootMultiplier = float.Parse(statsJson["Power"], System.Globalization.CultureInfo.InvariantCulture);
        EffectMultiplier = float.Parse(statsJson["Technique"], System.Globalization.CultureInfo.InvariantCulture);
        FreeKicksMultiplier = float.Parse(statsJson["FreeKicks"], System.Globalization.CultureInfo.InvariantCulture);
        AnticipationMultiplier = float.Parse(statsJson["Strength"], System.Globalization.CultureInfo.InvariantCulture);
        SpeedMultiplier = float.Parse(statsJson["Speed"], System.Globalization.CultureInfo.InvariantCulture);
    }
}
