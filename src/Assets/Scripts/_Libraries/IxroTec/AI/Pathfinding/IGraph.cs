namespace IxroTec.AI_Toolkit.Pathfinding
{
	public interface IGraph<T>
	{
		IGraphConnection<T>[] GetConnections(T zNode);
	}
}
