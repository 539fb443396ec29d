using UnityEngine;

public class KeepMusic : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // The music object survives scene loads, so its playback continues across levels.
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
