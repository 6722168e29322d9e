/*
 * Uses the same 9:16 width fitting as FillWidth, but stretches the RectTransform width
 * (sizeDelta.x) instead of the scale, so the object must carry a RectTransform.
 */
using UnityEngine;

public class FillWidthUI : MonoBehaviour {

	// Use this for initialization
	void Start () {
		float aspect = 9.0f/16;
		float originHeight = Camera.main.orthographicSize * 200;
		float targetWidth = Camera.main.orthographicSize * aspect * 200;
		
		float wscale = targetWidth / Screen.width;
		float hscale = originHeight / Screen.height;
		float scale = 1;
		// For example, on a 1080x1920 screen both ratios match and the scale stays 1.
		if(wscale < hscale)
		{
			scale = hscale / wscale;
		}
		
		RectTransform rectTransform = GetComponent<RectTransform>();
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x * scale, rectTransform.sizeDelta.y);
	}
}
