using UnityEngine;
using UnityEngine.UI;

public class TutorialBox : MonoBehaviour
{
	[SerializeField]
	private Button _OkButton;

	[SerializeField]
	private Text _TextField;

	[SerializeField]
	private Text _OkTextField;

	[SerializeField]
	private Image _Shadow;

	[SerializeField]
	private Color _DefaultShadowColor;

	private Animator _Animator;

	private void Awake()
	{
		_Animator = GetComponent<Animator>();
	}

	private void Update()
	{
	}

	public Coroutine ShowModal(RectTransform marker, string text, string okText = "Next >>", System.Func<bool> skipCondition = null, System.Action okAction = null, System.Nullable<Color> colorOverride = null)
	{
		return StartCoroutine(ShowModalCr(marker, text, okText, skipCondition, okAction, colorOverride));
	}
	
	/// <summary>
	/// In capture mode nothing is shown and okAction never runs; the coroutine ends at once.
	/// </summary>
	public System.Collections.IEnumerator ShowModalCr(RectTransform marker, string text, string okText, System.Func<bool> skipCondition, System.Action okAction, System.Nullable<Color> colorOverride)
	{
		if (!MetaGame.Instance.CaptureMode)
		{
			transform.position = marker.position;
			_TextField.text = text;
			_OkTextField.text = okText;
			if (colorOverride.HasValue)
			{
				_Shadow.color = colorOverride.Value;
			}
			else
			{
				_Shadow.color = _DefaultShadowColor;
			}

			// block input until we click the ok button
			bool closeMessageBox = false;
			_OkButton.onClick.AddListener(() =>
			{
				closeMessageBox = true;
			});
			_Animator.SetBool("Visible", true);


			// Wait for the ok button to be pressed or a skip condition to be met
			while (!closeMessageBox && (skipCondition == null || !skipCondition()))
			{
				yield return null;
			}

			Hide();

			// Wait just a little bit so that the user doesn't Confirm again that was used to close the tutorial box before we ask for it again
			yield return new WaitForSeconds(0.1f);

			if (okAction != null)
			{
				okAction();
			}
		}
	}

	/// <summary>
	/// Removing listeners stops stale closures from earlier boxes running on the next OK click.
	/// </summary>
	public void Hide()
	{
		_OkButton.onClick.RemoveAllListeners();
		_Animator.SetBool("Visible", false);
	}
}
