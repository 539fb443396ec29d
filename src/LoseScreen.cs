/*
 * Drives a lose panel through the Animator bools Visible and Fade; Show also fills the message
 * text and plays its AudioSource only when MetaGame's ExplosionFX setting is on.
 */
using UnityEngine;
using UnityEngine.UI;


public class LoseScreen : MonoBehaviour 
{
	// Use this for initialization
	private void Start() 
	{
	
	}
	
	// Update is called once per frame
	private void Update() 
	{
	
	}
	
	[SerializeField] private Text _SorryTextField;
	
	public void Show(string sorryMessage)
	{
		_SorryTextField.text = sorryMessage;
		
		GetComponent<Animator>().SetBool("Visible", true);
		GetComponent<Animator>().SetBool("Fade", false);

		if(MetaGame.Instance.ExplosionFX)
			GetComponent<AudioSource>().Play();
	}
	
	public void Hide()
	{
		GetComponent<Animator>().SetBool("Visible", false);
		GetComponent<Animator>().SetBool("Fade", false);
	}

	/// <summary>
	/// Keeps Visible true with Fade set, a state that Show and Hide both clear.
	/// </summary>
	public void FadeOut()
	{
		GetComponent<Animator>().SetBool("Visible", true);
		GetComponent<Animator>().SetBool("Fade", true);
	}
}
