/*
 * Tilts the camera rig toward the mouse and zooms the main camera with the scroll wheel. Each
 * frame, ComputeTargetEuler maps the mouse position through TiltCurve to an angle added to the
 * starting rotation. Zoom moves only the main camera's local z, within fixed limits.
 * PlayCelebration runs particles and a sound on a short timer.
 */
using UnityEngine;
using System.Collections;

public class CameraManager : MonoBehaviourSingleton<CameraManager>
{
	[SerializeField]
	private AnimationCurve TiltCurve;
	
	[SerializeField]
	private bool _Inverse;
	
	[SerializeField]
	private bool _MouseControl = true;
	
	[SerializeField]
	private Vector2 _MaxTiltAngle = new Vector2(10, 10);
	
	[SerializeField]
	private float _MinZoom = -0.8f;
	
	[SerializeField]
	private float _MaxZoom = -2.0f;
	
	[SerializeField]
	private float _ZoomSpeed = 0.1f;
	
	[SerializeField]
	private ParticleSystem[] _CelebrationFX;
	
	[SerializeField]
	private AudioClip _CelebrationClip;
	
	private Vector3 _StartEuler;

	private void Start()
	{
		_StartEuler = transform.rotation.eulerAngles;
	}

	private void Update()
	{
		if (_MouseControl)
		{
			// The offset is added to the rotation captured in Start, so a centred mouse leaves the
			// rig as placed.
			transform.eulerAngles = ComputeTargetEuler() + _StartEuler;
		}
		else
		{
			transform.localEulerAngles = Vector3.zero;
		}
		
		// Zoom is ignored while the pointer is outside the game window.
		if(new Rect(0, 0, Screen.width, Screen.height).Contains(Input.mousePosition))
		{
			var zoom = Input.GetAxis("Mouse ScrollWheel");
			
			var localPoz = Camera.main.transform.localPosition;
			// Closer zoom is the larger, less negative z, so _MaxZoom is the lower clamp bound:
			// -0.8 is nearest and -2.0 farthest.
			localPoz.z = Mathf.Clamp(localPoz.z + zoom * _ZoomSpeed, _MaxZoom, _MinZoom);
			
			Camera.main.transform.localPosition = localPoz;
		}
	}
	
	private Vector3 ComputeTargetEuler()
	{
		Vector2 mousePos = Input.mousePosition;
		// Maps screen position to -1..1 when the curve maps 0..1 onto 0..1; with a linear curve
		// the centre gives 0 and the right edge gives 1.
		mousePos.x = 2 * TiltCurve.Evaluate(mousePos.x / Screen.width) - 1;
		mousePos.y = 2 * TiltCurve.Evaluate(mousePos.y / Screen.height) - 1;
		if (_Inverse)
		{
			mousePos *= -1;
		}

		// Vertical mouse offset pitches around x, and horizontal offset yaws around y with the
		// sign flipped; at the right edge this gives -_MaxTiltAngle.x.
		return new Vector3(mousePos.y * _MaxTiltAngle.y, -mousePos.x * _MaxTiltAngle.x, 0);
	}
	
	public void Blur(bool blur)
	{

	}

	public void PlayCelebration()
	{
		StartCoroutine(PlayCelebrationCr());
	}

	IEnumerator PlayCelebrationCr()
	{
		yield return new WaitForSeconds(0.25f);
		foreach (var particle in _CelebrationFX)
		{
			particle.Play();
		}
		yield return new WaitForSeconds(0.5f);

		// Needs an AudioSource on this object.
		GetComponent<AudioSource>().PlayOneShot(_CelebrationClip);
		
	}
}
