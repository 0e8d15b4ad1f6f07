/*
 * Exposes the quality system as parameterless actions for a debug options panel, with attributes
 * giving each one the QUALITY category, a display label and a sort key. One action hands the
 * choice of level to the quality system's automatic setup. Seven actions apply a fixed preset from
 * very low to ultra, one calls the FPS display and two set a frame-rate target. Each action is a
 * single call on the shared QualitySystem instance, so the class holds no state of its own.
 */
using System.ComponentModel;
using Telvano.TelvanoCore.Quality;

public class QA_Quality
{
    [SROptions.Sort(0)]
    [Category("QUALITY")]
    [SROptions.DisplayName("Automatic")]
    public void Auto()
    {
        // Delegates the whole choice of level to the quality system instead of naming a preset.
        QualitySystem.Instance.AutoConfigureQuality();
    }

    [SROptions.Sort(1)]
    [Category("QUALITY")]
    [SROptions.DisplayName("Very Low")]
    public void VeryLow()
    {
        // Every fixed preset is applied with Mode.InGame; the same pattern repeats for each level
        // below.
        QualitySystem.Instance.SetQuality(Quality.VeryLow, Mode.InGame);
    }

    [SROptions.Sort(2)]
    [Category("QUALITY")]
    [SROptions.DisplayName("Low")]
    public void Low()
    {
        QualitySystem.Instance.SetQuality(Quality.Low, Mode.InGame);
    }

    [SROptions.Sort(3)]
    [Category("QUALITY")]
    [SROptions.DisplayName("Medium")]
    public void Medium()
    {
        QualitySystem.Instance.SetQuality(Quality.Medium, Mode.InGame);
    }

    [SROptions.Sort(4)]
    [Category("QUALITY")]
    [SROptions.DisplayName("Good")]
    public void Good()
    {
        QualitySystem.Instance.SetQuality(Quality.Good, Mode.InGame);
    }

    [SROptions.Sort(5)]
    [Category("QUALITY")]
    [SROptions.DisplayName("High")]
    public void High()
    {
        QualitySystem.Instance.SetQuality(Quality.High, Mode.InGame);
    }

    [SROptions.Sort(6)]
    [Category("QUALITY")]
    [SROptions.DisplayName("Very High")]
    public void VeryHigh()
    {
        QualitySystem.Instance.SetQuality(Quality.VeryHigh, Mode.InGame);
    }

    [SROptions.Sort(6)]
    [Category("QUALITY")]
    [SROptions.DisplayName("Ultra")]
    public void Ultra()
    {
        QualitySystem.Instance.SetQuality(Quality.Ultra, Mode.InGame);
    }

    [SROptions.Sort(7)]
    [Category("QUALITY")]
    [SROptions.DisplayName("ShowFPS")]
    public void ShowFPS()
    {
        QualitySystem.Instance.ShowFPS();
    }

    [SROptions.Sort(8)]
    [Category("QUALITY")]
    [SROptions.DisplayName("TARGET 30 FPS")]
    public void Target30()
    {
        // The target is passed as a plain frame count; the next action passes 60.
        QualitySystem.Instance.SetFPS(30);
    }

    [SROptions.Sort(9)]
    [Category("QUALITY")]
    [SROptions.DisplayName("TARGET 60 FPS")]
    public void Target60()
    {
        QualitySystem.Instance.SetFPS(60);
    }
}
