using UnityEngine;

public class HeroStar : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Unscaled time keeps it spinning while timeScale is 0; one turn every 4 seconds.
        transform.Rotate(0, Time.unscaledDeltaTime * 90f, 0);
    }
}
