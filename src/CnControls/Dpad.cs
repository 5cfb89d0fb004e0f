/*
 * Forwards pointer presses on a directional pad to each DpadAxis whose rectangle contains the
 * press point. On release it hands the pointer id to every axis's TryRelease.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
	public class Dpad :  MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public DpadAxis[] DpadAxis;

		public Camera CurrentEventCamera
		{
			get;
			set;
		}
		#region IPointerDownHandler implementation

		public void OnPointerDown(PointerEventData eventData)
		{
			// Falls back to the previously stored camera when the event supplies none.
			CurrentEventCamera = eventData.pressEventCamera ?? CurrentEventCamera;
			foreach (var axis in DpadAxis)
			{
				// Axes are tested independently, so a point inside overlapping rectangles presses
				// each of them.
				if(RectTransformUtility.RectangleContainsScreenPoint(axis.RectTransform,eventData.position,CurrentEventCamera))
				{
					axis.Press(eventData.position,CurrentEventCamera,eventData.pointerId);
				}
			}
		}
		#endregion
		#region IPointerUpHandler implementation

		public void OnPointerUp(PointerEventData eventData)
		{
			foreach (var axis in DpadAxis)
			{
				axis.TryRelease(eventData.pointerId);
			}
		}
		#endregion
	}
}
