/*
 * In each LateUpdate, and in the editor too, this places the object at the screen point given by a
 * UI target's position, Distance units in front of the main camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FollowRectTransform : MonoBehaviour
{
    public RectTransform _Target;
    public RectTransform _Canvas;
    public float Distance;

    public void SetTarget(RectTransform target)
    {
        _Target = target;
    }

    void LateUpdate()
    {
        if (_Target != null && _Canvas != null) {
            Transform trans = GetComponent<Transform>();
            Vector3 screenPos = _Target.position;
            screenPos.z = Distance;
            trans.position = Camera.main.ScreenToWorldPoint(screenPos);
        }
    }
}
