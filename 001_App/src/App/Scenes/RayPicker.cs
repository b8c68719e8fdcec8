/*
 * Keeps a shared static list of pick targets, asks each one to raycast the same ray, and returns
 * the hits sorted nearest first; TryPick returns only the closest hit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace App.Scenes
{
	public static class RayPicker
	{
		private static readonly List<IRayPicker> _composition = new List<IRayPicker>();

		#region [Public] 메소드.

		public static bool TryPick(Ray ray, out PickResult collided, int length = int.MaxValue)
		{
			// Takes the first element of the distance-sorted array, so the result is the nearest
			// hit; when no target reports a hit the array is empty and collided is left as
			// default.
			var pc = PickAll(ray, length).GetEnumerator();
			if (pc.MoveNext()) {
				collided = pc.Current;
				return true;
			}

			collided = default(PickResult);
			return false;
		}

		public static IEnumerable<PickResult> PickAll(Ray ray, Int32 length = Int32.MaxValue)
		{
			var hit = new List<PickResult>();

			PickResult vCollided;
			// Each registered target contributes at most one hit, and targets run in registration
			// order; a target added twice is asked twice.
			foreach (var picker in _composition)
				if (picker.Raycast(ray, out vCollided, length))
					hit.Add(vCollided);

			var sortedCollection = hit.ToArray();
			// Sorts ascending by Distance, so hits at 2.5 and 0.8 come back as 0.8 then 2.5;
			// Array.Sort is unstable, so the order of equal distances is not fixed.
			Array.Sort(sortedCollection, (left, right) => left.Distance.CompareTo(right.Distance));
			return sortedCollection;
		}

		public static void AddTarget(IRayPicker target)
		{
			_composition.Add(target);
		}

		public static void RemoveTarget(IRayPicker target)
		{
			_composition.Remove(target);
		}

		#endregion
	}
}
