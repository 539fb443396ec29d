/*
 * Player settings are stored as JSON under the "Options" key in PlayerPrefs. Load deserializes
 * them or falls back to the constructor's defaults, and each property setter writes the whole
 * object back at once. The BackgroundMusic and ShowCurrents setters then fire their change
 * callbacks, which are NonSerialized and so never written to the JSON.
 */
using UnityEngine;

/// <summary>
/// Contains options for the player, including selections for audio levels.
/// </summary>
[System.Serializable]
public class Options
{
    [System.NonSerialized]
    public OnOptionChanged OnBackgroundMusicChanged;
    [System.NonSerialized]
    public OnOptionChanged OnShowCurrentChanged;

    [SerializeField]
    private bool _BackgroundMusic;
    [SerializeField]
    private bool _TimerFX;
    [SerializeField]
    private bool _ExplosionFX;
    [SerializeField]
    private bool _ShowCurrents;
    [SerializeField]
    private bool _LongTimers;

    public delegate void OnOptionChanged();

    /// <summary>
    /// By default every option is on except LongTimers.
    /// </summary>
    public Options()
    {
        _BackgroundMusic = true;
        _TimerFX = true;
        _ExplosionFX = true;
        _ShowCurrents = true;
        _LongTimers = false;
    }

    public static Options Load()
    {
        string jsonText = PlayerPrefs.GetString("Options", string.Empty);

        Options options = JsonUtility.FromJson<Options>(jsonText);
        // When deserialization gives null, a default instance is used.
        if(options == null) {
            options = new Options();
        }

        return options;
    }

    public static void Save(Options options)
    {
        string jsonText = JsonUtility.ToJson(options);

        PlayerPrefs.SetString("Options", jsonText);
    }

    public bool BackgroundMusic {
        get { return _BackgroundMusic; }
        set {
            _BackgroundMusic = value;
            // The value is saved before the listeners run, so a callback that reads the saved
            // options sees the new value.
            Save(this);
            if (OnBackgroundMusicChanged != null) {
                OnBackgroundMusicChanged();
            }
        }
    }

    public bool TimerFX {
        get { return _TimerFX; }
        set {
            _TimerFX = value;
            Save(this);
        }
    }

    public bool ExplosionFX {
        get { return _ExplosionFX; }
        set {
            _ExplosionFX = value;
            Save(this);
        }
    }

    public bool ShowCurrents {
        get { return _ShowCurrents; }
        set {
            _ShowCurrents = value;
            Save(this);
            if (OnShowCurrentChanged != null) {
                OnShowCurrentChanged();
            }
        }
    }

    public bool LongTimers {
        get { return _LongTimers; }
        set {
            _LongTimers = value;
            Save(this);
        }
    }
}
