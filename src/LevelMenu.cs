/*
 * Shows and hides the level menu by setting the Animator's Visible flag. Show also decides whether
 * the fast-forward button is active, and the property exposes that button's RectTransform to other
 * code.
 */
using UnityEngine;

public class LevelMenu : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    [SerializeField]
    private RectTransform _FastForwardButton;

    public RectTransform FastForwardButton {
        get { return _FastForwardButton; }
    }

    public void Show(bool showFastForward)
    {
        _FastForwardButton.gameObject.SetActive(showFastForward);

        GetComponent<Animator>().SetBool("Visible", true);
    }

    public void Hide()
    {
        GetComponent<Animator>().SetBool("Visible", false);
    }
}
