/*
 * Draws one colored segment for each level of the current section and rebuilds them whenever
 * MetaGame's current level changes. Earlier levels get the completed color, the current level gets
 * the current color and later levels get the unplayed color. The background bar child is kept
 * across rebuilds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class LevelProgressBar : MonoBehaviour
{
    [SerializeField]
    private Image _BackgroundBar;
    [SerializeField]
    private Image _ProgressBarPrefab;

    [SerializeField]
    private Color _CompletedColor = Color.yellow;
    [SerializeField]
    private Color _CurrentColor = Color.green;
    [SerializeField]
    private Color _UnplayedColor = new Color(0.0f, 0.0f, 0.0f, 0.25f);

    private LevelInfo _currentLevel;

    void Update()
    {
        if (_currentLevel != MetaGame.Instance.CurrentLevel) {
            // Destroy all the progress bars but the background
            for(int i = transform.childCount - 1; i >= 0; --i) {
                Transform child = transform.GetChild(i);
                if (child != _BackgroundBar.transform) {
                    // Each child is detached first so it leaves the hierarchy at once, because
                    // Destroy only takes effect at the end of the frame.
                    child.SetParent(null);
                    Destroy(child.gameObject);
                }
            }

            _currentLevel = MetaGame.Instance.CurrentLevel;
            LevelInfo[] sectionLevels = MetaGame.Instance.CurrentSection.Groups.SelectMany(g => g.Levels).ToArray();
            // If the current level is not in this section, IndexOf returns -1 and every segment
            // gets the unplayed color.
            int currentLevelIndex = System.Array.IndexOf(sectionLevels, _currentLevel);

            for (int i = 0; i < sectionLevels.Length; ++i) {
                Image progressImage = Instantiate(_ProgressBarPrefab);
                progressImage.transform.SetParent(transform, false);

                if (i < currentLevelIndex) {
                    progressImage.color = _CompletedColor;
                }
                else if(i == currentLevelIndex) {
                    progressImage.color = _CurrentColor;
                }
                else {
                    progressImage.color = _UnplayedColor;
                }
            }
        }
    }
}
