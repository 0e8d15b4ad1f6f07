/*
 * Tracks a single mouse-button-0 drag each frame, turns it into world points a fixed depth in
 * front of CameraRef, and draws it with the required LineRenderer. Update runs a three-state
 * machine: Idle waits for a press; Swiping samples points and keeps checking the path; Finished
 * fires OnSwipeFinished if the path was valid, clears everything and returns to Idle. Listeners
 * read SwipePoints and SwipeLength from the callbacks, but both are reset in the same frame right
 * after OnSwipeFinished, so keep a copy if they are needed later.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class SwipeTrail : MonoBehaviour
{
    private enum SwipeState
    {
        Idle,
        Swiping,
        Finished
    }

    public Camera CameraRef;

    public int Iterations = 1;
    public float Threshold = .1f;

    public delegate void SwipeTrailCallback();

    public SwipeTrailCallback OnSwipeBegin;

    public SwipeTrailCallback OnSwipeMove;

    public SwipeTrailCallback OnSwipeFinished;

    /// <summary>
    /// Points kept at least Threshold apart; SwipeLength is the sum of the gaps between them.
    /// </summary>
    private List<Vector3> m_swipePoints;
    public List<Vector3> SwipePoints { get { return m_swipePoints; } }

    /// <summary>
    /// The kept points plus every sub-threshold sample since the last kept one, so the drawn line
    /// follows the pointer between kept points.
    /// </summary>
    private List<Vector3> m_inBetweenSwipePoints;

    private float m_swipeLength;
    public float SwipeLength { get { return m_swipeLength; } }

    private LineRenderer m_lineRenderer;

    /// <summary>
    /// The last kept point. Gaps are measured from it rather than from the previous frame, so slow
    /// drags still add up. With Threshold .1 and .04 moved per frame, the third frame is .12 away
    /// and gets kept.
    /// </summary>
    private Vector3 m_lastPos;

    private bool m_validSwipe;

    private SwipeState m_currentSwipeState;


    private void Start()
    {
        // The lists are created here, so Update assumes Start has run; CameraRef has to be
        // assigned before the first press.
        m_lineRenderer = GetComponent<LineRenderer>();

        m_swipePoints = new List<Vector3>();
        m_inBetweenSwipePoints = new List<Vector3>();
    }

    private void Update()
    {
        switch (m_currentSwipeState)
        {
            case SwipeState.Idle:
                if (Input.GetMouseButtonDown(0))
                {
                    Vector3 curPoint = Input.mousePosition;

                    // Screen z is the distance from the camera, so every point lies on a plane 2
                    // units past the near clip plane.
                    curPoint.z = CameraRef.nearClipPlane + 2;

                    m_lastPos = CameraRef.ScreenToWorldPoint(curPoint);

                    m_swipePoints.Add(m_lastPos);
                    m_inBetweenSwipePoints.Add(m_lastPos);

                    m_lineRenderer.enabled = true;

                    m_currentSwipeState = SwipeState.Swiping;

                    if (OnSwipeBegin != null) OnSwipeBegin();
                }
                break;

            case SwipeState.Swiping:
                if (Input.GetMouseButton(0))
                {
                    Vector3 curPoint = Input.mousePosition;

                    curPoint.z = CameraRef.nearClipPlane + 2;

                    Vector3 curWorldPoint = CameraRef.ScreenToWorldPoint(curPoint);

                    float dist = Vector3.Distance(m_lastPos, curWorldPoint);
                    if (dist >= Threshold)
                    {
                        m_swipePoints.Add(curWorldPoint);
                        m_swipeLength += dist;

                        // Rebuilt from the kept points only, dropping the in-between samples that
                        // the new kept point supersedes.
                        m_inBetweenSwipePoints.Clear();
                        m_inBetweenSwipePoints.AddRange(m_swipePoints);

                        m_lastPos = curWorldPoint;
                    }
                    else
                    {
                        m_inBetweenSwipePoints.Add(curWorldPoint);
                    }

                    // Fires on every held frame, whether or not a point was kept.
                    if (OnSwipeMove != null) OnSwipeMove();

                    if (m_swipePoints.Count >= 2)
                    {
                        // Rechecked on every frame while the button is held, so a drag that
                        // doubles back ends at once, without OnSwipeFinished.
                        m_validSwipe = CheckValidSwipe(m_swipePoints, m_swipeLength);
                        if (m_validSwipe)
                        {
                            DrawLine(Telvano.RMath.SubdivideChaikin(m_inBetweenSwipePoints, Iterations));
                        }
                        else
                        {
                            m_currentSwipeState = SwipeState.Finished;
                        }
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    m_currentSwipeState = SwipeState.Finished;
                }
                break;

            case SwipeState.Finished:
                // Finished is handled on the frame after the state changes. A press-and-release
                // with a single point leaves m_validSwipe false, so no callback fires.
                if (OnSwipeFinished != null && m_validSwipe) OnSwipeFinished();

                Clear();

                m_currentSwipeState = SwipeState.Idle;
                break;
        }
    }

    /// <summary>
    /// A swipe is valid when the path length is under twice the straight distance from the first to
    /// the last point. A straight drag (0,0,0), (1,0,0), (2,0,0) has length 2, which is under 4, so
    /// it is valid. A back-and-forth 0, 1, 0.2 on x has length 1.8 and straight distance .2; 1.8 is
    /// not under .4, so it is invalid.
    /// </summary>
    private bool CheckValidSwipe(List<Vector3> swipePoints, float swipeDistance)
    {
        if (swipePoints.Count >= 2)
        {
            float swipeStraightDistance = Vector3.Distance(swipePoints[0], swipePoints[m_swipePoints.Count - 1]);

            if (swipeDistance < swipeStraightDistance * 2) return true;
        }

        return false;
    }

    private void DrawLine(List<Vector3> line)
    {
        // positionCount must be set before SetPosition so that the indices exist.
        m_lineRenderer.positionCount = line.Count;

        for (int i = 0; i < line.Count; i++)
        {
            m_lineRenderer.SetPosition(i, line[i]);
        }
    }

    /// <summary>
    /// Also hides the line and resets validity, so the next press starts from empty.
    /// </summary>
    private void Clear()
    {
        m_swipePoints.Clear();
        m_inBetweenSwipePoints.Clear();

        m_lastPos = Vector3.zero;
        m_swipeLength = 0;

        m_lineRenderer.positionCount = 0;
        m_lineRenderer.enabled = false;

        m_validSwipe = false;
    }
}
