/*
 * While enabled, pulses the object's x and y scale up to maxScale and back down to minScale at
 * speed units per second; disabling resets the scale to one.
 */
using UnityEngine;

public class ButtonAnim : MonoBehaviour
{
	private bool isActive;
	private bool isRising;
	public float speed = .2f;
	public float maxScale = 1.1f;
	public float minScale = 1.0f;
	private Vector3 tempScale = Vector3.one;
	// Use this for initialization
	void Start ()
	{
		Vector3 s = transform.localScale;
		// The starting x scale becomes the lower bound, but the pulse itself starts from (1, 1,
		// 1). At speed 0.2, growing from 1.0 to 1.1 takes half a second.
		minScale = s.x;
	}


	void OnEnable ()
	{
		isActive = true;
		isRising = true;
	}

	void OnDisable ()
	{
		isActive = false;
		tempScale = Vector3.one;
		transform.localScale = tempScale;
		isRising = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if (!isActive)
			return;
		if (isRising) {
			if (tempScale.x < maxScale) {
				tempScale.x += Time.deltaTime * speed;
				tempScale.y = tempScale.x;
			} else {
				isRising = false;
			}
		} else {
			if (tempScale.x > minScale) {
				tempScale.x -= Time.deltaTime * speed;
				tempScale.y = tempScale.x;
			} else {
				isRising = true;
			}
		}
		transform.localScale = tempScale;
	}
}
