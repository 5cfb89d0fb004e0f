// Stand-in for the Spine runtime (namespaces Spine and Spine.Unity), not its code: no animation is
// drawn. A SkeletonGraphic is built, at its Start, from the slot names it is given in place of the
// skeleton asset.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Slot
	{
		public readonly string name;
		public float r = 1, g = 1, b = 1, a = 1;
		public Slot(string name) { this.name = name; }
	}

	public class Skeleton
	{
		readonly List<Slot> slots = new List<Slot>();

		public Skeleton(IEnumerable<string> slotNames)
		{
			foreach (string name in slotNames) slots.Add(new Slot(name));
		}

		/// <summary>Null for a name it lacks.</summary>
		public Slot FindSlot(string slotName) => slots.Find(s => s.name == slotName);
	}

	public class AnimationState
	{
		public float TimeScale = 1f;
	}
}

namespace Spine.Unity
{
	public class SkeletonGraphic : MonoBehaviour
	{
		/// <summary>Stand-in only: the slots of the skeleton asset.</summary>
		public string[] slotNames = new string[0];

		public Skeleton Skeleton { get; private set; }
		public AnimationState AnimationState { get; private set; }

		void Start()
		{
			Skeleton = new Skeleton(slotNames);
			AnimationState = new AnimationState();
		}
	}

	public static class SkeletonExtensions
	{
		public static void SetColor(this Slot slot, Color color)
		{
			slot.r = color.r; slot.g = color.g; slot.b = color.b; slot.a = color.a;
		}
	}
}
