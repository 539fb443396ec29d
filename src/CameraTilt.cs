/*
 * Tilts this object toward the mouse. For the first _StartBlendDuration seconds it blends linearly
 * from its starting rotation to the mouse-driven target, then it follows the target every frame
 * for as long as the coroutine runs.
 */
using UnityEngine;
using System.Collections;

public class CameraTilt : MonoBehaviour
{
    [SerializeField] bool _Inverse = false;
    [SerializeField] Vector2 _MaxTiltAngle = new Vector2(10,10);
    [SerializeField] float _StartBlendDuration = 1f;

    IEnumerator Start()
    {

        Vector3 startEuler = this.transform.localEulerAngles;

        float startTime = Time.time;
        while (Time.time < (startTime + _StartBlendDuration))
        {
            var targetEuler = ComputeTargetEuler();
            var percent = (Time.time - startTime) / _StartBlendDuration;
            // DeltaAngle takes the shorter way round, so going from 350° to 10° moves +20° rather
            // than -340°.
            float xDelta = Mathf.DeltaAngle(startEuler.x, targetEuler.x);
            float yDelta = Mathf.DeltaAngle(startEuler.y, targetEuler.y);
            this.transform.localEulerAngles = new Vector3(startEuler.x + xDelta * percent, startEuler.y + yDelta * percent, 0);
            yield return null;
        }

        while (true)
        {
            this.transform.localEulerAngles = ComputeTargetEuler();
            yield return null;
        }
    }

    private Vector3 ComputeTargetEuler()
    {
        Vector2 pos = Input.mousePosition;
        // Maps the mouse to -1..1 on each axis with the screen centre at 0; a mouse on the right
        // edge gives x = 1.
        pos.x = (2 * pos.x / Screen.width) - 1;
        pos.y = (2 * pos.y / Screen.height) - 1;
        if (_Inverse)
        {
            pos *= -1;
        }

        // Vertical mouse offset tilts about x, and horizontal offset tilts about y with its sign
        // flipped; roll is always zero.
        return new Vector3(pos.y * _MaxTiltAngle.y, -pos.x * _MaxTiltAngle.x, 0);
    }
}
