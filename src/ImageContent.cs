/*
 * Plays the attached audio each time the object is enabled.
 */
using UnityEngine;

public class ImageContent : MonoBehaviour
{
	private void OnEnable()
	{
		GetComponent<AudioSource>().Play();
	}
}
