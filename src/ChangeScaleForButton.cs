/*
 * Scales a UI element by scaleFactor while a pointer is held on it and resets it to unit scale on
 * release or exit. Because exit leaves clicked set, re-entering while still held applies the scale
 * again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChangeScaleForButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
{
	public float scaleFactor;

	bool clicked;

	public void OnPointerDown(PointerEventData eventData)
	{
		transform.localScale *= scaleFactor;
		clicked = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// This resets to Vector3.one, not to any scale the element had before the press.
		transform.localScale = Vector3.one;
		clicked = false;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		transform.localScale = Vector3.one;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (clicked)
		{
			transform.localScale *= scaleFactor;
		}
	}
}
