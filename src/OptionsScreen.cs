/*
 * Options panel: Show copies five MetaGame settings into the toggles and animates the panel in,
 * and option buttons push and pop help text.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsScreen : MonoBehaviour
{
	[SerializeField]
	private Text        _HelpTextField; 
	[SerializeField]
	private Toggle      _BackgroundMusicToggle;
	[SerializeField]
	private Toggle      _TimerFXToggle;
	[SerializeField]
	private Toggle      _ExplosionFXToggle;
	[SerializeField]
	private Toggle      _ShowCurrentsToggle;
	[SerializeField]
	private Toggle		_LongTimersToggle;

	/// <summary>
	/// Buttons that pushed help text, most recent last; Start must run before any push or pop.
	/// </summary>
	private System.Collections.Generic.List<OptionButton> _HelpTextStack;

	private void Start()
	{
		_HelpTextField.text = string.Empty;
		_HelpTextStack = new System.Collections.Generic.List<OptionButton>();
	}

	private void Update()
	{

	}

	public void PushHelpText(OptionButton button, string text)
	{
		_HelpTextStack.Add(button);
		_HelpTextField.text = text;
	}

	public void PopHelpText(OptionButton button)
	{
		int index = _HelpTextStack.IndexOf(button);
		// Only the top button can clear the text; popping any other leaves the list and text
		// unchanged.
		if (index >= 0 && index == _HelpTextStack.Count - 1)
		{
			_HelpTextStack.RemoveAt(index);
			_HelpTextField.text = string.Empty;
		}
	}

	public void Show()
	{
		_BackgroundMusicToggle.isOn = MetaGame.Instance.BackgroundMusic;
		_TimerFXToggle.isOn = MetaGame.Instance.TimerFX;
		_ExplosionFXToggle.isOn = MetaGame.Instance.ExplosionFX;
		_ShowCurrentsToggle.isOn = MetaGame.Instance.ShowCurrents;
		_LongTimersToggle.isOn = MetaGame.Instance.LongTimers;

		GetComponent<Animator>().SetBool("Visible", true);
	}

	public void Hide()
	{
		GetComponent<Animator>().SetBool("Visible", false);
	}
}
