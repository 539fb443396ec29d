/*
 * Link that records the state passing through before handing it on through DirectLinkBase. In play
 * mode it animates a child CurrentMesh by scrolling its texture while the state is on and
 * ShowCurrent is set.
 */
using UnityEngine;

public sealed class Trace : DirectLinkBase {
  MeshRenderer _TraceMeshRenderer;
  bool _State;
  bool _ShowCurrent;
  public bool ShowCurrent {
    get { return _ShowCurrent; }
    // Applies visibility at once; while ShowCurrent is off, Update leaves the mesh as it is.
    set {
      if( value != _ShowCurrent ) {
        _ShowCurrent = value;
        if( _TraceMeshRenderer != null )
          _TraceMeshRenderer.gameObject.SetActive( _ShowCurrent && _State );
      }
    }
  }

  [SerializeField]
  float _ScrollSpeed = 1f;
  float _Time;

  protected override void Start() {
    base.Start();

    if( Application.isPlaying ) {
      // The mesh starts hidden; without the child, none of the current visuals run.
      var t = transform.FindChild("CurrentMesh");
      if( t != null ) {
        t.gameObject.SetActive(false);
        _TraceMeshRenderer = t.GetComponent<MeshRenderer>();
      }
    }
  }

  public override void ProcessInputState( InputState aInputState ) {
    _State = aInputState.State;
    base.ProcessInputState( aInputState );
  }

  void Update() {
    if( Application.isPlaying && _ShowCurrent && _TraceMeshRenderer != null ) {
      if( _State ) {
        if( !_TraceMeshRenderer.gameObject.activeSelf )
          _TraceMeshRenderer.gameObject.SetActive( true );

        _Time += Time.deltaTime;
        // The offset moves negative at _ScrollSpeed per second; _Time grows only while current
        // flows, so scrolling resumes where it paused.
        _TraceMeshRenderer.material.mainTextureOffset = new Vector2( 0, _Time * _ScrollSpeed * -1 );
      } else {
        if( _TraceMeshRenderer.gameObject.activeSelf )
          _TraceMeshRenderer.gameObject.SetActive( false );
      }
    }
  }
}
