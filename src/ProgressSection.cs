/*
 * One entry in the section progress menu. SetFromSection stores a LevelsSection and shows its
 * board, title and description. SetState needs that section: it sets the Animator's State integer,
 * the defused/total count and the start button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressSection : MonoBehaviour
{
	[SerializeField]
	private Image _Board;
	
	[SerializeField]
	private Text _Title;
	
	[SerializeField]
	private Text _Description;

	[SerializeField]
	private Button _StartButton;

	[SerializeField]
	private Text _StartButtonText; 

	[SerializeField]
	private Text _PercentComplete; 
	
	[SerializeField]
	private AudioClip _CheckMarkAudioClip;

	private LevelsSection _Section;

	/// <summary>
	/// Values 0, 1 and 2 go to the Animator's State parameter.
	/// </summary>
	public enum State
	{
		Unplayed,
		Current,
		Completed
	};

	/// <summary>
	/// True once DefusedLevelCount reaches LevelCount, for example 3 of 3.
	/// </summary>
	public bool AreAllBoardsDefused
	{
		get
		{
			return _Section.DefusedLevelCount >= _Section.LevelCount;
		}
	}
	
	private void Start()
	{

	}

	private void Update()
	{
		
	}
	
	public void SetFromSection(LevelsSection info)
	{
		_Section = info;
		_Board.sprite = info.Board;
		_Title.text = info.Title;
		_Description.text = info.Description;
	}
	
	public void SetState(State newState)
	{
		Animator animator = GetComponent<Animator>();
		animator.SetInteger("State", (int)newState);

		string progressText = _Section.DefusedLevelCount + "/" + _Section.LevelCount;
		_PercentComplete.text = progressText;

		switch (newState)
		{
		case State.Unplayed:
			_StartButton.gameObject.SetActive(false);
			break;

		case State.Current:
			// Only the current section with boards left shows the button: labelled Start Section
			// when none are defused, otherwise for example Continue Section (2/5); a click plays
			// MetaGame's current level.
			if (!AreAllBoardsDefused)
			{
				if (_Section.DefusedLevelCount == 0)
				{
					_StartButton.gameObject.SetActive(true);
					_StartButtonText.text = "Start Section";
					_StartButton.onClick.AddListener(() => { MetaGame.Instance.PlayCurrentLevel(); });
				}
				else if (_Section.DefusedLevelCount == _Section.LevelCount)
				{
					_StartButton.gameObject.SetActive(false);
				}
				else
				{
					_StartButton.gameObject.SetActive(true);
					_StartButtonText.text = "Continue Section (" + progressText + ")";
					_StartButton.onClick.AddListener(() => { MetaGame.Instance.PlayCurrentLevel(); });
				}
			}
			else
			{
				_StartButton.gameObject.SetActive(false); 
			}
			break;

		case State.Completed:
			_StartButton.gameObject.SetActive(false);

			break;
		}
	}
	
	public void PlayClip()
	{
		GetComponent<AudioSource>().PlayOneShot(_CheckMarkAudioClip);
	}
}
