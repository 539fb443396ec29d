/*
 * Link that can be cut: after a cut it keeps forwarding but always sends off to its outgoing
 * target. Cuts come from UI Buttons among its children, whose click handlers are installed on the
 * first play-mode Update; a successful cut shakes the camera, fires the cut event and plays a
 * random cutting sound.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

public sealed class Wire : DirectLinkBase {
  [SerializeField][FormerlySerializedAs("Cutable")]
  bool _Cutable;

  public bool Cutable { get { return _Cutable; } set { _Cutable = value; } }
  public bool IsCut { get; private set; }

  [SerializeField]
  AudioClip[] _CuttingSounds;

  [SerializeField]
  UnityEvent _CutEvent;

  /// <summary>
  /// Returns IsCut, so a wire that was already cut returns true, and a wire that cannot be cut
  /// returns false with no effect.
  /// </summary>
  public bool Cut() {
    if( _Cutable && !IsCut ) {
      IsCut = true;
      CameraShakeManager.Instance.CameraShake();

      if( _CutEvent != null ) _CutEvent.Invoke();

      var source = GetComponent<AudioSource>();
      if( source != null && _CuttingSounds.Length > 0 )
        source.PlayOneShot( _CuttingSounds[Random.Range(0, _CuttingSounds.Length)] );
    }

    return IsCut;
  }

  /// <summary>
  /// Writes to Outgoing directly instead of calling the base forwarding, with the cut forcing the
  /// state off.
  /// </summary>
  public override void ProcessInputState( InputState aInputState ) {
    Outgoing.Target.ProcessInputState( new InputState {
      Input = this,
      ConnectorIndex = Outgoing.ConnectorIndex,
      State = aInputState.State && !IsCut
    } );
  }

  bool _EventsSetup;
  void SetupEvents() {
    var buttons = GetComponentsInChildren<Button>();

    foreach (var button in buttons) {
      // A fresh click event replaces any listeners set in the inspector.
      var buttonClickEvent = new Button.ButtonClickedEvent();
      var segmentImage = button.GetComponent<Image>();
      buttonClickEvent.AddListener( () => {
        if( MetaGame.Instance.PlayerCanInteract ) {
          // The clicked segment turns fully transparent whenever Cut returns true, including later
          // clicks on an already cut wire.
          if( Cut() )
            segmentImage.color = new Color(0, 0, 0, 0);
        }
      } );
      button.onClick = buttonClickEvent;
    }
  }

  protected override void Start() {
    base.Start();

    if( Application.isPlaying ) {
    }
  }

  void Update(){
    // The flag makes the setup run only once.
    if(Application.isPlaying && !_EventsSetup)
    {
      _EventsSetup = true;
      SetupEvents();
    }
  }

  void OnMouseDown() {
    if( Input.GetKey("mouse 0") ) {
        print ("Box Clicked!");
    }
  }
}
