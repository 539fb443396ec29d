/*
 * Hands a page address to Application.OpenURL for UI events to call.
 */
using UnityEngine;

public class OpenBrowser : MonoBehaviour
{
	public void OpenBrowserPage(string aPage)
	{
		Application.OpenURL(aPage);
	}
}
