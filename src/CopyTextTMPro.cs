using UnityEngine;
using TMPro;

public class CopyTextTMPro : MonoBehaviour
{
	// this is for UI so i can see all text in the same place

	// reference  the text mesh pro UI components
	[SerializeField] TextMeshProUGUI source;
	[SerializeField] TextMeshProUGUI destination;
	
	void Update ()
	{
		// Copied every frame, so the destination always follows the source's current text.
		destination.text = source.text;
	}
}
