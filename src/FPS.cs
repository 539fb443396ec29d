/*
 * Shows the frame rate in a Text as "instant / average". The instant value comes from the last
 * frame's unscaled delta, and the average is recounted from rendered frames about every half
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FPS : MonoBehaviour {

    const float _avgDuration = 0.5f;

    Text _text;

    float _lastAvgTime;
    int _lastAvgCount;
    int _avgFPS;

	// Use this for initialization
	void Start () {
        _text = GetComponent<Text>();

        _lastAvgTime = Time.unscaledTime;
        _lastAvgCount = Time.renderedFrameCount;
	}
	
	// Update is called once per frame
	void Update () {
        if(Time.unscaledTime - _lastAvgTime > _avgDuration) {
            // For example, 31 frames over 0.52 s give 59.6, which rounds to 60.
            _avgFPS = Mathf.RoundToInt((Time.renderedFrameCount - _lastAvgCount) / (Time.unscaledTime - _lastAvgTime));
            _lastAvgTime = Time.unscaledTime;
            _lastAvgCount = Time.renderedFrameCount;
        }

	    _text.text = Mathf.RoundToInt(1.0f / Time.unscaledDeltaTime) + " / " + _avgFPS;
	}
}
