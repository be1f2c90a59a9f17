namespace IxroTec.Core.FileSystem
{
	public class Directory
	{
		private Directory()
		{
		}

		#region Properties

		public string SystemPath { get; private set; }

		#endregion

		#region Static Methods

		public static Directory CreateFromSystemPath(string zPath)
		{
			return new Directory { SystemPath = zPath };
		}

		#endregion
	}
}
