/*
 * A joystick that remaps each axis after the base drag handling. It passes the axis magnitude
 * through SensitivityCurve and then restores the sign.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
	public class SensitiveJoystick : SimpleJoystick
	{
		 public AnimationCurve SensitivityCurve = new AnimationCurve(new[] {
			new Keyframe(0f, 0f, 1f, 1f),
			new Keyframe(1f, 1f, 1f, 1f)
		});

		public override void OnDrag (PointerEventData eventData)
		{
			base.OnDrag (eventData);
			var x = HorizintalAxis.Value;
			var y = VerticalAxis.Value;
			var xSign = Mathf.Sign(x);
			var ySign = Mathf.Sign(y);
			// For example, x = -0.5 gives a sign of -1; the curve is evaluated at 0.5 and the
			// result is negated. The default linear curve returns values unchanged.
			HorizintalAxis.Value = xSign*SensitivityCurve.Evaluate(xSign*x);
			VerticalAxis.Value = ySign*SensitivityCurve.Evaluate(ySign*y);
		}
	}
}
