/*
 * Switches a track reward widget between lock, wait, unlock and picked looks. It does this by
 * toggling child objects, setting CanvasGroup input and raycast blocking, and running a glow tween
 * while the reward is claimable. Pressing plays a separate press tween, and both tweens stop on
 * destroy.
 */
using Telvano.RTween;
using UnityEngine;

public class RewardGUIState : RewardBaseGUISate
{
    public GameObject Lock;
    public GameObject Picked;
    public GameObject Unlock;
    public GameObject PickedUpState;
    public GameObject Glow;
    
    public RTweenScale TweenGlow;
    public RTweenScale TweenPressed;

    public override void SetState(PlayerProgressPieceGUI.PrizeState state)
    {
        if (CanvasGroup == null)
        {
            return;
        }

        switch (state)
        {
            case PlayerProgressPieceGUI.PrizeState.Lock:
                CanvasGroup.interactable = false;
                Lock.SetActive(true);
                Unlock.SetActive(false);
                PickedUpState.SetActive(false);
                break;
            case PlayerProgressPieceGUI.PrizeState.Wait:
                CanvasGroup.interactable = false;
                Lock.SetActive(false);
                Unlock.SetActive(true);
                PickedUpState.SetActive(false);
                break;
            case PlayerProgressPieceGUI.PrizeState.Unlock:
                // Raycast blocking is turned back on here because the Picked state turns it off.
                CanvasGroup.blocksRaycasts = true;
                CanvasGroup.interactable = true;
                Lock.SetActive(false);
                Unlock.SetActive(true);
                // The glow tween runs only in the Unlock state, marking the reward as ready to
                // claim.
                TweenGlow.Play(false);
                PickedUpState.SetActive(false);
                break;
            case PlayerProgressPieceGUI.PrizeState.Picked:
                CanvasGroup.interactable = false;
                CanvasGroup.blocksRaycasts = false;
                Lock.SetActive(false);
                Picked.SetActive(true);
                Unlock.SetActive(false);
                PickedUpState.SetActive(true);
                // After the glow tween stops, the glow is reset to scale 1 so it doesn't stay at
                // the size the tween reached.
                TweenGlow.Stop();
                Glow.transform.localScale = new Vector3(1, 1, 1);
                break;
            // Press makes no change; ButtonPressed plays the press tween instead.
            case PlayerProgressPieceGUI.PrizeState.Press:
                break;
        }
    }

    private void OnDestroy()
    {
        TweenGlow.Stop();
        TweenPressed.Stop();
    }

    public override void ButtonPressed()
    {
        base.ButtonPressed();
        // The glow tween is not stopped here, so it keeps running alongside the press tween until
        // a Picked state arrives.
        TweenPressed.Play(false);
    }
}
