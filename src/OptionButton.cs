/*
 * Sends pointer hover to the parent OptionsScreen, pushing this button's help text on enter and
 * popping it on exit, with the button itself as the key.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class OptionButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField] private string _HelpText;

	private OptionsScreen _OptionsScreen;

	public void OnPointerEnter(PointerEventData ped)
	{
		_OptionsScreen.PushHelpText(this, _HelpText);
	}

	public void OnPointerExit(PointerEventData ped)
	{
		_OptionsScreen.PopHelpText(this);
	}

	/// <summary>
	/// The button must sit under an OptionsScreen, or the pointer handlers fail.
	/// </summary>
	private void Awake()
	{
		_OptionsScreen = GetComponentInParent<OptionsScreen>();
	}

	// Use this for initialization
	private void Start() 
	{
	
	}
	
	// Update is called once per frame
	private void Update() 
	{
	
	}
}
