/*
 * Countdown part with a power input at connector 0 and a clock input at connector 1. Processing
 * input only records both levels; the state machine runs on the circuit's end of tick. Power
 * starts an init coroutine that loads the duration, each tick with power and clock on removes one
 * count, reaching zero latches the output on, and losing power shuts the timer down through a
 * turning-off coroutine. The countdown also drives a text display, beeps that speed up near the
 * end, and a stopped-running event raised from Update when clock pulses stop arriving.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;

using UnityEngine.Events;

public sealed class Timer : PartBase {
  [SerializeField]
  Transform _PowerConnector;
  [SerializeField]
  Transform _InputConnector;
  [SerializeField]
  Transform _OutputConnector;

  [SerializeField]
  TextMesh _TimerText;

  [SerializeField]
  bool _ShortDisplay;

  [SerializeField]
  int _Duration = 30;
  [SerializeField]
  float _NotRunningDelay = 3f;

  /// <summary>
  /// Frame of the last decrement, which allows at most one decrement per rendered frame.
  /// </summary>
  int _LastCountedFrame;
  /// <summary>
  /// Ticks in a row without a clock pulse while counting; reset on every decrement.
  /// </summary>
  int _UnchangedTickCounter;

  [SerializeField]
  AudioClip _InitializationSound;

  [SerializeField]
  int _ShortBeepDuration = 5;
  [SerializeField]
  int _ShortBeepPeriod = 2;
  [SerializeField]
  AudioClip[] _BeepSounds;

  [SerializeField]
  bool _PlayContinuousBeep = true;
  [SerializeField]
  AudioClip _ContinuousBeepSound;

  [SerializeField]
  UnityEvent _StoppedRunningEvent;

  [SerializeField]
  AudioClip _ClickSound;

  private enum TimerState {
    Off,
    Init,
    Counting,
    CountingLastSeconds,
    Finished,
    TurningOff,
  }

  private TimerState _State;

  private int _LastSecondPulseCount;

  private bool _LastIsRunning;
  /// <summary>
  /// Smallest TimeLeft over all Timer objects found, or Int32.MaxValue when none are found.
  /// </summary>
  public static int MinTimerTime {
    get {
      var min = Int32.MaxValue;
      foreach (Timer timer in UnityEngine.Object.FindObjectsOfType(typeof(Timer)))
      {
        if (timer.TimeLeft < min)
        {
          min = timer.TimeLeft;
        }
      }
      return min;
    }
  }

  /// <summary>
  /// A stalled count stops counting as running once the unchanged ticks pass delay times frequency;
  /// with a delay of 3 and a frequency of 10, the 31st tick without a pulse makes it false.
  /// </summary>
  public bool IsRunning {
    get {
      return (_State == TimerState.Init || _State == TimerState.Counting || _State == TimerState.CountingLastSeconds)
        && _UnchangedTickCounter <= _NotRunningDelay * Circuit.Frequency;
    }
  }

  public override Transform[] InputConnectors {
    get { return new[] { _PowerConnector, _InputConnector }; }
  }
  public override Transform[] OutputConnectors {
    get { return new[] { _OutputConnector }; }
  }

  bool _LastPowerState;
  bool _LastClockState;

  private int _TimeLeft;
  public int TimeLeft {
    get { return _TimeLeft; }
    // The setter also updates the text: two digits in short mode, otherwise minutes:seconds, so 75
    // shows 75 or 01:15.
    private set {
      _TimeLeft = value;
      if( _TimerText != null )
        if( _ShortDisplay ) {
          _TimerText.text = _TimeLeft.ToString("D2");
        } else {
          var time = TimeSpan.FromSeconds(_TimeLeft);
          _TimerText.text = time.Minutes.ToString("D2") + ":" + time.Seconds.ToString("D2");
        }
    }
  }
  public override int NumInputs {
    get { return 2; }
  }

  bool _OutputState;
  /// <summary>
  /// Only records the power and clock levels; the output comes from the state machine and is sent
  /// on when the next input is processed.
  /// </summary>
  protected override bool ComputeOutputState() {
    _LastPowerState = LastInputStates.First( ist => ist.ConnectorIndex == 0).State;
    _LastClockState = LastInputStates.First( ist => ist.ConnectorIndex == 1).State;

    return _OutputState;
  }

  /// <summary>
  /// Runs once per circuit tick, using the levels recorded during that tick.
  /// </summary>
  void OnEndOfTick() {
    switch( _State ) {
      case TimerState.Counting:
      case TimerState.CountingLastSeconds:
        if( _LastPowerState ) {
          // A second tick in the same rendered frame neither counts down nor adds to the stall
          // count.
          if( _LastCountedFrame != Time.frameCount ) {
            var wasCountedDown = false;
            if( _LastClockState ) {
              TimeLeft--;
              _LastCountedFrame = Time.frameCount;
              _UnchangedTickCounter = 0;
              wasCountedDown = true;

              // Checked right after the decrement, so a timer at 1 finishes on the next pulse.
              if( TimeLeft == 0 )
                FinishTimer();
            } else {
              // No pulse this tick, which moves the timer toward not running.
              _UnchangedTickCounter++;
            }
            // Beeps only while not stalled, or on the count that finished it.
            if( IsRunning || wasCountedDown ) PlayBeeps( wasCountedDown );
          }
        } else {
          // Losing power while counting stops the timer.
          KillTimer();
        }
        break;
      case TimerState.Off:
      // Power starts a new countdown from Off or TurningOff; ticks in Init state are ignored.
      case TimerState.TurningOff:
        if( _LastPowerState )
          InitTimer();
        break;
      case TimerState.Finished:
        if( !_LastPowerState )
          KillTimer();
        break;
    }
  }

  /// <summary>
  /// Counting plays a random beep on each decrement, gated by CaptureMode and TimerFX, and switches
  /// to last-seconds mode when TimeLeft reaches _ShortBeepDuration. Last-seconds mode counts ticks
  /// rather than decrements, so a period of 2 beeps on every second tick. Finished state starts the
  /// looping beep only on the decrement that finished the timer, which is why the caller lets that
  /// decrement through even though IsRunning is false by then.
  /// </summary>
  private void PlayBeeps(bool aCountedDown) {
    // Play standard beeps
    if( _State == TimerState.Counting ) {
      if( aCountedDown ) {
        var source = GetComponent<AudioSource>();
        var clip = _BeepSounds[UnityEngine.Random.Range(0, _BeepSounds.Length)];
        if( !MetaGame.Instance.CaptureMode && MetaGame.Instance.TimerFX )
          source.PlayOneShot(clip);

        if( TimeLeft == _ShortBeepDuration ) {
          _State = TimerState.CountingLastSeconds;
          _LastSecondPulseCount = 0;
        }
      }
    }
    // Play short-period beeps
    else if( _State == TimerState.CountingLastSeconds ) {
      _LastSecondPulseCount++;
      if( _LastSecondPulseCount == _ShortBeepPeriod ) {
        var source = GetComponent<AudioSource>();
        var clip = _BeepSounds[UnityEngine.Random.Range(0, _BeepSounds.Length)];
        if( !MetaGame.Instance.CaptureMode )
          source.PlayOneShot(clip);

        _LastSecondPulseCount = 0;
      }
    }
    else if( aCountedDown && _State == TimerState.Finished && _PlayContinuousBeep ) {
      var source = GetComponent<AudioSource>();
      source.clip = _ContinuousBeepSound;
      source.loop = true;
      source.Play();
    }
  }

  private void InitTimer() {
    var duration = _Duration;
    // LongTimers multiplies the duration by five, so 30 becomes 150.
    if( MetaGame.Instance.LongTimers )
      duration *= 5;
    _State = TimerState.Init;
    _OutputState = false;
    // The output goes off at once, but counting starts only after the coroutine's half-second
    // delay.
    StartCoroutine( InitTimerCr( duration ) );
  }

  private IEnumerator InitTimerCr( int duration ) {
    TimeLeft = duration;
    GetComponent<AudioSource>().PlayOneShot( _InitializationSound );
    yield return new WaitForSeconds(0.5f);
    GetComponent<Animator>().SetBool("Finished", false);
    GetComponent<Animator>().SetBool("On", true);
    _State = TimerState.Counting;
  }

  /// <summary>
  /// The latched output is sent on with the next processed input, since ComputeOutputState returns
  /// it.
  /// </summary>
  private void FinishTimer() {
    _State = TimerState.Finished;
    _OutputState = true;
    GetComponent<AudioSource>().PlayOneShot( _ClickSound );
    GetComponent<Animator>().SetBool("Finished", true);
  }

  /// <summary>
  /// The output goes off at once, and the state becomes Off after the half-second animation delay.
  /// </summary>
  private void KillTimer() {
    _State = TimerState.TurningOff;
    _OutputState = false;
    StartCoroutine( KillTimerCr() );
  }

  private IEnumerator KillTimerCr() {
    GetComponent<Animator>().SetBool("On", false);
    GetComponent<Animator>().SetBool("Finished", false);
    yield return new WaitForSeconds(0.5f);
    _State = TimerState.Off;
  }

  void OnEnable() {
    if( Application.isPlaying ) {
      Circuit.EndOfTick += OnEndOfTick;
    }
  }

  void OnDisable() {
    if( Application.isPlaying ) {
      Circuit.EndOfTick -= OnEndOfTick;
    }
  }

  protected override void Start() {
    base.Start();

    if( Application.isPlaying ) {
    }
  }

  // "Timer running" event
  private void Update() {
    // Checked only while time remains, so finishing at zero never raises the event; it fires on
    // the change from running to not running.
    if( Application.isPlaying && (TimeLeft > 0) ) {
      var isRunning = IsRunning;
      if( !isRunning && _LastIsRunning && _StoppedRunningEvent != null )
        _StoppedRunningEvent.Invoke();
      _LastIsRunning = isRunning;
    }
  }

  protected override void OnValidate() {
    base.OnValidate();

    // The editor display shows the unscaled duration.
    TimeLeft = _Duration;
  }
}
