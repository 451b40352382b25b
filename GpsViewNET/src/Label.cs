/*
 * Label wraps a label object that lives in the native GpsLibCE library and is addressed only by an
 * integer handle. Every property accessor follows the same sequence: throw if the label is
 * disposed, call the matching native export with the handle, then ask the Error object bound to
 * the label's native error handle to raise any pending error. Position, Brush, Pen and TextFont
 * cross the boundary as handles, with 0 meaning none, and getters wrap a non-zero handle in a new
 * managed object. The native label is deleted at most once, from Dispose or from the finalizer.
 */
namespace GpsViewNET
{
	using System;
	using System.Runtime.InteropServices;
	using GpsToolsNET;

	/// <summary>Label object
	/// <para>The map has no direct interface for labels, but they can be added to <see cref="GpsViewNET.MultiBuffer"/>:
	/// <code>
	/// Label label = new Label();
	/// label.Position = new Position(37, 59);
	/// label.OffsetX = 8;
	/// label.OffsetY = 5;
	/// label.Brush = new Brush(BrushStyle.SOLID, 0xFF00FF, 0);
	/// label.Pen = new Pen(PenStyle.SOLID, 6, 0x000000);
	/// label.Text = "... ten thousand years";
	/// multibuffer.AddObject(label);
	/// </code></para></summary>
	public class Label : IDisposable, IDrawObject
	{
		/// <summary>
		/// Becomes true after the first Dispose call. Every accessor checks it through
		/// m_check_disposed and throws ObjectDisposedException rather than touching a deleted
		/// native object.
		/// </summary>
		private bool		m_disposed;
		/// <summary>
		/// Native label handle passed as the first argument of every import. It is set to 0 once
		/// the native label is deleted, and it is internal so other classes in the assembly can
		/// hand it to native calls.
		/// </summary>
		internal int 		m_handle;
		/// <summary>
		/// Wraps the label's native error handle. m_check_err forwards to it after each native
		/// call, and it is set to null on explicit disposal.
		/// </summary>
		private Error		m_error;
		
		
		#region DLL Import
		/// <summary>
		/// Each export takes the label handle first; int values carry either child object handles
		/// or enum values cast to int.
		/// </summary>
		[DllImport("GpsLibCE")]
		private static extern void Label_Delete(int handle);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetErrHandle(int handle);
		
