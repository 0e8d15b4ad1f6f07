/*
 * Moves a map marker between level buttons with a position tween and reparents it under the target
 * level's parent when the tween ends. Init places it the first time, either rising onto a level or
 * travelling from a given previous level. MovePosition then continues from the last destination,
 * which m_PreviousLevelReference remembers. IsMoving compares the current position with the
 * tween's fixed target.
 */
using Telvano;
using Telvano.RTween;
using UnityEngine;

public class ProgressMark : MonoBehaviour
{
    /// <summary>
    /// This class sets it only in the fixed-position overload; reference-based moves leave it
    /// unchanged.
    /// </summary>
    public Vector3 CurrentLevelPosition;

    private RTweenUIPositionReference tweener;

    private RectTransform rectT;

    /// <summary>
    /// After Init or MovePosition this holds the level the mark was sent to, which the next
    /// MovePosition uses as its start.
    /// </summary>
    private LevelButtonGUI m_PreviousLevelReference;

    private void Awake()
    {
        tweener = GetComponent<RTweenUIPositionReference>();
        rectT = GetComponent<RectTransform>();
    }

    public void Init(LevelButtonGUI level, LevelButtonGUI previousLevel, System.Action endAction = null)
    {
        Vector3 toPos = level.GetMarkTransform().position;

        if (previousLevel != null)
        {
            Vector3 fromPos = previousLevel.GetMarkTransform().position;

            SetPosition(previousLevel, level);

        }
        else
        {
            // With no previous level the mark starts 50 units below the target and rises onto it.
            SetPosition(toPos - new Vector3(0, 50), toPos);
            m_PreviousLevelReference = level;
        }
        PlayTweener(level, endAction);
    }

    private void SetPosition(Vector3 fromPosition, Vector3 toPosition)
    {
        tweener.From = fromPosition;
        tweener.To = toPosition;
        CurrentLevelPosition = toPosition;

        tweener.UseReferenceFrom = false;
        tweener.UseReferenceTo = false;
    }

    private void SetPosition(Vector3 fromPosition, LevelButtonGUI next)
    {
        tweener.From = fromPosition;
        tweener.ToReference = next.GetMarkTransform().gameObject;
        m_PreviousLevelReference = next;

        tweener.UseReferenceFrom = false;
        tweener.UseReferenceTo = true;
    }

    private void SetPosition(LevelButtonGUI previous, LevelButtonGUI next)
    {
        m_PreviousLevelReference = previous;
        tweener.FromReference = previous.GetMarkTransform().gameObject;
        tweener.ToReference = next.GetMarkTransform().gameObject;

        tweener.UseReferenceFrom = true;
        tweener.UseReferenceTo = true;
        // The stored level ends as the destination, not the start.
        m_PreviousLevelReference = next;
    }


    /// <summary>
    /// Needs an earlier Init so that the stored start level is set.
    /// </summary>
    public void MovePosition(LevelButtonGUI level, System.Action endAction = null)
    {
        Vector3 toPos = level.GetMarkTransform().position;
        SetPosition(m_PreviousLevelReference, level);
        PlayTweener(level, endAction);
    }

    private void OnDisable()
    {
        tweener.Stop();
    }

    public bool IsMoving()
    {
        // Example: a target of (100, 200) and an anchored position of (98, 203) give a y gap of 3,
        // above 2.5, so the mark counts as moving.
        return (CheckDistanceFromTargetPositionX() > 2.5f || CheckDistanceFromTargetPositionY() > 2.5f);
    }

    private float CheckDistanceFromTargetPositionX()
    {
        return Mathf.Abs(tweener.To.x - rectT.anchoredPosition.x);
    }

    private float CheckDistanceFromTargetPositionY()
    {
        return Mathf.Abs(tweener.To.y - rectT.anchoredPosition.y);
    }

    private void PlayTweener(LevelButtonGUI level, System.Action endAction = null)
    {
        // Clears listeners from earlier moves so their reparenting or end actions do not fire at
        // the end of this move.
        tweener.OnEndReached.RemoveAllListeners();
        tweener.OnEndReached.AddListener(() =>
        {
            transform.SetParent(level.transform.parent);
        });
        if (endAction != null)
        {
            tweener.OnEndReached.AddListener(endAction.Invoke);
            // Added after endAction, so once the end is reached with a callback, all listeners are
            // cleared; without an endAction the reparent listener stays until the next
            // PlayTweener.
            tweener.OnEndReached.AddListener(() =>
            {
                tweener.OnEndReached.RemoveAllListeners();
            });
        }
        tweener.Play(false);
    }
}
