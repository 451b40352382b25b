/*
 * Exposes gtMapLib through public classes that take ordinary strings and report errors as
 * exceptions. Each zMapLib call wraps its string arguments in gtString, calls the matching
 * gtMapLib method, and then calls m_check_error, which throws if the call left an error. Maps and
 * icons come back wrapped in zMapData or zIconData, or as null. Progress reported by gtMapLib
 * reaches the OnProgressBegin, OnProgress and OnProgressEnd events through three callback methods
 * that the constructor registers. zPosition and zPoint wrap gtPosition and gtPoint the same way,
 * and zPosition converts degrees to radians.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace MapLibNET
{
	public partial class zIconData
	{

		// Properties 

		// Methods 
		internal zIconData(gtIcon icon)
		{
			// Keeps the gtIcon it is given. zMapLib passes the reference that gtMapLib returned,
			// so from then on the wrapper holds it.
			this.m_gtIcon = icon;
		}

	} // zIconData

	public partial class zPoint
	{

		// Properties 
		public int X
		{
			get
			{
				// Reads and writes go straight through to the wrapped gtPoint.
				return m_gtPoint.GetX();
			}
			set
			{
                m_gtPoint.SetX(value);
			}
		}

		// Methods 
		public zPoint() : base()
		{
            // Each zPoint created this way owns a new gtPoint.
            m_gtPoint = new gtPoint();
		}

	} // zPoint

	public partial class zPosition
	{
		private gtPosition m_gtPosition;

		/// <summary>
		/// Wraps an existing gtPosition instead of creating one.
		/// </summary>
		internal zPosition(gtPosition position)
		{
			this.m_gtPosition = position;
		}

		/// <summary>
		/// Throws the position's error from the last call as "[number] text".
		/// </summary>
		internal void m_check_error()
		{
			m_gtPosition.m_check_err();
		}
		
		// Methods 
		public zPosition() : base()
		{
            this.m_gtPosition = new gtPosition(true);
		}
		
		/// <summary>
		/// The hemisphere string is passed as a gtString alongside the three DMS parts. Any error
		/// from the position is thrown before the method returns.
		/// </summary>
		public void SetLongitudeDMS(double Degrees, double Minutes, double Seconds, string Hemisphere)
		{
			gtString hemisphere;

            hemisphere = new gtString(Hemisphere);
            m_gtPosition.SetLongitudeDMS(Degrees, Minutes, Seconds, hemisphere);
            m_check_error();
		}

		/// <summary>
		/// Same as SetLongitudeDMS, for latitude.
		/// </summary>
		public void SetLatitudeDMS(double Degrees, double Minutes, double Seconds, string Hemisphere)
		{
			gtString hemisphere;

            hemisphere = new gtString(Hemisphere);
            m_gtPosition.SetLatitudeDMS(Degrees, Minutes, Seconds, hemisphere);
            m_check_error();
		}

		// Properties 
		public double Longitude
		{
			set
			{
                // Takes degrees and stores radians: 90 degrees become 90 / 180 * π ≈ 1.5708. These
                // properties are write-only, and each is checked for an error right after the set.
                m_gtPosition.SetLongitudeRads(value / 180.0 * Math.PI);
                m_check_error();
			}
		}
		public double Latitude
		{
			set
			{
                m_gtPosition.SetLatitudeRads(value / 180.0 * Math.PI);
                m_check_error();
			}
		}
		public double Easting
		{
			set
			{
                m_gtPosition.SetEasting(value);
                m_check_error();
			}
		}
		public double Northing
		{
			set
			{
                m_gtPosition.SetNorthing(value);
                m_check_error();
			}
		}
		public string Zone
		{
			set
			{
                gtString zone = new gtString(value);
                m_gtPosition.SetZoneStr(zone);
                m_check_error();
			}
		}
		public short Datum
		{
			set
			{
                m_gtPosition.SetDatum(value);
                m_check_error();
			}
		}
		public short Grid
		{
			set
			{
                m_gtPosition.SetGrid(value);
                m_check_error();
			}
		}

		/// <summary>
		/// Lets other classes in the library reach the wrapped position.
		/// </summary>
		internal gtPosition GetGtPosition()
		{
			return this.m_gtPosition;
		}
		
		internal void SetGtPosition(gtPosition position)
		{
			this.m_gtPosition = position;
		}
	} // zPosition

	public partial class zMapLib
	{
		// Event declarations 
		public event OnProgressBeginEventHandler OnProgressBegin;
		public event OnProgressEventHandler OnProgress;
		public event OnProgressEndEventHandler OnProgressEnd;

		/// <summary>
		/// The wrapped library; every public member of zMapLib goes through it.
		/// </summary>
		private gtMapLib m_gtMapLib;

		/// <summary>
		/// Throws the library's error from the last call as "[number] text".
		/// </summary>
		internal void m_check_error()
		{
			m_gtMapLib.m_check_err();
		}

		// Methods 
		protected void raise_OnProgressBegin(int max, zMapLib mapLib)
		{
			// Each event is raised only when a handler is attached, because invoking a null event
			// would throw.
			if (this.OnProgressBegin != null)
			    this.OnProgressBegin(max, mapLib);
		}
		
		protected void raise_OnProgress(int value)
		{
			if (this.OnProgress != null)
			    this.OnProgress(value);
		}
		
		protected void raise_OnProgressEnd()
		{
			if (this.OnProgressEnd != null)
			    this.OnProgressEnd();
		}
		
		public unsafe zMapLib()
		{
            OnProgressBegin = null;
            OnProgress = null;
            OnProgressEnd = null;
            m_gtMapLib = new gtMapLib();
            // These delegates let gtMapLib's progress hooks forward to this object's events. The
            // delegates also keep a reference to this zMapLib.
            m_gtMapLib.CallbackProgress = new fpOnProgress(this.CallbackProgress);
            m_gtMapLib.CallbackProgressBegin = new fpOnProgressBegin(this.CallbackProgressBegin);
            m_gtMapLib.CallbackProgressEnd = new fpOnProgressEnd(this.CallbackProgressEnd);
		}
		
		/// <summary>
		/// Replaces the current contents with the package at FilePath, decrypted with
		/// EncryptionKey. An empty key opens the package unencrypted.
		/// </summary>
		public void Open(string FilePath, string EncryptionKey)
		{
			gtString path_str = new gtString(FilePath);
			gtString key_str = new gtString(EncryptionKey);
            m_gtMapLib.Open(path_str, false, key_str);
            // The temporary strings are released before m_check_error, because that call may throw
            // and would leave the releases undone.
            if (key_str != null && !(Environment.HasShutdownStarted))
            {
                if (key_str.ReleaseObject() == 0)
                {
                    key_str.__dtor();
                }
            }
            else
            {
                key_str = null;
            }
            if (path_str != null && !(Environment.HasShutdownStarted))
            {
                if (path_str.ReleaseObject() == 0)
                {
                    path_str.__dtor();
                }
            }
            else
            {
                path_str = null;
            }
            m_check_error();
		}
		
		/// <summary>
		/// Opens without a key, replacing the current contents.
		/// </summary>
		public void Open(string FilePath)
		{
			gtString path_str = new gtString(FilePath);
            m_gtMapLib.Open(path_str, false, null);
            if (path_str != null && !(Environment.HasShutdownStarted))
            {
                if (path_str.ReleaseObject() == 0)
                {
                    path_str.__dtor();
                }
            }
            else
            {
                path_str = null;
            }
            m_check_error();
		}
		
		/// <summary>
		/// Writes all maps and icons to FilePath, encrypted when EncryptionKey is not empty.
		/// </summary>
		public void Save(string FilePath, string EncryptionKey)
		{
			gtString path_str = new gtString(FilePath);
			gtString key_str = new gtString(EncryptionKey);
            m_gtMapLib.Save(path_str, key_str);
            if (key_str != null && !(Environment.HasShutdownStarted))
            {
                if (key_str.ReleaseObject() == 0)
                {
                    key_str.__dtor();
                }
            }
            else
            {
                key_str = null;
            }
            if (path_str != null && !(Environment.HasShutdownStarted))
            {
                if (path_str.ReleaseObject() == 0)
                {
                    path_str.__dtor();
                }
            }
            else
            {
                path_str = null;
            }
            m_check_error();
		}
		
		public void Save(string FilePath)
		{
			gtString path_str = new gtString(FilePath);
            m_gtMapLib.Save(path_str, null);
            m_check_error();
		}
		
		/// <summary>
		/// Like Open, but with merge set, so the maps and icons already loaded are kept and the
		/// file's are added.
		/// </summary>
		public void Merge(string FilePath, string EncryptionKey)
		{
			gtString path_str = new gtString(FilePath);
			gtString key_str = new gtString(EncryptionKey);
            m_gtMapLib.Open(path_str, true, key_str);
            if (key_str != null && !(Environment.HasShutdownStarted))
            {
                if (key_str.ReleaseObject() == 0)
                {
                    key_str.__dtor();
                }
            }
            else
            {
                key_str = null;
            }
            if (path_str != null && !(Environment.HasShutdownStarted))
            {
                if (path_str.ReleaseObject() == 0)
                {
                    path_str.__dtor();
                }
            }
            else
            {
                path_str = null;
            }
            m_check_error();
		}
		
		public void Merge(string FilePath)
		{
			gtString path_str= new gtString(FilePath);
            m_gtMapLib.Open(path_str, true, null);
            if (path_str != null && !(Environment.HasShutdownStarted))
            {
                if (path_str.ReleaseObject() == 0)
                {
                    path_str.__dtor();
                }
            }
            else
            {
                path_str = null;
            }
            m_check_error();
		}
		
		/// <summary>
		/// Drops every map and icon in the library.
		/// </summary>
		public void Close()
		{
            m_gtMapLib.Close();
            m_check_error();
		}

		/// <summary>
		/// Width and Height reach gtMap as the segment size, not the image size.
		/// </summary>
		public zMapData NewMapData(string FilePath, string Name, int Width, int Height)
		{
			gtMap map;
			gtString path_str;
			gtString name_str;

			path_str = new gtString(FilePath);
			name_str = new gtString(Name);
			map = m_gtMapLib.NewMap(path_str, name_str, Width, Height);
            // On failure the error is thrown here, before any wrapper is created.
            m_check_error();
            zMapData result;
            if (map != null)
                result = new zMapData(map);
            else
                result = null;
            return result;
		}
		
		public zMapData NewMapData(string FilePath, string Name)
		{
			gtMap map;
			gtString path_str;
			gtString name_str;

			path_str = new gtString(FilePath);
			name_str = new gtString(Name);
			// Uses 256 by 256 segments, matching gtMapLib.NewMap(path, name).
			map = m_gtMapLib.NewMap(path_str, name_str, 256, 256);
            m_check_error();
            zMapData result;
            if (map != null)
                result = new zMapData(map);
            else
                result = null;
            return result;
		}

		public zIconData NewIconData(string FilePath, string Name)
		{
			gtIcon icon;
			gtString path_str;
			gtString name_str;

			path_str = new gtString(FilePath);
			name_str = new gtString(Name);
			icon = m_gtMapLib.NewIcon(path_str, name_str);
            m_check_error();
            zIconData result;
            if (icon != null)
                result = new zIconData(icon);
            else
                result = null;
            return result;
		}
		
		/// <summary>
		/// A null wrapper becomes a null icon, which RemoveIcon ignores. The wrapper itself is not
		/// changed.
		/// </summary>
		public void Delete(zIconData objIconData)
		{
			gtIcon icon = null;

            if (objIconData != null)
                icon = objIconData.GetGtIcon();
            m_gtMapLib.RemoveIcon(icon);
            m_check_error();
		}
		
		public void Delete(zMapData objMapData)
		{
			gtMap map = null;

            if (objMapData != null)
                map = objMapData.GetGtMap();
            m_gtMapLib.RemoveMap(map);
            m_check_error();
		}
		
		/// <summary>
		/// Sets the flag directly, with the same effect as gtMapLib.Cancel. A progress handler can
		/// call it during Open or Save, and the loop stops before the next item.
		/// </summary>
		public void Cancel()
		{
            m_gtMapLib.m_bCancel = true;
            m_check_error();
		}

		/// <summary>
		/// Index counts from 0.
		/// </summary>
		public zMapData GetMapDataByIndex(int Index)
		{
			gtMap map;

			map = m_gtMapLib.GetMapByIndex(Index);
            m_check_error();
            zMapData result;
            if (map != null)
                result = new zMapData(map);
            else
                result = null;
            return result;
		}

		/// <summary>
		/// Returns the first map with that name, or null when there is none. Finding no match is
		/// not an error.
		/// </summary>
		public zMapData GetMapDataByName(string Name)
		{
			gtMap map;
			gtString name;

			name = new gtString(Name);
			map = m_gtMapLib.GetMapByName(name);
            m_check_error();
            zMapData result;
            if (map != null)
                result = new zMapData(map);
            else
                result = null;
            return result;
		}

		public zIconData GetIconDataByIndex(int Index)
		{
			gtIcon icon;

			icon = m_gtMapLib.GetIconByIndex(Index);
            m_check_error();
            zIconData result;
            if (icon != null)
                result = new zIconData(icon);
            else
                result = null;
            return result;
        }

		public zIconData GetIconDataByName(string Name)
		{
			gtIcon icon;
			gtString name;

			name = new gtString(Name);
			icon = m_gtMapLib.GetIconByName(name);
            m_check_error();
            zIconData result;
            if (icon != null)
                result = new zIconData(icon);
            else
                result = null;
            return result;
		}

		public int MapDataCount
		{
			get
			{
                int count = m_gtMapLib.GetMapCount();
                m_check_error();
                return count;
			}
		}
		public int IconDataCount
		{
			get
			{
                int count = m_gtMapLib.GetIconCount();
                m_check_error();
                return count;
			}
		}

		internal gtMapLib GetGtMapLib()
		{
			return this.m_gtMapLib;
		}

		internal void SetGtMapLib(gtMapLib mapLib)
		{
			this.m_gtMapLib = mapLib;
		}

		/// <summary>
		/// The pointer argument is the library's Parent and is ignored; the value goes straight to
		/// OnProgress.
		/// </summary>
		internal unsafe void CallbackProgress(void* dummy, int Value)
		{
			if (this.OnProgress != null)
			    OnProgress(Value);
		}
		
		internal unsafe void CallbackProgressBegin(void* dummy, int Max)
		{
			// Passes this as the source zMapLib, together with the maximum.
			if (this.OnProgressBegin != null)
			    OnProgressBegin(Max, this);
		}
		
		internal unsafe void CallbackProgressEnd(void* dummy)
		{
			if (this.OnProgressEnd != null)
			    OnProgressEnd();
		}

		public void __dummyfinalizer()
		{
			GC.SuppressFinalize(this);
		}
	} // zMapLib

	internal enum CustomDatumGrid {None, CustomDatum = 1, CustomGrid = 2}
} // MapLibNET
