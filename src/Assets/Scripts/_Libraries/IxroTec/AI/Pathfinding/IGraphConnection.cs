namespace IxroTec.AI_Toolkit.Pathfinding
{
	public interface IGraphConnection<T>
	{
		T GetFromNode();
		T GetToNode();
		float GetCost();
	}
}
