/*
 * Destroys its own game object LifeSpan seconds after the component starts.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float LifeSpan = 3f;
    void Start()
    {
        Destroy(this.gameObject, LifeSpan);
    }
}
