/*
 * Displays one level group. Setting GroupIterator tints the background with the group's color at
 * reduced alpha and, for tutorial groups, lays out the level grid in a single row.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelGroup : MonoBehaviour
{
    public Transform _LevelGrid;
    public Image _Background;

    private Levels.Iterator _GroupIterator;

    public LevelsGroup Group {
        get { return _GroupIterator.CurrentGroup; }
    }

    public Levels.Iterator GroupIterator {
        get { return _GroupIterator; }
        set {
            _GroupIterator = value;

            Color groupBackground = Group.BackgroundColor;
            // 0x40 / 0xFF gives about 0.25 opacity.
            groupBackground.a = (0x40 / (float)0xFF);
            _Background.color = groupBackground;

            if (Group.IsTutorial) {
                 GridLayoutGroup grid = _LevelGrid.GetComponent<GridLayoutGroup>();
                grid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                grid.constraintCount = 1;
            }
        }
    }
}
