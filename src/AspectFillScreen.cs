/*
 * Enlarges the object once at start when the screen is wider than 9:16, scaling its size and local
 * position by the same factor. Narrower screens keep a factor of 1.
 */
using UnityEngine;

public class AspectFillScreen : MonoBehaviour {

    void Start()
    {
        float heightFitRatio = 0.5625f;
        float screenHeight = Camera.main.orthographicSize * 200;
        float screenWidth = Camera.main.orthographicSize * heightFitRatio * 200;
        float widthRatio = screenWidth / UnityEngine.Screen.width;
        float heightRatio = screenHeight / UnityEngine.Screen.height;
        float coefficient = 1f;

        if (widthRatio < heightRatio)
        {
            // Example: a 3:4 screen gives 0.75 / 0.5625 ≈ 1.33.
            coefficient = heightRatio / widthRatio;
        }

        transform.localScale = new Vector3(transform.localScale.x * coefficient,
            transform.localScale.y * coefficient);
        transform.localPosition = new Vector3(transform.localPosition.x * coefficient,
            transform.localPosition.y * coefficient);
    }

}
