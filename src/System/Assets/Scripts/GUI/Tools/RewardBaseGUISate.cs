/*
 * Base for reward widgets: a shared CanvasGroup and empty overridable hooks.
 */
using UnityEngine;

public class RewardBaseGUISate : MonoBehaviour
{
    public CanvasGroup CanvasGroup;

    public virtual void SetState(PlayerProgressPieceGUI.PrizeState state) { }

    public virtual void ButtonPressed() { }
}
