/*
 * Counts frames and, once real time since the last report passes the interval, writes the current
 * quality level, device power, frame time and frame rate into a Text component, then resets the
 * count. The text object is cached statically and looked up again if lost.
 */
using UnityEngine;
using UnityEngine.UI;
using Telvano.TelvanoCore.Quality;

public class ShowFPS : MonoBehaviour
{
	public static bool s_enabled = true;

	private static GameObject GOinstance = null;
	private static Text gui = null;

	private float lastInterval;
	private float updateInterval;
	private int frames;

	private void Awake()
	{
		GOinstance = transform.gameObject;
		gui = GOinstance.GetComponent<Text>();
	}

	private void Start()
	{
	}

	void OnDestroy()
	{
		GOinstance = null;
	}

	private void OnEnable()
	{
		if (GOinstance == null)
		{
			GOinstance = transform.parent.gameObject;
		}
	}

	void Update()
	{
		if (GOinstance == null)
		{
			GOinstance = transform.gameObject;
		}

		if (gui == null)
		{
			gui = GOinstance.GetComponent<Text>();
		}

		frames++;
		float time = Time.realtimeSinceStartup;
		if (time > lastInterval + updateInterval)
		{
			// For example, 30 frames over 0.5 seconds gives 60 FPS, so the next line shows 16.7ms.
			float fps = frames / (time - lastInterval);
			// The floor keeps the division finite when the rate is zero.
			float ms = 1000.0f / Mathf.Max(fps, 0.00001f);
			gui.text = QualitySystem.Instance.CurrentQuality.ToString() + " " + QualitySystem.Instance.DevicePower + "\n" + ms.ToString("f1") + "ms " + fps.ToString("f2") + "FPS";
			frames = 0;
			lastInterval = time;
		}
	}
}
