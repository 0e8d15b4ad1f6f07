/*
 * Drives one rank reward widget's look from a prize state. SetState toggles the lock, ready and
 * unlock objects, sets whether the CanvasGroup takes input, and starts or stops the unlock tween.
 * ButtonPressed replaces the unlock tween with the press tween. OnDestroy stops both tweens.
 */
using Telvano.RTween;
using UnityEngine;

public class RankRewardGUIState : RewardBaseGUISate
{
    public GameObject BaseLock;
    public GameObject BaseReady;
    public GameObject Lock;
    public GameObject Unlock;
    public GameObject PickedUpState;

    public RTweenScale TweenUnlock;
    public RTweenScale TweenPressed;

    /// <summary>
    /// With no CanvasGroup assigned, the call returns before touching any object, so the widget
    /// keeps whatever look it already had.
    /// </summary>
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
                BaseLock.SetActive(true);
                Lock.SetActive(true);
                Unlock.SetActive(false);
                PickedUpState.SetActive(false);
                break;
            case PlayerProgressPieceGUI.PrizeState.Wait:
                CanvasGroup.interactable = false;
                BaseReady.SetActive(true);
                Lock.SetActive(false);
                Unlock.SetActive(true);
                PickedUpState.SetActive(false);
                break;
            case PlayerProgressPieceGUI.PrizeState.Unlock:
                CanvasGroup.interactable = true;
                // Unlock is the only state that makes the widget interactable, and it starts the
                // unlock tween to show that the reward can be claimed.
                TweenUnlock.Play(false);
                BaseReady.SetActive(true);
                Lock.SetActive(false);
                Unlock.SetActive(true);
                PickedUpState.SetActive(false);
                break;
            case PlayerProgressPieceGUI.PrizeState.Picked:
                CanvasGroup.interactable = false;
                CanvasGroup.blocksRaycasts = false;
                Lock.SetActive(false);
                Unlock.SetActive(true);
                BaseReady.SetActive(false);
                // Stopping the unlock tween and then resetting this object's scale leaves the
                // claimed widget at rest size rather than at the scale the tween last left it.
                TweenUnlock.Stop();
                transform.localScale = new Vector3(1, 1, 1);
                break;
            // Press changes nothing here; the pressed animation is started from ButtonPressed
            // instead.
            case PlayerProgressPieceGUI.PrizeState.Press:
                break;
        }
    }

    public override void ButtonPressed()
    {
        base.ButtonPressed();
        TweenUnlock.Stop();
        TweenPressed.Play(false);
    }

    private void OnDestroy()
    {
        TweenUnlock.Stop();
        TweenPressed.Stop();
    }
}
