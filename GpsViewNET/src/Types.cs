namespace GpsViewNET
{
	using System;

	/// <summary><para>Determines how each <see cref="GpsViewNET.Buffer"/> is displayed.</para>
	/// <list type="bullet">
	/// <item>Automatic - buffering is enabled automatically only if there are more than one buffers per view</item>
	/// <item>DoBuffer - buffering is always enabled</item>
	/// <item>DontBuffer - buffering is always disabled</item>
	/// </list></summary>
	public enum BufferMode
	{
		Automatic = 0,
		DoBuffer = 1,
		DontBuffer = 2
	}

	/// <summary>Brush style for filling shapes</summary>
	public enum BrushStyle
	{
		SOLID		= 0
	}

	/// <summary>Pen style for outlining shapes</summary>
	public enum PenStyle
	{
		SOLID		= 0,
		DASH		= 1
	}

	/// <summary>Align types used for labels</summary>
	public enum AlignType
	{
		/// <summary>
		/// Values are implicit, 0 to 4, and Label passes them to the native library as int, so
		/// inserting or reordering members changes what is sent.
		/// </summary>
		ALIGN_CENTER,
		ALIGN_LEFT,
		ALIGN_RIGHT,
		ALIGN_TOP,
		ALIGN_BOTTOM
	}

	/// <summary>Object types</summary>
	public enum ObjectType
	{
		DOBJECT_ICON 			= 1,
		DOBJECT_LINE			= 2,
		DOBJECT_ELLIPSE			= 3,
		DOBJECT_RECTANGLE		= 4,
		/// <summary>
		/// Label.ObjectType returns this value.
		/// </summary>
		DOBJECT_LABEL			= 5,
		DOBJECT_MAP_SHAPE		= 6,
		DOBJECT_MAP_SHAPE_FILE	= 7
	}

	/// <summary>RGB color definitions</summary>
	public struct Color
	{
		public short Red, Green, Blue;		// short = UInt8
	}
}
