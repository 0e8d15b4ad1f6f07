/*
 * Each time the object is enabled, it starts the Cloud1 animation at a random point, picks a
 * playback speed between 0.75 and 1.25, and tints the image a random grey between 0.8 and 1 while
 * keeping its alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Cloud : MonoBehaviour
{

	void OnEnable ()
	{
		GetComponent<Animator>().Play("Cloud1", -1, Random.Range(0f, 1f));
        GetComponent<Animator>().SetFloat("Speed", Random.Range(0.75f, 1.25f));
        var variation = Mathf.Min((Random.Range(0.8f, 1f) + Random.Range(0f, 0.1f)), 1f);
        GetComponent<Image>().color = new Color(variation, variation, variation, GetComponent<Image>().color.a);
	}
}
