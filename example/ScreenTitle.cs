using UnityEngine;

namespace Example
{
    /// <summary>
    /// Marks a screen of the scene for the console: the title that Player.Screen prints over its texts and
    /// buttons while it shows. A screen shows while its object is active and, when it has an Animator, that
    /// Animator's "Visible" is on (as the game's screens are shown and hidden). An empty title marks a part
    /// of the screen above it (e.g. the main menu's buttons), shown and hidden on its own. An opaque screen
    /// (a full-screen menu or the fader) hides the board and the screens drawn before it.
    /// </summary>
    public sealed class ScreenTitle : MonoBehaviour
    {
        public string Title;
        public bool Opaque;

        public bool Visible
        {
            get
            {
                var animator = GetComponent<Animator>();
                return gameObject.activeInHierarchy && (animator == null || animator.GetBool("Visible"));
            }
        }
    }
}
