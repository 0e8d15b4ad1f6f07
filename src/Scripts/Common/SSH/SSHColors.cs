/*
 * Publishes the inspector-set hair colors statically once Awake stores this instance; reading
 * before then throws.
 */
using UnityEngine;

public class SSHColors : MonoBehaviour
{
	public Color[] hairColorValues;

	private static SSHColors instance;
	public static Color[] HairColorValues { get { return instance.hairColorValues; } }

	private void Awake()
	{
		instance = this;
	}
}
