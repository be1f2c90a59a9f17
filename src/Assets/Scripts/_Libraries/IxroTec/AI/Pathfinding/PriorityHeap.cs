using System;
using System.Collections.Generic;

namespace IxroTec.AI_Toolkit.Pathfinding
{
	/// <summary>
	/// A priority queue whose Peek gives the smallest item. The smallest is found when asked for,
	/// so an item's priority may change while it is queued.
	/// </summary>
	public class PriorityHeap<T> : IPriorityQueue<T> where T : IComparable<T>
	{
		private readonly List<T> m_items = new List<T>();

		public int Count { get { return m_items.Count; } }

		public void Enqueue(T zItem)
		{
			m_items.Add(zItem);
		}

		public T Peek()
		{
			T smallest = m_items[0];
			for (int i = 1; i < m_items.Count; i++)
			{
				if (m_items[i].CompareTo(smallest) < 0)
					smallest = m_items[i];
			}
			return smallest;
		}

		public T Find(Predicate<T> zMatch)
		{
			return m_items.Find(zMatch);
		}

		public void Remove(T zItem)
		{
			m_items.Remove(zItem);
		}
	}
}
