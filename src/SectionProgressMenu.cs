/*
 * Section progress menu: Show rebuilds one ProgressSection per LevelsSection from MetaGame's
 * levels, then marks sections before currentSection Completed, that one Current and the later ones
 * Unplayed. It also sets up the main menu button and plays a sound. End relabels that button
 * Continue, leading to the end-of-demo screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class SectionProgressMenu : MonoBehaviour
{
	[SerializeField]
	private ProgressSection _SectionPrefab;
	
	[SerializeField]
	private RectTransform _SectionsRoot;
	
	[SerializeField]
	private AudioClip _ShowAudioClip;
	
	[SerializeField]
	private AudioClip _HideAudioClip;

	[SerializeField]
	private Text _Title;

	[SerializeField]
	private Button _MainMenuButton;

	[SerializeField]
	private Text _MainMenuButtonText;

	private System.Collections.Generic.List<ProgressSection> _Sections;
	
	private void Start()
	{
		
	}
	
	private void Update()
	{
		
	}
	
	public void Show(int currentSection)
	{
		ClearLevelButtons();
		CreateLevelButtons();

		GetComponent<Animator>().SetBool("Visible", true);

		for (int i = 0; i < currentSection && i < _Sections.Count; ++i)
		{
			_Sections[i].SetState(ProgressSection.State.Completed);
		}
		if (currentSection < _Sections.Count)
		{
			_Sections[currentSection].SetState(ProgressSection.State.Current);
			for (int i = currentSection + 1; i < _Sections.Count; ++i)
			{
				_Sections[i].SetState(ProgressSection.State.Unplayed);
			}
		}

		// A currentSection past the last index means every section was marked Completed, so the
		// title changes.
		if (currentSection >= _Sections.Count)
		{
			_Title.text = "You've finished the game!\nYou can play again any level of your choice from the main menu.";
		}

		_MainMenuButtonText.text = "Main Menu";
		// Clearing first leaves one action on the button however often Show or End runs.
		_MainMenuButton.onClick.RemoveAllListeners();
		_MainMenuButton.onClick.AddListener( () =>
		{
			MetaGame.Instance.GoToMainMenu();
		});

		GetComponent<AudioSource>().PlayOneShot(_ShowAudioClip);
	}
	
	public void Hide()
	{
		// The hide sound plays only if the menu was visible.
		if (GetComponent<Animator>().GetBool("Visible"))
		{
			GetComponent<Animator>().SetBool("Visible", false);
			GetComponent<AudioSource>().PlayOneShot(_HideAudioClip);
		}
	}

	public void End()
	{
		_MainMenuButtonText.text = "Continue";
		_MainMenuButton.onClick.RemoveAllListeners();
		_MainMenuButton.onClick.AddListener( () =>
		{
			MetaGame.Instance.DisplayEndOfDemo();
		});
	}

	public void ClearLevelButtons()
	{
		if (_Sections != null)
		{
			foreach (ProgressSection section in _Sections)
			{
				Destroy(section.gameObject);
			}
			_Sections.Clear();
		}
	}

	public void CreateLevelButtons()
	{
		_Sections = new System.Collections.Generic.List<ProgressSection>();
		foreach (LevelsSection section in MetaGame.Instance.Levels.Sections)
		{
			ProgressSection progress = Instantiate(_SectionPrefab, Vector3.zero, Quaternion.identity,  _SectionsRoot);

			progress.SetFromSection(section);
			_Sections.Add(progress);
		}
	}


	/// <summary>
	/// Indexes _Sections directly, so CreateLevelButtons must have run and currentSection must be
	/// in range.
	/// </summary>
	public System.Collections.IEnumerator UpdateSection(int currentSection, ProgressSection.State state)
	{
		_Sections[currentSection].SetState(state);

		yield return null;
	}
}
