using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {

    }

    public void Show()
    {
        // This resets a button that would have kept the "Selected" state from the last time we opened the menu
        foreach (Button selectable in GetComponentsInChildren<Button>())
        {
            selectable.gameObject.SetActive(false);
            selectable.gameObject.SetActive(true);
        }

        GetComponent<Animator>().SetBool("Visible", true);
    }

    public void Hide()
    {
		GetComponent<Animator>().SetBool("Visible", false);
	}
}
