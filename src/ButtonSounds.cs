/*
 * Plays UI sounds for a button through an AudioSource on the same object: one clip when the
 * pointer enters, another when it leaves and a third when it presses. Start caches the AudioSource
 * and Button, so the pointer handlers rely on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class ButtonSounds : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler {

    public AudioClip OnHoverSound; // The audio to play on hover.
    public AudioClip OffHoverSound; // The audio to play off hover.
    public AudioClip ClickSound; // The audio to play on click.

    AudioSource _audioSource;
    Button _button;

    void Start()
    {
        _audioSource = GetComponent<AudioSource>();
        _button = GetComponent<Button>();
    }

    void Update()
    {
    }

    public void OnPointerEnter(PointerEventData ped)
    {
        if (_button.IsInteractable() && OnHoverSound != null) {
            // PlayOneShot lets hover, exit and click clips overlap instead of cutting each other
            // off.
            _audioSource.PlayOneShot(OnHoverSound);
        }
    }

    public void OnPointerExit(PointerEventData ped)
    {
        if (_button.IsInteractable() && OffHoverSound != null) {
            _audioSource.PlayOneShot(OffHoverSound);
        }
    }

    public void OnPointerDown(PointerEventData ped)
    {
        _audioSource.PlayOneShot(ClickSound);
    }
}
