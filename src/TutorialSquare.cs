/*
 * Tutorial highlight square: SetTarget passes a transform to FollowTransform, and Show and Hide
 * toggle the Animator's Visible flag.
 */
using UnityEngine;

public class TutorialSquare : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{

	}
	
	public void SetTarget(Transform target)
	{
		GetComponent<FollowTransform>().SetTarget(target);
	}

	public void Show()
	{
		GetComponent<Animator>().SetBool("Visible", true);
	}

	public void Hide()
	{
		GetComponent<Animator>().SetBool("Visible", false);
	}
}
