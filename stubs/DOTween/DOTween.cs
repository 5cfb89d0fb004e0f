// Small working replacement of DOTween (namespace DG.Tweening), not its code: linear tweens of an
// image's alpha and a transform's scale, with delay, loops and sequences, advanced each frame by a
// runner component.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum LoopType { Restart, Yoyo }

	public abstract class Tween
	{
		internal float duration, delay, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		bool started, killed, complete;

		/// <summary>Stops where it is.</summary>
		public void Kill() => killed = true;

		public bool IsPlaying() => !killed && !complete;

		internal void Advance(float deltaTime)
		{
			if (!IsPlaying()) return;
			elapsed += deltaTime;
			float t = elapsed - delay;
			if (t < 0) return;
			if (!started)
			{
				started = true;
				Startup();
			}
			int loop = duration > 0 ? (int)(t / duration) : int.MaxValue;
			if (loops >= 0 && loop >= loops)
			{
				complete = true;
				loop = loops - 1;
			}
			float position = complete ? duration : t - loop * duration;
			Goto(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - position : position);
		}

		// Takes the start values when the tween starts, after its delay.
		internal abstract void Startup();

		internal abstract void Goto(float position);
	}

	public class Tweener : Tween
	{
		readonly Func<Action<float>> setup;
		Action<float> apply;

		internal Tweener(float duration, Func<Action<float>> setup)
		{
			this.duration = duration;
			this.setup = setup;
			DOTween.Add(this);
		}

		internal override void Startup() => apply = setup();
		/// <summary>
		/// Progress is applied unchanged, so every tween here is linear. DOTween itself eases with
		/// OutQuad by default, so values between start and end differ from the library's.
		/// </summary>
		internal override void Goto(float position) => apply(duration > 0 ? position / duration : 1);
	}

	/// <summary>Appended tweens play one after another, joined ones alongside the last appended.</summary>
	public class Sequence : Tween
	{
		readonly List<(Tween tween, float at)> items = new List<(Tween, float)>();
		float lastAt;

		public Sequence Append(Tween tween) => Insert(duration, tween);
		public Sequence Join(Tween tween) => Insert(lastAt, tween);

		Sequence Insert(float at, Tween tween)
		{
			DOTween.tweens.Remove(tween);
			items.Add((tween, at));
			lastAt = at;
			duration = Math.Max(duration, at + tween.duration);
			return this;
		}

		internal override void Startup()
		{
			foreach ((Tween tween, float at) in items) tween.Startup();
		}

		internal override void Goto(float position)
		{
			foreach ((Tween tween, float at) in items) tween.Goto(Math.Clamp(position - at, 0, tween.duration));
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static Runner runner;

		class Runner : MonoBehaviour
		{
			void Update()
			{
				foreach (Tween tween in tweens.ToArray()) tween.Advance(Time.deltaTime);
				tweens.RemoveAll(tween => !tween.IsPlaying());
			}
		}

		internal static void Add(Tween tween)
		{
			if (runner == null)
			{
				tweens.Clear();
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Runner>();
			}
			tweens.Add(tween);
		}

		public static Sequence Sequence()
		{
			Sequence sequence = new Sequence();
			Add(sequence);
			return sequence;
		}
	}

	public static class TweenExtensions
	{
		public static Tweener DOFade(this Image target, float endValue, float duration) => new Tweener(duration, () =>
		{
			float from = target.color.a;
			return t =>
			{
				Color c = target.color;
				c.a = from + (endValue - from) * t;
				target.color = c;
			};
		});

		public static Tweener DOScale(this Transform target, float endValue, float duration) => new Tweener(duration, () =>
		{
			Vector3 from = target.localScale;
			return t => target.localScale = from + (new Vector3(endValue, endValue, endValue) - from) * t;
		});

		/// <summary>-1 loops for ever.</summary>
		public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
		{
			tween.loops = loops;
			tween.loopType = loopType;
			return tween;
		}

		public static T SetDelay<T>(this T tween, float delay) where T : Tween
		{
			tween.delay = delay;
			return tween;
		}
	}
}