		[DllImport("GpsLibCE")]
		private static extern int Label_GetID(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetID(int handle, int v);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetPosition(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetPosition(int handle, int v);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetHeight(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetHeight(int handle, int v);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetWidth(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetWidth(int handle, int v);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetOffsetX(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetOffsetX(int handle, int v);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetOffsetY(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetOffsetY(int handle, int v);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetBrush(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetBrush(int handle, int v);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetPen(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetPen(int handle, int v);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetAlignX(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetAlignX(int handle, int v);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetAlignY(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetAlignY(int handle, int v);
		/// <summary>
		/// The text comes back as a BSTR through the ref pointer, which the Text getter converts
		/// with Tools.BstrToString.
		/// </summary>
		[DllImport("GpsLibCE")]
		private static extern void Label_GetText(int handle, ref IntPtr v);
		/// <summary>
		/// The string is marshalled as Unicode; the Text setter ignores the int result and relies
		/// on m_check_err instead.
		/// </summary>
		[DllImport("GpsLibCE", CharSet = CharSet.Unicode)]
		private static extern int Label_SetText(int handle, string name);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetTextFont(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetTextFont(int handle, int v);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetTextHAlign(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetTextHAlign(int handle, int v);
		[DllImport("GpsLibCE")]
		private static extern int Label_GetTextVAlign(int handle);
		[DllImport("GpsLibCE")]
		private static extern void Label_SetTextVAlign(int handle, int v);
		#endregion
		
	
		//	Constructor/Destructor
		
		internal Label(int handle)
		{
			m_handle = handle;
			// The error handle is requested with the label handle just stored, so the Error object
			// is tied to this specific native label.
			m_error = new Error(Label_GetErrHandle(m_handle));
		}
		
		~Label()  
		{
			// Reached only if Dispose was never called, so the native label is still deleted;
			// false skips touching other managed objects, which may already be finalized.
			Dispose(false);
		}


		//	Public methods

		/// <summary>Dispose this object</summary>
		public void Dispose()
		{
			Dispose(true);
			// After an explicit dispose the finalizer has nothing left to do, so it is suppressed.
			GC.SuppressFinalize(this);
		}
  
		/// <summary>Dispose this object</summary>
		protected void Dispose(bool disposing)
		{
			// The guard makes a second Dispose a no-op, so Label_Delete never runs twice on the
			// same handle.
			if(!m_disposed)
			{
				// Managed references are released only on the explicit path, following the
				// standard dispose pattern.
				if(disposing)
					m_error = null;
				
				Label_Delete(m_handle);
				m_handle = 0;
			}
			m_disposed = true;
		}


		//	Private methods
		
		private void m_check_disposed()
		{
			if(m_disposed)
				throw new ObjectDisposedException("Label");
		}

		
		//
		//	Properties
		//
		
		/// <summary>Object type</summary>
		public ObjectType ObjectType { get { return ObjectType.DOBJECT_LABEL; } }
		
		/// <summary>Object ID</summary>
		public int			ID
		{ 
			get
			{
				// The disposal check comes before the native call so a deleted handle is never
				// used; the error check comes after the call and before returning, so a native
				// failure throws instead of returning a meaningless value.
				m_check_disposed();
				int result = Label_GetID(m_handle);
				m_check_err();
				return result;
			}
			set
			{
				m_check_disposed();
				Label_SetID(m_handle, value);
				m_check_err();
			}
		}
		
		/// <summary>Position in geographical coordinates of 
		/// anchor point of Label</summary>
		public Position Position									
		{ 
			get
			{
				m_check_disposed();
				int handle = Label_GetPosition(m_handle);
				m_check_err();
				// A 0 handle means the label has no position, and the getter returns null instead
				// of wrapping it.
				if (0 == handle)
					return null;
				return new Position(handle);
			}
			set
			{
				m_check_disposed();
				// Unlike Brush, Pen and TextFont there is no null test here, so value must be
				// non-null or a NullReferenceException is thrown before the native call.
				Label_SetPosition(m_handle, value.Handle);
				m_check_err();
			}
		}
		
		/// <summary>Height of area representing label</summary>
		public int				Height
		{ 
			get
			{
				m_check_disposed();
				int result = Label_GetHeight(m_handle);
				m_check_err();
				return result;
			}
			set
			{
				m_check_disposed();
				Label_SetHeight(m_handle, value);
				m_check_err();
			}
		}
		
		/// <summary>Width of area representing label</summary>
		public int				Width
		{ 
			get
			{
				m_check_disposed();
				int result = Label_GetWidth(m_handle);
				m_check_err();
				return result;
			}
			set
			{
				m_check_disposed();
				Label_SetWidth(m_handle, value);
				m_check_err();
			}
		}
		
		/// <summary>for offses and size as "SetMapSize" works for
		/// Buffer</summary>
		public int			OffsetX
		{ 
			get
			{
				m_check_disposed();
				int result = Label_GetOffsetX(m_handle);
				m_check_err();
				return result;
			}
			set
			{
				m_check_disposed();
				Label_SetOffsetX(m_handle, value);
				m_check_err();
			}
		}
		
		/// <summary>see above</summary>
		public int			OffsetY
		{ 
			get
			{
				m_check_disposed();
				int result = Label_GetOffsetY(m_handle);
				m_check_err();
				return result;
			}
			set
			{
				m_check_disposed();
				Label_SetOffsetY(m_handle, value);
				m_check_err();
			}
		}
		
		/// <summary><see cref="GpsViewNET.Brush"/> used for label area</summary>
		public Brush 				Brush									
		{ 
			get
			{
				m_check_disposed();
				int handle = Label_GetBrush(m_handle);
				m_check_err();
				// Each get builds a new Brush around the returned handle, so two reads give two
				// distinct wrapper objects.
				if (0 == handle)
					return null;
				return new Brush(handle);
			}
			set
			{
				m_check_disposed();
				// A null value passes handle 0 and clears the brush; the same holds for Pen and
				// TextFont.
				Label_SetBrush(m_handle, value != null ? value.m_handle : 0);
				m_check_err();
			}
		}
		
		/// <summary><see cref="GpsViewNET.Pen"/> used for label area</summary>
		public Pen 				Pen																	
		{ 
			get
			{
				m_check_disposed();
				int handle = Label_GetPen(m_handle);
				m_check_err();
				if (0 == handle)
					return null;
				return new Pen(handle);
			}
			set
			{
				m_check_disposed();
				Label_SetPen(m_handle, value != null ? value.m_handle : 0);
				m_check_err();
			}
		}

		/// <summary>Horizontal alignment of label around anchor point</summary>
		public AlignType			AlignX
		{ 
			get
			{
				m_check_disposed();
				int result = Label_GetAlignX(m_handle);
				m_check_err();
				// The int is cast without a range check; 0 through 4 map to ALIGN_CENTER through
				// ALIGN_BOTTOM, and any other value passes through as an unnamed AlignType.
				return (AlignType)result;
			}
			set
			{
				m_check_disposed();
				// The enum travels as its ordinal, e.g. ALIGN_RIGHT is sent as 2.
				Label_SetAlignX(m_handle, (int)value);
				m_check_err();
			}
		}
		
		/// <summary>Vertical alignment of label around anchor point</summary>
		public AlignType			AlignY
		{ 
			get
			{
				m_check_disposed();
				int result = Label_GetAlignY(m_handle);
				m_check_err();
				return (AlignType)result;
			}
			set
			{
				m_check_disposed();
				Label_SetAlignY(m_handle, (int)value);
				m_check_err();
			}
		}

		/// <summary>Text to display for label</summary>
		public string			Text
		{ 
			get
			{
				m_check_disposed();
				// The pointer starts at IntPtr.Zero and is filled by the native call; it is
				// converted to a string before m_check_err runs, so conversion happens even when
				// the call reported an error.
				IntPtr bstr = IntPtr.Zero;
				Label_GetText(m_handle, ref bstr);
				string result = Tools.BstrToString(bstr);
				m_check_err();
				return result;
			}
			set
			{
				m_check_disposed();
				Label_SetText(m_handle, value);
				m_check_err();
			}
		}
		
		/// <summary>TextFont used to display text</summary>
		public TextFont		TextFont
		{ 
			get
			{
				m_check_disposed();
				int handle = Label_GetTextFont(m_handle);
				m_check_err();
				if (0 == handle)
					return null;
				// A 0 handle means no font is set and yields null; otherwise a new TextFont wraps
				// the handle.
				return new TextFont(handle);
			}
			set
			{
				m_check_disposed();
				Label_SetTextFont(m_handle, value != null ? value.m_handle : 0);
				m_check_err();
			}
		}
		
		/// <summary>Horizontal alignment of text within label
		/// </summary>
		public AlignType		TextHAlign
		{ 
			get
			{
				m_check_disposed();
				int result = Label_GetTextHAlign(m_handle);
				m_check_err();
				return (AlignType)result;
			}
			set
			{
				m_check_disposed();
				Label_SetTextHAlign(m_handle, (int)value);
				m_check_err();
			}
		}
		
		/// <summary>Vertical alignment of text within label</summary>
		public AlignType		TextVAlign
		{ 
			get
			{
				m_check_disposed();
				int result = Label_GetTextVAlign(m_handle);
				m_check_err();
				return (AlignType)result;
			}
			set
			{
				m_check_disposed();
				Label_SetTextVAlign(m_handle, (int)value);
				m_check_err();
			}
		}
		
		/// <summary>
		/// After explicit disposal m_error is null, but every accessor calls m_check_disposed
		/// first, so this is not reached on a disposed label.
		/// </summary>
		private void		m_check_err()
		{
			m_error.m_check_err();
		}
	}
}
