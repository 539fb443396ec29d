/*
 * Short camera effects that each start from the current local pose, change it and restore it.
 * Shake and twist apply random position or roll offsets every frame for a set time. The push-in
 * coroutine holds a fixed backward offset. The button pair moves the camera back and forward with
 * no timing. The very short default durations usually last a frame or two.
 */
using UnityEngine;
using System.Collections;

public class CameraShakeManager : MonoBehaviourSingleton<CameraShakeManager>
{
	[SerializeField] float shakeDuration      = 0.01f;
	[SerializeField] float shakeAmount        = 0.01f;
	[SerializeField] float pushInDuration     = 0.01f;
	[SerializeField] float pushInAmount       = 0.02f;
	[SerializeField] float twistDuration      = 0.01f;
	[SerializeField] float twistAmount        = 0.001f;

	public Coroutine CameraShake()
	{
		return StartCoroutine(CameraShakeCr());
	}

	IEnumerator CameraShakeCr()
	{
		Vector3 originalPos = transform.localPosition;

		float timer = shakeDuration;

		// The loop runs at least one frame whenever the duration is positive.
		while (timer > 0)
		{
			// Offsets fall inside a sphere of radius shakeAmount around the saved position.
			transform.localPosition = originalPos + Random.insideUnitSphere * (shakeAmount);
			timer -= Time.deltaTime;

			yield return null;
		}
		
		// Restores the position saved at the start, so moves made by others during the shake are
		// overwritten.
		transform.localPosition = originalPos;
	}

	public void CameraPushButtonIn()
	{
		// Moves toward negative z; CameraPushButtonOut reverses exactly this step, so the two
		// calls must be paired to avoid drift.
		transform.localPosition += pushInAmount * Vector3.back;
	}
	
	public void CameraPushButtonOut()
	{
		transform.localPosition -= pushInAmount * Vector3.back;
	}
	
	public Coroutine CameraPushIn()
	{
		return StartCoroutine(CameraPushInCr(pushInAmount));
	}
	
	IEnumerator CameraPushInCr(float amount)
	{
		Vector3 originalPos = transform.localPosition;
		
		float timer = pushInDuration;
		
		while (timer > 0)
		{
			transform.localPosition = originalPos + amount * Vector3.back;
			timer -= Time.deltaTime;
			
			yield return null;
		}
		
		transform.localPosition = originalPos;
	}
	

	public Coroutine CameraTwist()
	{
		return StartCoroutine(CameraTwistCr());
	}

	IEnumerator CameraTwistCr()
	{
		Quaternion originalRot = transform.localRotation;

		float timer = twistDuration;

		while (timer > 0)
		{

			// Roll stays within ±180 * twistAmount degrees, so ±0.18 degrees with the default
			// 0.001.
			transform.localRotation = originalRot * Quaternion.Euler(0, 0, Random.Range(-180f, 180f) * twistAmount);
			timer -= Time.deltaTime;

			yield return null;
		}

		transform.localRotation = originalRot;
	}
 

}
