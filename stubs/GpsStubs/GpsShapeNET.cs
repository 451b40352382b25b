// Stand-in for the GpsShapeNET assembly (not available here): only the members GpsViewNET calls.
namespace GpsShapeNET
{
	/// <summary>A shape object of the native engine, known by its handle.</summary>
	public class Shape
	{
		public int Handle;

		public Shape(int handle)
		{
			Handle = handle;
		}
	}

	/// <summary>A shape file object of the native engine, known by its handle.</summary>
	public class ShapeFile
	{
		public int Handle;

		public ShapeFile(int handle)
		{
			Handle = handle;
		}
	}
}
