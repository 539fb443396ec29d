/*
 * Keeps a UI element over a world-space target in each LateUpdate, also in edit mode. It projects
 * the target through the main camera into screen space and then into the canvas's local space.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FollowTransform : MonoBehaviour {
    public Transform _Target;
    public RectTransform _Canvas;

    public void SetTarget(Transform target)
    {
        _Target = target;
    }

    void LateUpdate()
    {
        if(_Target != null && _Canvas != null) {
            RectTransform trans = GetComponent<RectTransform>();
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, _Target.position);

            Vector2 localPos = Vector2.zero;
            // A null camera suits an overlay canvas. If the conversion fails, the element stays
            // where it was.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_Canvas, screenPos, null, out localPos)) {
                trans.anchoredPosition = localPos;
            }
        }
    }
}
