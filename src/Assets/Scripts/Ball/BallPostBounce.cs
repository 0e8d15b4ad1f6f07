/*
 * Predicts where the ball goes after its scripted path ends. On Start it moves to PathEndPoint and
 * gets a ground-reflected velocity. It then samples its own position ten times over the path's
 * duration and hands the array to OnPointsCachedCallback. FixedUpdate keeps it at or above 0.125
 * and rounds its position to three decimals. With DrawDebug on, a sphere marks each sample and is
 * removed five seconds after caching.
 */
using Telvano.Debugging;
using Telvano.SS.Ball;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class BallPostBounce : MonoBehaviour {

    private Vector3[] m_cachedPoints;
    public delegate void OnPointsCached(Vector3[] cachedPoints);
    public OnPointsCached OnPointsCachedCallback;

    private GameObject debugPointsRoot;

    public bool DrawDebug;

    // Use this for initialization
    void Start() {
        // The predictor stays invisible unless debugging is on.
        if (!DrawDebug)
            gameObject.GetComponent<Renderer>().enabled = false;

        if (debugPointsRoot == null)
        {
            debugPointsRoot = new GameObject();
            debugPointsRoot.name = "DebugRootCachedPoints";
        }
        else
            debugPointsRoot.transform.DestroyAllChildren();

        // Anticipar el rebote de la pelota usando como verlocity la ultima de la pelota en el path
        transform.position = BallController.Instance.PathEndPoint;
        AnticipatedBounce();
    }

    public void AnticipatedBounce()
    {
        Telvano.Debugging.Debugger.Log("BALL", "Simulamos rebote de pelota post-pathend");

        // We get coordinates distance
        float pathDuration = BallController.Instance.PathDuration;
        // For example, a 1 s path at a 0.02 s fixed step is 50 frames.
        float pathFramesLength = pathDuration / Time.fixedDeltaTime;

        // Dividing by fixedDeltaTime and then by the frame count reduces to displacement /
        // pathDuration, which is the average speed. For 20 m in 1 s, the speed is 20, and that
        // magnitude is then laid along the controller's final direction.
        Vector3 velocity = ((BallController.Instance.PathEndPoint - BallController.Instance.transform.position) / Time.fixedDeltaTime);
        velocity /= pathFramesLength;
        velocity = velocity.magnitude * BallController.Instance.GetFinalDirection();

        // We assign a fixed downward y velocity
        velocity = new Vector3(velocity.x, -4.5f, velocity.z);

        // Reflecting off the ground turns the fixed -4.5 fall into +4.5 and keeps the horizontal
        // part.
        Vector3 relfectedVelocity = Vector3.Reflect(velocity.normalized, Vector3.up) * velocity.magnitude;
        
        GetComponent<Rigidbody>().velocity = relfectedVelocity;

        StartCoroutine(CachePoints(pathDuration));
    }

    private void FixedUpdate()
    {
        Vector3 pos = transform.position;
        if (pos.y < 0.125f)
            pos.y = 0.125f;
        Telvano.RMath.RoundVector3(ref pos, 3);

        transform.position = pos;
    }

    private IEnumerator CachePoints(float simulationDuration)
    {
        float duration = simulationDuration;

        // Number of points to cache
        float step = simulationDuration / 10;

        // Ten samples spaced pathDuration / 10 apart in scaled time. The index limit ends the loop
        // even if floating-point steps leave duration slightly above zero.
        m_cachedPoints = new Vector3[10];

        int index = 0;
        while (duration >= 0 && index < 10)
        {
            m_cachedPoints[index] = this.transform.position;

            if (this.DrawDebug)
            {
                Debugger.Log("BALL", "Cacheamos punto [" + index + "]: " + m_cachedPoints[index]);

                // Create a sphere with the coordinates for each cached point
                GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                sphere.GetComponent<Collider>().enabled = false;
                sphere.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                sphere.name = ("Cached_" + index);
                sphere.transform.position = m_cachedPoints[index];
                sphere.transform.SetParent(debugPointsRoot.transform);
            }

            index++;
            duration -= step;
            yield return new WaitForSeconds(step);
        }

        // Trigger the callback to tell others that cache is done
        if(OnPointsCachedCallback != null)
            OnPointsCachedCallback(m_cachedPoints);

        // Debug spheres stay visible for a further 5 s. Iterating the root's Transform then
        // enumerates its direct children.
        yield return new WaitForSeconds(5f);


        // Clear debug
        if (DrawDebug)
            foreach (Transform child in debugPointsRoot.GetComponentInChildren<Transform>())
            {
                Destroy(child.gameObject);
            }
    }
}
