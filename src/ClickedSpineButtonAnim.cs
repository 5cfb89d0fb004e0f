/*
 * Gives a Spine button pressed feedback. While a pointer holds it, the button is scaled by
 * scaleFactor and five named skeleton slots are tinted with the pressed colours. On release or
 * exit it returns to its starting scale and normal colours. Awake takes the SkeletonGraphic from
 * the first child, and Starter looks up the slots once the skeleton exists. Each colour change
 * runs as a coroutine that waits for that lookup, so a press before the skeleton is ready is
 * applied once it becomes ready.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Spine.Unity;
using System.Collections;

public class ClickedSpineButtonAnim : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
{
	public float scaleFactor;

	/// <summary>
	/// Captured in Awake and restored on release and exit, so a non-unit authored scale is kept.
	/// </summary>
	Vector3 firstScale;

	public Color normalBackColor;
	public Color normalFrontColor;
	public Color pressedBackColor;
	public Color pressedFrontColor;

	SkeletonGraphic thisSkeletonGraphic;
	bool clicked;

	Spine.Slot playButtonTop;
	Spine.Slot playButtonBside2;
	Spine.Slot playButtonBside;
	Spine.Slot playButtonB1;
	Spine.Slot playButtonB0;

	void Awake()
	{
		thisSkeletonGraphic = transform.GetChild(0).GetComponent<SkeletonGraphic>();

		firstScale = transform.localScale;
	}

	void OnEnable()
	{
		StartCoroutine(Starter());
	}

	IEnumerator Starter()
	{
		// Polls each frame until the child's Skeleton is non-null, because FindSlot cannot be
		// called before then.
		yield return new WaitWhile(() => thisSkeletonGraphic.Skeleton == null);

		playButtonTop = thisSkeletonGraphic.Skeleton.FindSlot("play_button_top");
		playButtonBside2 = thisSkeletonGraphic.Skeleton.FindSlot("play_button_bside2");
		playButtonBside = thisSkeletonGraphic.Skeleton.FindSlot("play_button_bside");
		playButtonB1 = thisSkeletonGraphic.Skeleton.FindSlot("play_button_b1");
		playButtonB0 = thisSkeletonGraphic.Skeleton.FindSlot("play_button_b0");

		// Applies the normal colours as soon as the slots are known, so the button starts
		// unpressed.
		StartCoroutine(SetSlotsColor(false));
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		StartCoroutine(SetSlotsColor(true));

		transform.localScale *= scaleFactor;
		clicked = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		StartCoroutine(SetSlotsColor(false));

		// Clears clicked, so a later pointer enter no longer reapplies the pressed look.
		transform.localScale = firstScale;
		clicked = false;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		StartCoroutine(SetSlotsColor(false));

		transform.localScale = firstScale;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Only a pointer that is still held after leaving gets the pressed look back on re-entry.
		// Exit leaves clicked untouched for this reason.
		if (clicked)
		{
			StartCoroutine(SetSlotsColor(true));

			transform.localScale *= scaleFactor;
		}
	}

	IEnumerator SetSlotsColor(bool pressed)
	{
		// playButtonB0 is assigned last in Starter, so a non-null value means every earlier lookup
		// has already run.
		yield return new WaitWhile(() => playButtonB0 == null);

		if (pressed)
		{
			playButtonTop.SetColor(pressedFrontColor);
			playButtonBside2.SetColor(pressedBackColor);
			playButtonBside.SetColor(pressedBackColor);
			playButtonB1.SetColor(pressedBackColor);
			playButtonB0.SetColor(pressedBackColor);
		}
		else
		{
			playButtonTop.SetColor(normalFrontColor);
			playButtonBside2.SetColor(normalBackColor);
			playButtonBside.SetColor(normalBackColor);
			playButtonB1.SetColor(normalBackColor);
			playButtonB0.SetColor(normalBackColor);
		}
	}
}
