/*
 * Lets an object with a 2D collider follow the pointer while held, then glide back to its starting
 * position over 0.2 seconds on release.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(BoxCollider2D))]
public class Drag : MonoBehaviour
{
	private Vector3 offset;
	private Vector3 originPosition;
	private bool draggingMode = false;
	private Tween returnTween;


	void OnMouseDown()
	{
		if (draggingMode)
			return;

		draggingMode = true;
		// A glide back that is still running ends at the origin first, so the origin stays put.
		if (returnTween != null)
			returnTween.Kill(true);
		originPosition = transform.position;
		Vector3 mousePosition = Input.mousePosition;
		// The offset keeps the grab point under the pointer. When OnMouseDrag adds it back, the
		// object also keeps its own z.
		offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, 0));
	}

	void OnMouseDrag()
	{
		Vector3 mousePosition = Input.mousePosition;
		Vector3 screenPosition = new Vector3(mousePosition.x, mousePosition.y, 0);
		Vector3 newPosition = Camera.main.ScreenToWorldPoint(screenPosition) + offset;
		transform.position = newPosition;	
	}

	void OnMouseUp()
	{
		returnTween = transform.DOMove(originPosition, 0.2f);
		draggingMode = false;
	}



}
