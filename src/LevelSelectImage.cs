/*
 * A level thumbnail on the level select screen. Assigning LevelIndex fills in the sprite, name and
 * border from that level and sets the Animator's Visible and SolveState parameters. Pointer enter
 * and exit toggle a highlight and, for playable levels, the button cursor. A click on a playable
 * level starts it through MetaGame. A level is playable when it is defused or is MetaGame's next
 * level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelSelectImage : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
    [SerializeField] private Animator _HighlightImageAnimator;
    [SerializeField] private Text _LevelNameField;
    [SerializeField] private Image _Border;

    Levels.Iterator _LevelIndex;

    public LevelInfo Level {
        get { return _LevelIndex.CurrentLevel; }
    }

    public Levels.Iterator LevelIndex {
        get {
            return _LevelIndex;
        }
        set {
            _LevelIndex = value;
            // Level reads through the new iterator, so the iterator must point at a real level
            // before these lines run.
            GetComponent<Image>().sprite = Level.BoardSprite;
            _LevelNameField.text = Level.SceneName;
            _Border.color = Level.BorderColor;

            GetComponent<Animator>().SetBool("Visible", true);
            // Being the next level overrides defused.
            int solveStateInt = (int)Levels.LevelStats.SolveState.Locked;
            // Completed and Aced map to Solved; Unavailable and any other value leave Locked.
            switch (Level.Stats.CurrentAccess)
            {
                case PersistentLevelInfo.Access.Completed:
                case PersistentLevelInfo.Access.Aced:
                    solveStateInt = (int)Levels.LevelStats.SolveState.Solved;
                    break;
                case PersistentLevelInfo.Access.Unavailable:
                    solveStateInt = (int)Levels.LevelStats.SolveState.Locked;
                    break;
                default:
                    break;
            }
            if (_LevelIndex == MetaGame.Instance.NextLevelIndex)
            {
                solveStateInt = (int)Levels.LevelStats.SolveState.Next;
            }
            GetComponent<Animator>().SetInteger("SolveState", solveStateInt);
        }
    }

    void Start () 
	{
	}
	
	void Update () 
	{
	}

    #region Select Functions

    public void OnPointerEnter(PointerEventData ped)
    {
        _HighlightImageAnimator.SetBool("Visible", true);

        // Uses the same playable test as the click handler, so the button cursor appears only over
        // levels that can be started.
        if (Level.Stats.Defused || LevelIndex == MetaGame.Instance.NextLevelIndex)
        {
            MetaGame.Instance.DisplayButtonCursor();
        }
    }

    public void OnPointerExit(PointerEventData ped)
    {
        _HighlightImageAnimator.SetBool("Visible", false);

        // Uses the same test as the enter handler, so the cursor shown there is taken away here.
        if (Level.Stats.Defused || LevelIndex == MetaGame.Instance.NextLevelIndex)
        {
            MetaGame.Instance.StopDisplayButtonCursor();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (Level.Stats.Defused || LevelIndex == MetaGame.Instance.NextLevelIndex)
        {
            MetaGame.Instance.PlayLevel(_LevelIndex);
        }
    }

    #endregion
}
