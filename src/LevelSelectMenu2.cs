using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Rebuilds its level buttons from MetaGame's level iterator each time it is shown, and can replay
/// newly earned rewards with a scrolling focus.
/// </summary>
public class LevelSelectMenu2 : MonoBehaviour 
{
	[SerializeField] private HorizontalLayoutGroup _Grid;
	[SerializeField] private GameObject _LevelButtonPrefab;
	[SerializeField] private GameObject _LevelGroupPrefab;
	[SerializeField] private GameObject _SectionSeparatorPrefab;
	[SerializeField] private ScrollRect _ScrollRect;
	[SerializeField] private AudioClip _LevelBeatSFX;
	private Coroutine _FocusCoroutine;
	
	// Use this for initialization
	private void Start() 
	{
	}
	
	// Update is called once per frame
	private void Update() 
	{
	}
	
	public void Show()
	{
		// Old buttons are cleared first; Destroy is deferred to the end of the frame, so the old
		// children still sit in the grid while the new ones are added.
		ClearLevelButtons();
		CreateLevelButtons();
		
		// Starts scrolled fully left on every show.
		_ScrollRect.horizontalNormalizedPosition = 0f;

		GetComponent<Animator>().SetBool("Visible", true);
		StartCoroutine(GiveRewardsCr());
	}

	public void Hide()
	{
		ClearLevelButtons();

		GetComponent<Animator>().SetBool("Visible", false);
	}
	
	public void AnimatedScrollTo(float parameter)
	{
		StartCoroutine(AnimatedScrollToCr(parameter));
	}
	
	// Returns value between 0 and 1, the normalized position of the given level.
	private float ComputeLevelNormalizedPosition(int levelIndex)
	{
		float borderOffset = 0.02f;
		// Reads _Levels, so this is only valid after CreateLevelButtons has run and while the
		// index is in range.
		LevelSelectImage level = _Levels[levelIndex];
		
		var levelRegTran = level.GetComponent<RectTransform>();
		// The button's own x is inside its group, so the group's x (three parents up) is added to
		// get a position along the whole grid.
		var levelRectPos = levelRegTran.anchoredPosition.x
		                   + levelRegTran.parent.parent.parent.GetComponent<RectTransform>().anchoredPosition.x;
		var gridWidth = _Grid.GetComponent<RectTransform>().rect.width;
		// Example: a level at x 500 in a grid 2000 wide gives 0.25 + 0.02 = 0.27; results past the
		// ends clamp to 0 or 1.
		return Mathf.Clamp01(levelRectPos / gridWidth  + borderOffset);
	}

	private IEnumerator AnimatedScrollToCr(float parameter)
	{
		// Forces layout so rects and scroll bounds are current before scrolling.
		Canvas.ForceUpdateCanvases();

		// In normalized units per second, so crossing the whole grid takes about ten seconds.
		float speed = 0.1f;

		// Scroll right
		float startScroll = _ScrollRect.horizontalNormalizedPosition;
		float targetScroll = parameter;
		float currentScroll = startScroll;
		// Only ever scrolls right; a target at or left of the current position ends at once.
		while(currentScroll < targetScroll)
		{
			// Scroll right a little bit
			currentScroll += speed * Time.deltaTime;
			_ScrollRect.horizontalNormalizedPosition = currentScroll;

			yield return null;
		}
	}
	
	private void FocusOnLevel(int index)
	{
		// Freshly built buttons have no layout yet, so positions would read as zero without this.
		Canvas.ForceUpdateCanvases();
		
		_ScrollRect.horizontalNormalizedPosition = ComputeLevelNormalizedPosition(index);
	}
	
	private IEnumerator GiveRewardsCr()
	{
		// Find the first level that has a reward
		int firstRewardLevel = _Levels.FindIndex(lvl => lvl.Level.Stats.Rewarded);

		// Exit early because no levels have rewards
		if (firstRewardLevel == -1)
			yield break;

		// Jumps straight to the first rewarded level, then pauses a second before the animations
		// begin.
		FocusOnLevel(firstRewardLevel);
		yield return new WaitForSeconds(1f);

		// Reward levels starting from the first reward level
		for(int index = firstRewardLevel; index < _Levels.Count; index++)
		{
			var levelCmp = _Levels[index];
			if(levelCmp.Level.Stats.Rewarded)
			{
				// Rewards the level with a pretty animation
				Animator animator = levelCmp.GetComponent<Animator>();
				animator.SetBool("Reward", true);
				// The reward animation shows the level as solved, whatever state it was built
				// with.
				animator.SetInteger("SolveState", (int)Levels.LevelStats.SolveState.Solved);
				animator.SetTrigger("TriggerReward");

				// play a sound
				GetComponent<AudioSource>().PlayOneShot(_LevelBeatSFX);

				// focus on the next level
				float newParameter = ComputeLevelNormalizedPosition(index);
				// Only scrolls forward, so later rewards never pull the view back left.
				if (newParameter > _ScrollRect.horizontalNormalizedPosition)
				{
					// Only one scroll runs at a time; the previous one is stopped before the new
					// target starts.
					if(_FocusCoroutine != null)
					{
						StopCoroutine(_FocusCoroutine);
					}
					
					// The handle is kept so the next reward can stop this scroll.
					_FocusCoroutine = StartCoroutine(AnimatedScrollToCr(newParameter));
				}
				
				// Wait a little bit before showing the next reward
				yield return new WaitForSeconds(0.1f);
				
				// make sure the level does not get awarded again
				levelCmp.Level.Stats.Rewarded = false;
			}
		}
	}
	
	public void ClearLevelButtons()
	{
		// Clear old level select buttons
		for(int index = 0; index < _Grid.transform.childCount; index++)
		{
			var groupChild = _Grid.transform.GetChild(index);
			
			// Destroying while counting up is fine here because Destroy does not detach the child
			// this frame, so childCount stays the same through the loop.
			Destroy(groupChild.gameObject);
		}
	}

	private List<LevelGroup> _Groups = null;
	private List<LevelSelectImage> _Levels = null;
	
	public void CreateLevelButtons()
	{
		// Create new level select buttons
		var it = MetaGame.Instance.Levels.GetIterator();
		LevelGroup currentGroup = null;
		
		_Groups = new List<LevelGroup>();
		_Levels = new List<LevelSelectImage>();
		
		while(it.MoveNext())
		{
			// Level 0 starts a new group; a group 0 also starts a new section, so its separator
			// comes before the group.
			if(it.Level == 0)
			{
				if(it.Group == 0)
				{
					var sectionSeparatorGO = Instantiate(_SectionSeparatorPrefab, Vector3.zero, Quaternion.identity, _Grid.transform);
					var sectionSeparator = sectionSeparatorGO.GetComponent<SectionSeparator>();
					sectionSeparator.SectionIterator = it;
				}
				
				var groupGO = Instantiate(_LevelGroupPrefab, Vector3.zero, Quaternion.identity, _Grid.transform);
				var levelGroup = groupGO.GetComponent<LevelGroup>();
				levelGroup.GroupIterator = it;
				
				currentGroup = levelGroup;
				_Groups.Add(levelGroup);
			}
			
			// Relies on the first item having Level 0, otherwise currentGroup is still null here.
			var levelGO = Instantiate(_LevelButtonPrefab, Vector3.zero, Quaternion.identity, currentGroup._LevelGrid);
			var levelImage = levelGO.GetComponent<LevelSelectImage>();
			levelImage.LevelIndex = it;
			
			_Levels.Add(levelImage);
		}
	}
}
