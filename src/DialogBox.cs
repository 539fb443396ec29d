/*
 * Shows text in a fading dialog box for a given time or one based on word count. Say activates the
 * object, places it through MainUI and starts SayCr. SayCr fades the CanvasGroup in over 0.2 s,
 * waits, fades out and deactivates the object. When skipping or a close check is allowed, the wait
 * runs in InteruptibleWaitCr, which polls the check each frame and afterwards removes all of the
 * skip button's listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System;
using System.Collections;

public class DialogBox : MonoBehaviour
{
    [SerializeField] private Text _Text;
    [SerializeField] private Button _SkipButton;
    [SerializeField] private Text _SkipText;

    private float ComputeDuration(string text)
    {
        var matches = Regex.Matches(text, @"[\S]+");
        // Assumes about 150 words a minute with a 3 s floor: 20 words give 8 s, and 5 words give 2
        // s, raised to 3 s.
        return Mathf.Max(3f, matches.Count * 60f / 150f);
    }

    public Coroutine Say(string text, bool canSkip = true, float? duration = null, MainUI.DialogBoxLocation loc = MainUI.DialogBoxLocation.Left, Func<bool> closeMessage = null)
    {
        gameObject.SetActive(true);

        MainUI.Instance.SetRectTransformToLocation(GetComponent<RectTransform>(), loc);

        // The returned Coroutine lets a caller yield until the box has faded out and closed.
        return StartCoroutine(SayCr(text, canSkip: canSkip, duration: duration, closeMessage: closeMessage));
    }

    IEnumerator SayCr(string text, bool canSkip = true, float? duration = null, Func<bool> closeMessage = null)
    {
        _Text.text = text;
        _SkipText.gameObject.SetActive(canSkip);

        var cg = GetComponent<CanvasGroup>();
        float timer = 0;
        float fadeTime = 0.2f;
        while (timer < fadeTime)
        {
            var pct = timer / fadeTime;
            cg.alpha = pct;
            yield return null;
            timer += Time.deltaTime;
        }
        cg.alpha = 1;


        var theDuration = duration.HasValue ? duration.Value : ComputeDuration(text);
        if (canSkip || closeMessage != null)
        {
            bool skip = false;
            if (canSkip)
            {
                // The listener sets a local that the close check below captures;
                // RemoveAllListeners detaches it when the wait ends.
                _SkipButton.onClick.AddListener(delegate()
                {
                    skip = true;
                });
            }

            yield return InteruptibleWait(theDuration, delegate() {
                bool close = false;
                // The skip button and the Space key count only when skipping is allowed;
                // closeMessage is asked only if neither has already closed the box.
                if (canSkip) {
                    close = skip || Input.GetKeyDown(KeyCode.Space);
                }
                if (!close && closeMessage != null) {
                    close = closeMessage();
                }
                return close;
            });
        }
        else
        {
            // With no skip and no close check, the full duration always elapses.
            yield return new WaitForSeconds(theDuration);
        }


        timer = 0;
        while (timer < fadeTime)
        {
            var pct = timer / fadeTime;
            cg.alpha = 1 - pct;
            yield return null;
            timer += Time.deltaTime;
        }
        cg.alpha = 0;

        gameObject.SetActive(false);
    }


    Coroutine InteruptibleWait(float duration, Func<bool> closeMessage)
    {
        return StartCoroutine(InteruptibleWaitCr(duration, closeMessage));
    }

    IEnumerator InteruptibleWaitCr(float duration, Func<bool> closeMessage)
    {
        float timer = 0;
        while (timer < duration && !closeMessage())
        {
            yield return null;
            timer += Time.deltaTime;
        }
        _SkipButton.onClick.RemoveAllListeners();
        yield break;
    }

}
