/*
 * Copies DesiredAmbientIntensity into the scene's ambient lighting every frame, in edit mode as
 * well.
 */
using UnityEngine;
 
[ExecuteInEditMode]
public class AmbientIntensityController : MonoBehaviour {
 
  public float DesiredAmbientIntensity;
 
  void Start () {
    
  }
 
  void Update () {
    RenderSettings.ambientIntensity = DesiredAmbientIntensity;
  }
}
