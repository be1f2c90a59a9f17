using System;

namespace IxroTec.AI_Toolkit.Pathfinding
{
	public interface IPriorityQueue<T>
	{
		int Count { get; }

		void Enqueue(T zItem);
		T Peek();
		T Find(Predicate<T> zMatch);
		void Remove(T zItem);
	}
}
