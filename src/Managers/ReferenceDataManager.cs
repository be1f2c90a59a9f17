using UnityEngine;

namespace Managers
{
	// Keeps a reference to scriptable objects or other very generic prefabs
	// on a ScriptableObject
	// that is easily accessible without using Addressables or ResourceLoader for example
	internal class ReferenceDataManager : ScriptableObject
	{
		#region Properties

		/// <summary>
		/// Read-only view of the serialized field, so callers cannot replace the prefab at runtime.
		/// </summary>
		public SpeedwayGameManager SpeedwayGameManagerPrefab => speedwayGameManagerPrefab;

		#endregion

		#region Internal Fields

		// Avoid putting dependencies in the data manager using prefabs if possible
		// Create an interface or delegate in an upper project when dependency is needed
		[SerializeField] private SpeedwayGameManager speedwayGameManagerPrefab;

		#endregion
	}
}
