// Stand-in for the GpsToolsNET assembly (not available here): only the members GpsViewNET calls.
namespace GpsToolsNET
{
	/// <summary>A position object of the native engine, known by its handle.</summary>
	public class Position
	{
		public int Handle;

		public Position(int handle)
		{
			Handle = handle;
		}
	}
}
