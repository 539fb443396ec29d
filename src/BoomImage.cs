/*
 * Fires the Animator's "Boom" trigger once, when the object starts.
 */
using UnityEngine;

public class BoomImage : MonoBehaviour 
{
	void Start ()
	{
        GetComponent<Animator>().SetTrigger("Boom");
	}
	
	void Update () {
	
	}
}
