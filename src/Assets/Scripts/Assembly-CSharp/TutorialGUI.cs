/*
 * Controls one tutorial overlay. SetupSwipeTutorial shows the guide line for its index, sets the
 * localized text and voice for indices below 6, and subscribes to the ball-launched event. The
 * first launch then hides all lines and destroys the overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialGUI : MonoBehaviour
{
	public void SetupSwipeTutorial(int index)
	{
		TutorialLines.ShowLine(index);
		if (index < 6)
		{
			// The key is built from the index, so index 3 reads "K_Tutorial3". Index 6, used by
			// the camera zoom step, shows only its line.
			transform.Find("CommentContainer/CommentsContainerTutorial/ContainerPrefabs/LabelText").GetComponent<Text>().text = Localization.Get("K_Tutorial" + index);
			SSHSound.PlayTutorialVoice( index );
		}

		// Unsubscribing first keeps a repeated setup from registering the handler twice.
		SCEvents.Unsubscribe( SCEvents.SCEventTypes.BallLaunched, OnBallLaunched );
		SCEvents.Subscribe( SCEvents.SCEventTypes.BallLaunched, OnBallLaunched, true );
	}

	public void SetupCameraZoomTutorial()
	{
		SetupSwipeTutorial(6);
	}

	private void OnBallLaunched()
	{
		SCEvents.Unsubscribe( SCEvents.SCEventTypes.BallLaunched, OnBallLaunched );
		TutorialLines.HideLines();
		try
		{
			Destroy(gameObject);
		}
		catch (System.Exception e)
		{
			Debug.Log("OnBallLaunched de TutorialGUI llamado con el objeto destruido.");
		}
	}
}
