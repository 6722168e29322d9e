/*
 * Widens the object's x scale at startup so that art laid out for a 9:16 screen fills wider
 * screens; the height is not changed.
 */
using UnityEngine;

public class FillWidth : MonoBehaviour {

	// Use this for initialization
	void Start () {
		float aspect = 9.0f/16;
		float originHeight = Camera.main.orthographicSize * 200;
		float targetWidth = Camera.main.orthographicSize * aspect * 200;
		
		float wscale = targetWidth / Screen.width;
		float hscale = originHeight / Screen.height;
		float scale = 1;
		// hscale / wscale equals the screen aspect divided by 9/16. For example, 1536x2048 gives
		// 1.333, while taller screens keep a scale of 1.
		if(wscale < hscale) {
			scale = hscale / wscale;
		}
		
		transform.localScale = new Vector3(transform.localScale.x * scale, transform.localScale.y);
	}
}
