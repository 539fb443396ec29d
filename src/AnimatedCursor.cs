/*
 * Swaps the system cursor while the mouse hovers this object's collider, and cycles through the
 * textures when more than one is set. OnMouseEnter records a start time, and Update reads it to
 * pick the frame. OnMouseExit clears the time and restores the default cursor. All three steps do
 * nothing while MetaGame reports that the player cannot interact.
 */
using UnityEngine;

public class AnimatedCursor : MonoBehaviour {
    [SerializeField] private Texture2D[] _Cursors;
    [SerializeField] private Vector2 _HotSpot = new Vector2(32,16);
    [SerializeField] private float _AnimSpeed = 3f;

    private float _AnimStartTime = 0f;

    void OnMouseEnter()
    {
        if (MetaGame.Instance.PlayerCanInteract)
        {
            if (_Cursors.Length > 0)
            {
                if (_Cursors.Length == 1)
                {
                    // A single texture never animates: a zero start time keeps Update from
                    // switching frames.
                    _AnimStartTime = 0f;
                }
                else
                {
                    // Zero means not animating, so a start time that is already running is kept.
                    if (_AnimStartTime == 0f)
                    {
                        _AnimStartTime = Time.realtimeSinceStartup;
                    }
                }
                Cursor.SetCursor(_Cursors[0], _HotSpot, CursorMode.Auto);
            }
        }
    }

    void OnMouseExit()
    {
        if (MetaGame.Instance.PlayerCanInteract)
        {
            _AnimStartTime = 0f;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }

    void Start () 
    {
    
    }

    void Update () 
    {
        if (MetaGame.Instance.PlayerCanInteract && _AnimStartTime > 0f)
        {
            float elapsed = Time.realtimeSinceStartup - _AnimStartTime;
            // With 4 textures, speed 3 and 0.5 s elapsed, Repeat(1.5, 1) gives 0.5, which is index
            // 2; the whole list plays 3 times a second.
            float aniFrame = Mathf.Repeat(elapsed * _AnimSpeed, 1f);
            var tex = _Cursors[Mathf.FloorToInt(aniFrame * _Cursors.Length)];
            Cursor.SetCursor(tex, _HotSpot, CursorMode.Auto);
        }
    }
}
