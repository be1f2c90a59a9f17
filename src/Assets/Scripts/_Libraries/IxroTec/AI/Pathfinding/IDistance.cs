namespace IxroTec.AI_Toolkit.Pathfinding
{
	public interface IDistance<T>
	{
		float Distance(T zOther);
	}
}
