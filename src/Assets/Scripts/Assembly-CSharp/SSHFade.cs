/*
 * Static fade controller for a full-screen Image. Awake records the instance and the image, and
 * Start finds the UICameraFade child of the MatchGamePlay_LS instance, which EnableCoreFade and
 * DisableCoreFade toggle. FadeIn and FadeOut animate the image alpha from a coroutine on the
 * stored instance, so an SSHFade must have awakened before they are called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SSHFade : MonoBehaviour
{
	private static SSHFade s_instance;
	private static Image s_image;
	private static GameObject s_coreFade;
	private static Image s_coreFadeimage;

	void Awake()
	{
		s_instance = this;
		s_image = GetComponent<Image>();
	}

	private void Start()
	{
		s_coreFadeimage = (((MatchGamePlay_LS)MatchGamePlay_LS.Instance).transform.Find("UICameraFade")).GetComponent<Image>(); 
		s_coreFade = (((MatchGamePlay_LS)MatchGamePlay_LS.Instance).transform.Find("UICameraFade")).gameObject; 
	}

	public static void EnableCoreFade()
	{
		s_coreFadeimage.enabled = true;
		s_coreFade.SetActive(true);
	}
	public static void DisableCoreFade()
	{
		s_coreFadeimage.enabled = false;
		s_coreFade.SetActive(false);
	}
	public static void FadeIn()
	{
		s_instance.StartCoroutine(s_instance.Fade(1, 0, 0.8f));
	}
	
	public static void FadeOut()
	{
		s_instance.StartCoroutine(s_instance.Fade(0, 1, 0.3f));
	}

	public static void SetOut()
	{
		// Jumps straight to full alpha with no animation.
		Color color = s_image.color;
        color.a = 1f;
        s_image.color = color;		
	}
	
	IEnumerator Fade(float startAlpha, float endAlpha, float time)
	{
		if (s_image == null) yield break;
		
		float startTime = Time.unscaledTime;
		Color color = s_image.color;
		
		// Unscaled time keeps the fade running while Time.timeScale is 0. Alpha changes linearly:
		// in FadeIn, 0.4 s into the 0.8 s fade gives progress 0.5 and alpha 0.5.
		while (Time.unscaledTime < startTime + time)
		{
			float progress = (Time.unscaledTime - startTime) / time;
			color.a = startAlpha + (endAlpha - startAlpha) * progress;
			s_image.color = color;
			yield return null;
		}
		
		// The loop exits before progress reaches 1, so the end alpha is set explicitly.
		color.a = endAlpha;
		s_image.color = color;
	}
}
