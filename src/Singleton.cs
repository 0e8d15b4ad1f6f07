/*
 * Finds the T scene object on first access and caches it in a static field, one per T.
 */
using UnityEngine;

public class Singleton<T> :  MonoBehaviour where T : MonoBehaviour
{
    protected static T m_instance;

    public static T Instance
    {
        get 
		{ 
			if (m_instance == null) 
			{
	            m_instance = (T)FindObjectOfType(typeof(T));
	            
	            // Only the editor logs a missing instance.
	            if (!m_instance && Application.isEditor)
	            {
					Debug.LogError("Instance of " + typeof(T) + " not found.");
	            }
			}

            return m_instance; 
		}
    }
}
