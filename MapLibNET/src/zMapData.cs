/*
 * Wraps a native map object (gtMap) behind a public API that reads its name and pixel size and
 * sets the mapping between world (longitude/latitude) and device (pixel) coordinates for
 * rectangular and polar projections. Each public member unwraps its zPosition and zPoint arguments
 * into their gt counterparts, forwards the call to the one held gtMap, and then calls
 * m_check_error so that call's error is raised before any result is used. Results come back
 * wrapped again, as a .NET string or a new zPoint. SetGtMap can swap the map, and every later call
 * goes to the new one.
 */
namespace MapLibNET
{
	using System.Windows.Forms;
	/// <summary>
	/// ＭＡＰ情報オブジェクトを操作するクラスです。
	/// </summary>
	public partial class zMapData
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		internal zMapData(gtMap objMap)
		{
			// Nothing here checks objMap for null, so a null map only fails at the first member
			// call.
			m_gtMap = objMap;
		}
		/// <summary>
		/// gtMapにセットします。
		/// </summary>
		/// <param name="objMap">gtMapオブジェクト</param>
		internal void SetGtMap(gtMap objMap)
		{
			m_gtMap = objMap;
		}
		/// <summary>
		/// gtMapを取得します。
		/// </summary>
		/// <returns>gtMapオブジェクト</returns>
		internal gtMap GetGtMap()
		{
			return m_gtMap;
		}
		/// <summary>
		/// ＭＡＰ名を取得します。
		/// </summary>
		/// <returns>ＭＡＰ名</returns>
		public string Name
		{
			get
			{
				gtString objString = m_gtMap.GetName();
				// Checked before NETGetString, so a failed GetName throws instead of converting
				// its result.
				m_check_error();
				return objString.NETGetString();
			}
		}
		/// <summary>
		/// The one map every member forwards to; SetGtMap can replace it.
		/// </summary>
		private gtMap	m_gtMap;
		/// <summary>
		/// Throws the map's error from the last call as "[number] text".
		/// </summary>
		internal void m_check_error()
		{
			// Every forwarding member calls this straight after its gtMap call, so the error
			// reported is that call's.
			m_gtMap.m_check_err();
		}
		/// <summary>
		/// 長方形投影法でのスケールを設定します。
		/// </summary>
		/// <param name="objPosition1">長方形座標１をワールド座標系(経緯度座標)で指定します。</param>
		/// <param name="objPoint1">長方形座標１をデバイス座標系(ピクセル座標)で指定します。</param>
		/// <param name="objPosition2">長方形座標２をワールド座標系(経緯度座標)で指定します。</param>
		/// <param name="objPoint2">長方形座標２をデバイス座標系(ピクセル座標)で指定します。</param>
		/// <param name="objPosition3">長方形座標３をワールド座標系(経緯度座標)で指定します。</param>
		/// <param name="objPoint3">長方形座標３をデバイス座標系(ピクセル座標)で指定します。</param>
		public void SetScale(zPosition objPosition1,zPoint objPoint1,zPosition objPosition2,zPoint objPoint2,
			zPosition objPosition3,zPoint objPoint3)
		{

			// Each local starts as null, so a null zPosition or zPoint argument reaches
			// gtMap.SetScale as null instead of throwing here.
			gtPosition	wPosition1 = null;
			gtPoint		dPoint1 = null;
			gtPosition	wPosition2 = null;
			gtPoint		dPoint2 = null;
			gtPosition	wPosition3 = null;
			gtPoint		dPoint3 = null;

			if(objPoint3 != null)
			{
				dPoint3 = objPoint3.GetGtPoint();
			}
			if(objPosition3 != null)
			{
				wPosition3 = objPosition3.GetGtPosition();
			}
			if(objPoint2 != null)
			{
				dPoint2 = objPoint2.GetGtPoint();
			}
			if(objPosition2 != null)
			{
				wPosition2 = objPosition2.GetGtPosition();
			}
			if(objPoint1 != null)
			{
				dPoint1 = objPoint1.GetGtPoint();
			}
			if(objPosition1 != null)
			{
				wPosition1 = objPosition1.GetGtPosition();
			}


			// Arguments go as three (world, device) pairs; pair i joins objPositionN with
			// objPointN of the same number.
			m_gtMap.SetScale(
				wPosition1,dPoint1,
				wPosition2,dPoint2,
				wPosition3,dPoint3);

			m_check_error();
		}
		/// <summary>
		/// ポーラ投影法でのスケールを設定します。
		/// </summary>
		/// <param name="objPosition1">座標１をワールド座標系(経緯度座標)で指定します。</param>
		/// <param name="objPoint1">座標１をデバイス座標系(ピクセル座標)で指定します。</param>
		/// <param name="objPosition2">座標２をワールド座標系(経緯度座標)で指定します。</param>
		/// <param name="objPoint2">座標２をデバイス座標系(ピクセル座標)で指定します。</param>
		/// <param name="objPosition3">座標３をワールド座標系(経緯度座標)で指定します。</param>
		/// <param name="objPoint3">座標３をデバイス座標系(ピクセル座標)で指定します。</param>
		/// <param name="objPosition4">座標４をワールド座標系(経緯度座標)で指定します。</param>
		/// <param name="objPoint4">座標４をデバイス座標系(ピクセル座標)で指定します。</param>
		public void SetScalePolar(zPosition objPosition1,zPoint objPoint1,zPosition objPosition2,zPoint objPoint2,
			zPosition objPosition3,zPoint objPoint3,zPosition objPosition4,zPoint objPoint4)
		{

			// As in SetScale, a null argument is passed on as null, here across four pairs.
			gtPosition	wPosition1 = null;
			gtPoint		dPoint1 = null;
			gtPosition	wPosition2 = null;
			gtPoint		dPoint2 = null;
			gtPosition	wPosition3 = null;
			gtPoint		dPoint3 = null;
			gtPosition	wPosition4 = null;
			gtPoint		dPoint4 = null;
			
			if(objPoint4 != null)
			{
				dPoint4 = objPoint4.GetGtPoint();
			}
			if(objPosition4 != null)
			{
				wPosition4 = objPosition4.GetGtPosition();
			}
			if(objPoint3 != null)
			{
				dPoint3 = objPoint3.GetGtPoint();
			}
			if(objPosition3 != null)
			{
				wPosition3 = objPosition3.GetGtPosition();
			}
			if(objPoint2 != null)
			{
				dPoint2 = objPoint2.GetGtPoint();
			}
			if(objPosition2 != null)
			{
				wPosition2 = objPosition2.GetGtPosition();
			}
			if(objPoint1 != null)
			{
				dPoint1 = objPoint1.GetGtPoint();
			}
			if(objPosition1 != null)
			{
				wPosition1 = objPosition1.GetGtPosition();
			}


			// Four (world, device) pairs, each position kept with the point of the same number.
			m_gtMap.SetScalePolar(
				wPosition1,dPoint1,
				wPosition2,dPoint2,
				wPosition3,dPoint3,
				wPosition4,dPoint4);

			m_check_error();
		}
		/// <summary>
		/// ＭＡＰのサイズを取得します。
		/// </summary>
		/// <returns>ＭＡＰサイズ(ピクセル)</returns>
		public zPoint Size
		{
			get
			{
				gtPoint tmp = m_gtMap.GetSize();
				// Checked before wrapping, so a failed GetSize throws instead of returning a
				// zPoint.
				m_check_error();
				// Each read of Size builds a new zPoint.
				return	new zPoint(tmp);
			}
		}
	}
}
