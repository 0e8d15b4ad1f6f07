/*
 * Creates tutorial overlays by index. SpawnSwipeTutorial hands off to a coroutine that waits for
 * the end of the frame. It then instantiates the prefab for that index under parent and passes the
 * same index to the overlay's TutorialGUI, so each prefab must carry that component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : Singleton<TutorialManager>
{
    public void SpawnSwipeTutorial(Transform parent, int index)
    {
        StartCoroutine(DelayedSpawn(parent, index));
    }

    private IEnumerator DelayedSpawn(Transform parent, int index)
    {
        yield return new WaitForEndOfFrame();
        GameObject tutorialPrefab = GetTutorialPrefab(index);
        GameObject tutorialGO = GameObject.Instantiate(tutorialPrefab, parent) as GameObject;
        tutorialGO.GetComponent<TutorialGUI>().SetupSwipeTutorial(index);
    }

    /// <summary>
    /// Maps indices 1 to 6 onto AssetReferences prefabs; any other index returns null, which
    /// Instantiate rejects.
    /// </summary>
    private GameObject GetTutorialPrefab(int index)
    {
        switch (index)
        {
            case 1:
                return AssetReferences.Instance.Tutorial1;
            case 2:
                return AssetReferences.Instance.Tutorial2;
            case 3:
                return AssetReferences.Instance.Tutorial3;
            case 4:
                return AssetReferences.Instance.Tutorial4;
            case 5:
                return AssetReferences.Instance.Tutorial5;
            case 6:
                return AssetReferences.Instance.Tutorial6;
        }
        return null;
    }
}
