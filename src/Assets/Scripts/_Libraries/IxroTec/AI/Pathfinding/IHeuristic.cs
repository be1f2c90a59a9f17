namespace IxroTec.AI_Toolkit.Pathfinding
{
	public interface IHeuristic<T>
	{
		float Estimate(T zNode);
	}
}
