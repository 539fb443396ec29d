using UnityEngine;
using UnityEngine.UI;

public class ReadyMessage : MonoBehaviour
{
	[SerializeField]
	private Text _ReadyMessageText;

	[SerializeField]
	private Button _OkButton;

	public void Show(string message)
	{
		_ReadyMessageText.text = message;
		GetComponent<Animator>().SetBool("Visible", true);
	}
	
	public void Hide()
	{
		_OkButton.onClick.RemoveAllListeners();
		GetComponent<Animator>().SetBool("Visible", false);
	}

	public Coroutine ShowModal(string message)
	{
		return StartCoroutine(ShowModalCr(message));
	}

	/// <summary>
	/// Each call adds its own listener to the OK button; Hide removes it once OK is clicked.
	/// </summary>
	public System.Collections.IEnumerator ShowModalCr(string message)
	{
		_ReadyMessageText.text = message;

		bool ready = false;
		_OkButton.onClick.AddListener(() =>
		{
			ready = true;
		});

		GetComponent<Animator>().SetBool("Visible", true);
		// Polls once per frame until OK is clicked.
		while (!ready) { yield return null; }
		Hide();
	}
}
