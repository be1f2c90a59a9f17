namespace IxroTec.AI_Toolkit.Pathfinding
{
	public interface IPathfinder<T>
	{
		IGraphConnection<T>[] Pathfind(IGraph<T> zGraph, T zStartNode, T zEndNode, IHeuristic<T> zHeuristic);
	}
}
