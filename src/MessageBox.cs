using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;

public class MessageBox : MonoBehaviour 
{
	[SerializeField] private Button _OkButton;
	[SerializeField] private Button _CancelButton;
	[SerializeField] private Image _IconField;
	[SerializeField] private Text _TextField;
	[SerializeField] private Text _OkTextField;
	[SerializeField] private Text _CancelTextField;

	[SerializeField] private Sprite _InfoSprite;
	[SerializeField] private Sprite _WarningSprite;
	[SerializeField] private Sprite _ErrorSprite;

	private Animator _Animator;

	public enum MessageType
	{
		Info,
		Warning,
		Error,
	}

	private void Awake()
	{
		_Animator = GetComponent<Animator>();
	}

	// Update is called once per frame
	private void Update () 
	{
	    
	}

	/// <summary>
	/// Shows a modal dialog box
	/// </summary>
	public Coroutine ShowModal(MessageType type,
						string text,
						string okText = "Ok",
						Action okAction = null,
						string cancelText = "Cancel",
						Action cancelAction = null)
	{
		return StartCoroutine(ShowModalCr(type, text, okText, okAction, cancelText, cancelAction));
	}

	/// <summary>
	/// Listeners added here stay until Hide, so a box must not be shown again while one is still
	/// open or both sets would fire.
	/// </summary>
	public IEnumerator ShowModalCr(MessageType type,
						string text,
						string okText,
						Action okAction,
						string cancelText,
						Action cancelAction)
	{
		Sprite sprite = null;
		switch(type)
		{
			case MessageType.Info:
				sprite = _InfoSprite;
				break;
			case MessageType.Warning:
				sprite = _WarningSprite;
				break;
			case MessageType.Error:
				sprite = _ErrorSprite;
				break;
		}

		// A type outside the three cases leaves the icon empty.
		_IconField.sprite = sprite;
		_TextField.text = text;
		_OkTextField.text = okText;
		_CancelTextField.text = cancelText;

		// Have the buttons fire events
		bool closeMessageBox = false;
		Action actionSelected = null;
		_OkButton.onClick.AddListener(delegate
			{
				closeMessageBox = true;
				// The button only records the choice; the action runs after the box has closed.
				actionSelected = okAction;
			});

		// Without a cancel action the cancel button is hidden, so Ok is the only way out.
		if(cancelAction != null)
		{
			_CancelButton.gameObject.SetActive(true);
			_CancelButton.onClick.AddListener(delegate
				{
					closeMessageBox = true;
					actionSelected = cancelAction;
				});
		}
		else
		{
			_CancelButton.gameObject.SetActive(false);
		}

		// Show dialog
		_Animator.SetBool("Visible", true);

		// Wait for the mouse to select any button
		while(!closeMessageBox)
		{
			yield return null;
		}

		// Will clear events on buttons and hides the dialog box
		Hide();

		// Wait for a a bit so the window closing anim will play
		yield return new WaitForSeconds(0.1f);

		// Now execute the action that was selected
        if (null != actionSelected)
        {
            actionSelected();
        }
	}

	/// <summary>
	/// Also removes the listeners set up in ShowModalCr.
	/// </summary>
	public void Hide()
	{
		// Remove listeners for the buttons
		_OkButton.onClick.RemoveAllListeners();
		_CancelButton.onClick.RemoveAllListeners();

		// Hides the dialog box
		_Animator.SetBool("Visible", false);
	}
}
