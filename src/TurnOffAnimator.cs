/*
 * Hands control from the Animator to the CameraTilt component on the same object.
 */
using UnityEngine;

public class TurnOffAnimator : MonoBehaviour
{
    public void TurnOff()
    {
        GetComponent<Animator>().enabled = false;
        GetComponent<CameraTilt>().enabled = true;
    }
}
