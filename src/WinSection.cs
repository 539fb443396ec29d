/*
 * Section win panel: Show places the congratulation message and sets the Animator's Visible flag;
 * Hide clears that flag again.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinSection : MonoBehaviour
{
	[SerializeField]
	private Text _CongratulationTextField;
	
	[SerializeField]
	private Button _NextButton;
	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
	
	public void Show(string congratulationMessage)
	{
		_CongratulationTextField.text = congratulationMessage;
		GetComponent<Animator>().SetBool("Visible", true);
	}
	
	public void Hide()
	{
		GetComponent<Animator>().SetBool("Visible", false);
	}
}
