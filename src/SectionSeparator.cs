/*
 * Setting SectionIterator displays its current section: the title on one line with line breaks
 * turned into spaces, the description in the body, and the description root enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SectionSeparator : MonoBehaviour
{
	[SerializeField]
	private RectTransform _DescriptionRoot;

	[SerializeField]
	private Text _Title;

	[SerializeField]
	private Text _Body;

	private Levels.Iterator _SectionIterator;

	public LevelsSection Section
	{
		get { return _SectionIterator.CurrentSection; }
	}

	public Levels.Iterator SectionIterator
	{
		get { return _SectionIterator; }
		set 
		{ 
			_SectionIterator = value;
			_Title.text = Section.Title.Replace('\n', ' ');
			_Body.text = Section.Description;
			_DescriptionRoot.gameObject.SetActive(true);
		}
	}
}
