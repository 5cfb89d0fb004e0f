// Small working replacement of the rest of the CN Controls input package, not its code: the input
// manager that reads registered virtual axes, a drag joystick and a d-pad axis.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
	public static class CnInputManager
	{
		static readonly List<VirtualAxis> axes = new List<VirtualAxis>();

		/// <summary>The registered axis of that name with the largest magnitude; 0 when none.</summary>
		public static float GetAxisRaw(string axisName)
		{
			float value = 0;
			foreach (VirtualAxis axis in axes)
				if (axis.Name == axisName && Math.Abs(axis.Value) > Math.Abs(value)) value = axis.Value;
			return value;
		}

		public static void RegisterVirtualAxis(VirtualAxis axis) => axes.Add(axis);
		public static void UnregisterVirtualAxis(VirtualAxis axis) => axes.Remove(axis);
	}

	/// <summary>The drag's offset from where the pointer went down, over MovementRange, clamped to -1..1.</summary>
	public class SimpleJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
	{
		public float MovementRange = 50f;
		public string HorizontalAxisName = "Horizontal";
		public string VerticalAxisName = "Vertical";
		protected VirtualAxis HorizintalAxis;
		protected VirtualAxis VerticalAxis;
		Vector2 pressedAt;

		void OnEnable()
		{
			HorizintalAxis = HorizintalAxis ?? new VirtualAxis(HorizontalAxisName);
			VerticalAxis = VerticalAxis ?? new VirtualAxis(VerticalAxisName);
			CnInputManager.RegisterVirtualAxis(HorizintalAxis);
			CnInputManager.RegisterVirtualAxis(VerticalAxis);
		}

		void OnDisable()
		{
			CnInputManager.UnregisterVirtualAxis(HorizintalAxis);
			CnInputManager.UnregisterVirtualAxis(VerticalAxis);
		}

		public void OnPointerDown(PointerEventData eventData) => pressedAt = eventData.position;

		public virtual void OnDrag(PointerEventData eventData)
		{
			Vector2 offset = (eventData.position - pressedAt) / MovementRange;
			HorizintalAxis.Value = Math.Clamp(offset.x, -1f, 1f);
			VerticalAxis.Value = Math.Clamp(offset.y, -1f, 1f);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			HorizintalAxis.Value = 0;
			VerticalAxis.Value = 0;
		}
	}

	/// <summary>One direction of a d-pad: pressed, its axis reads AxisMultiplier.</summary>
	public class DpadAxis : MonoBehaviour
	{
		public string AxisName = "Horizontal";
		public float AxisMultiplier = 1f;
		VirtualAxis axis;
		int pointerId = -1;

		public RectTransform RectTransform => GetComponent<RectTransform>();

		void OnEnable()
		{
			axis = axis ?? new VirtualAxis(AxisName);
			CnInputManager.RegisterVirtualAxis(axis);
		}

		void OnDisable() => CnInputManager.UnregisterVirtualAxis(axis);

		public void Press(Vector2 screenPoint, Camera eventCamera, int pointerId)
		{
			axis.Value = AxisMultiplier;
			this.pointerId = pointerId;
		}

		/// <summary>Releases only for the pointer that pressed it.</summary>
		public void TryRelease(int pointerId)
		{
			if (this.pointerId != pointerId) return;
			axis.Value = 0;
			this.pointerId = -1;
		}
	}
}
