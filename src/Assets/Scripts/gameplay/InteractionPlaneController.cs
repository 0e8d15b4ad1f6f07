/*
 * Finds the child named InteractionPlane, hides it or tags it for goal or pass touches in Awake,
 * then every 0.2 real seconds, while time is paused, turns it toward the main camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractionPlaneController : MonoBehaviour {

    public enum InteractionPlaneType
    {
        NONE, TOUCH_GOAL, TOUCH_PASS
    }

    public InteractionPlaneType InteractionType;
    private Transform m_plane;


    /// <summary>
    /// After LookAt aims the plane's forward axis at the camera, this 180-degree turn about its own
    /// up points forward away from the camera.
    /// </summary>
    Vector3 tmp = new Vector3(0, 180, 0);

    public Transform Plane { get { return m_plane; } }

    void Awake()
    {
		// Without such a child m_plane stays null and Plane returns null.
		if ((m_plane = transform.Find("InteractionPlane")) != null)
        {
            // Activated before the switch so both touch types are visible; NONE deactivates it
            // again.
            m_plane.gameObject.SetActive(true);

            switch (InteractionType)
            {
                case InteractionPlaneType.NONE:

                    m_plane.gameObject.SetActive(false);
                    break;

                case InteractionPlaneType.TOUCH_GOAL:
                    
                    m_plane.gameObject.tag = "TAG_TOUCH_GOAL";
                    break;

                case InteractionPlaneType.TOUCH_PASS:

                    m_plane.gameObject.tag = "TAG_TOUCH_PASS";
                    break;
            }

        }

        //Reemplazo el System.Action.
        StartCoroutine(slowUpdate());
    }

    //Reemplazo el UpdateManager
    private IEnumerator slowUpdate()
    {
        // Runs until Unity stops the coroutine, which happens when the object is disabled or
        // destroyed.
        while (true)
        {
            // Only while timeScale is exactly 0; WaitForSecondsRealtime keeps ticking while
            // paused, where WaitForSeconds would stall.
            if (Time.timeScale == 0 && Camera.main)
            {
                m_plane.LookAt(Camera.main.transform, transform.up);
                m_plane.Rotate(tmp);
            }

            yield return new WaitForSecondsRealtime(0.2f);
        }
    }

}
