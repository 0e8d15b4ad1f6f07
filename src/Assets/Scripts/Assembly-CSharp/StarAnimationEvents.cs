/*
 * Spawns star particle effects, one method per star. StarLeft must run first, because it resets
 * the star count and enables the particles camera. Each method checks the matching challenge (0, 1
 * or 2) of the launched level; if that challenge is completed, it instantiates the star particle
 * prefab under that star's anchor and increments the count.
 */
using UnityEngine;

public class StarAnimationEvents : MonoBehaviour 
{
    private int stars;

    public void StarLeft()
    {
        stars = 0;
        ParticlesCamera.Enable();
        if (SSHProgressData.Instance.IsLevelChallengeCompleted(LevelManager.Instance.GetLaunchedLevelIndex(), 0))
        {
            GameObject instance = Instantiate(AssetReferences.Instance.StarParticles, transform.Find("StarsContainer/ScoreStarLeft"));
            stars++;
        }
    }

    public void StarMiddle()
    {
        if (SSHProgressData.Instance.IsLevelChallengeCompleted(LevelManager.Instance.GetLaunchedLevelIndex(), 1))
        {
            GameObject instance = Instantiate(AssetReferences.Instance.StarParticles, transform.Find("StarsContainer/ScoreStarMiddle"));
            stars++;
        }
    }

    public void StarRight()
    {
        if (SSHProgressData.Instance.IsLevelChallengeCompleted(LevelManager.Instance.GetLaunchedLevelIndex(), 2))
        {
            GameObject instance = Instantiate(AssetReferences.Instance.StarParticles, transform.Find("StarsContainer/ScoreStarRight"));
            stars++;
        }
    }

}
