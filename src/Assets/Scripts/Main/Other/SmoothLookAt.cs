/*
 * Component that turns its object toward a target each LateUpdate, either easing the rotation or
 * snapping it while fading an alpha value by distance.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Look At CS")]
public class SmoothLookAt : MonoBehaviour
{
	public Transform target;
	private Color color;
	private Transform _myTransform;
	public float damping = 6.0f;
	public bool smooth = true;
	public float minDistance = 10.0f;
	public string property = string.Empty;
	private float alpha = 1f;
	private void Awake ()
	{
		_myTransform = transform;
	}
	void Start()
	{
		
	}
	void Update()
	{
		
	}
	void LateUpdate ()
	{
		if (target) {

			if (smooth)
			{
				var rotation = Quaternion.LookRotation(target.position - _myTransform.position);
				_myTransform.rotation = Quaternion.Slerp(_myTransform.rotation, rotation, Time.deltaTime * damping);
		
			}
			else
			{
				// Snap mode aims the object's back (-forward) at the target rather than its front.
				_myTransform.rotation = Quaternion.FromToRotation(-Vector3.forward,
					(new Vector3(target.position.x, target.position.y, target.position.z) - _myTransform.position).normalized);
				float distance = Vector3.Distance(target.position, _myTransform.position);
				// Inside minDistance alpha eases toward 0, otherwise toward 1, at twice the frame
				// time per frame.
				if (distance < minDistance)
				{
					alpha = Mathf.Lerp(alpha, 0f, Time.deltaTime * 2f);
				}
				else
				{
					alpha = Mathf.Lerp(alpha, 1f, Time.deltaTime * 2f);
				}
			}
		}
	}
}
