namespace GpsViewNET
{
	/// <summary>public interface for any drawable object
	/// <para>Gets type of concrete object. Example:</para>
	/// <code> 
	///		GpsViewNET.MapShapeFile shpf = new GpsViewNET.MapShapeFile();
	///		GpsViewNET.ObjectType type = shpf.ObjectType;
	/// </code></summary>
	public interface IDrawObject
	{
		/// <summary>
		/// Lets handlers given an IDrawObject, as in OnObjectDown, tell its concrete type.
		/// </summary>
		ObjectType ObjectType { get; }
	}
}
