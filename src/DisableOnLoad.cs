/*
 * On Awake, deactivates each direct child of this object.
 */
using UnityEngine;

public class DisableOnLoad : MonoBehaviour {

    void Awake () {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
