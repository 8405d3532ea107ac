/*
 * Displays one bar of a diagram. Init sets its preferred layout height and color, and writes the
 * captions above and below it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiagramElement : MonoBehaviour
{
	[SerializeField] private LayoutElement diagramLayoutElement;
	[SerializeField] private Text topCaptionText;
	[SerializeField] private Image diagramImage;
	[SerializeField] private Text bottomCaptionText;

	public void Init(int height, Color color, string topCaption, string bottomCaption)
	{
		diagramLayoutElement.preferredHeight = height;
		diagramImage.color = color;
		topCaptionText.text = topCaption;
		bottomCaptionText.text = bottomCaption;
	}
}
