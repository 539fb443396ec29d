/*
 * Copies the four assigned sprites onto their matching Image slots whenever the component is
 * validated in the editor, keeping icon, text and shadows in step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class MainMenuButton : MonoBehaviour
{
	public Sprite IconShadowSprite;
	public Sprite IconSprite;
	
	public Sprite TextShadowSprite;
	public Sprite TextSprite;
	
	public Image IconShadow;
	public Image Icon;
	
	public Image TextShadow;
	public Image Text;
	
	// Use this for initialization
	private void Start() 
	{
	
	}
	
	// Update is called once per frame
	private void Update() 
	{
	
	}
	
	/// <summary>
	/// Any unassigned Image field makes this throw.
	/// </summary>
	private void OnValidate()
	{
		IconShadow.sprite = IconShadowSprite;
		Icon.sprite = IconSprite;
		
		TextShadow.sprite = TextShadowSprite;
		Text.sprite = TextSprite;
	}
}
