namespace GpsViewNET
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using GpsToolsNET;
	using GpsShapeNET;

	/// <summary>On draw event listener, retrieves Graphics object
	/// and Map that is beeing drawn.
	/// Will be fired before Overlay object is drawn.</summary>
	public delegate void OnDraw(Map map, Graphics e);

	/// <summary>On draw complete event listener, retrieves Map
	/// that is beeing drawn.
	/// Will be fired after Overlay and control is drawn.</summary>
	public delegate void OnDrawComplete(Map map, EventArgs e);

	/// <summary>Listener for MouseDown event</summary>
	public delegate void OnMouseDown(MouseButtons Button, short Shift,
		Position objPosition, Point objPoint);

	/// <summary>Listener for MouseMove event</summary>
	public delegate void OnMouseMove(MouseButtons Button, short Shift,
		Position objPosition, Point objPoint);

	/// <summary>Listener for MouseUp event</summary>
	public delegate void OnMouseUp(MouseButtons Button, short Shift,
		Position objPosition, Point objPoint);

	/// <summary>Listener for ObjectDown event</summary>
	public delegate void OnObjectDown(MouseButtons Button, short Shift,
		Position objPosition, Point objPoint, IDrawObject objDrawObject);

	/// <summary>Listener for ObjectUp event</summary>
	public delegate void OnObjectUp(MouseButtons Button, short Shift,
		Position objPosition, Point objPoint, IDrawObject objDrawObject);
}
