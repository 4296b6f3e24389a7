/*
 * Ping-pongs the object's alpha to 0 over 1 s with iTween, copying the material's alpha onto its
 * UI Image each frame.
 */
using UnityEngine;

public class alphaPulse : MonoBehaviour
{
	void Start()
	{
	iTween.FadeTo(gameObject,
	              iTween.Hash("alpha", 0,
	                          "time", 1,
	                          "loopType", "pingPong"));
	}
	void Update()
	{
		GetComponent<UnityEngine.UI.Image>().color = new Color(255, 255, 255, GetComponent<Renderer>().material.color.a);
	}
}
