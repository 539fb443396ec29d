/*
 * Shows a scrolling credits panel. The text comes from a text asset, and the Animator's Visible
 * flag shows or hides the panel. Show resets the text and scroll position, then starts the scroll
 * coroutine and keeps its handle so Hide can stop it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CreditScreen : MonoBehaviour
{
    [SerializeField]
    private TextAsset _CreditFile;
    [SerializeField]
    private Text _TextField;
    [SerializeField]
    private ScrollRect _ScrollRect;
    [SerializeField]
    private float _ScrollSpeed;

    private Coroutine _ScrollRoutine;

    void Start()
    {
        _TextField.text = _CreditFile.text;
        _ScrollRect.verticalNormalizedPosition = 1.0f;
    }

    void Update()
    {
    }

    IEnumerator AutoScroll()
    {
        _ScrollRect.verticalNormalizedPosition = 1.0f;

        // The text holds at the top for two seconds before scrolling starts.
        yield return new WaitForSeconds(2);

        while (_ScrollRect.verticalNormalizedPosition > 0.0f) {
            // The text moves down by _ScrollSpeed normalized units per second, so at 0.1 a full
            // scroll takes about ten seconds. Clamping to 0 ends the loop.
            float newScrollPos = _ScrollRect.verticalNormalizedPosition - _ScrollSpeed * Time.deltaTime;
            _ScrollRect.verticalNormalizedPosition = Mathf.Clamp01(newScrollPos);
            yield return null;
        }
    }

    public void Show()
    {
        _TextField.text = _CreditFile.text;
        _ScrollRect.verticalNormalizedPosition = 1.0f;

        GetComponent<Animator>().SetBool("Visible", true);

        // A second Show restarts the scroll rather than running two at once.
        if (_ScrollRoutine != null) {
            StopCoroutine(_ScrollRoutine);
        }
        _ScrollRoutine = StartCoroutine(AutoScroll());
    }

    public void Hide()
    {
        GetComponent<Animator>().SetBool("Visible", false);

        if (_ScrollRoutine != null) {
            StopCoroutine(_ScrollRoutine);
            _ScrollRoutine = null;
        }
    }
}
