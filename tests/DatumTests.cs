/*
 * Builds positions through zPosition, reaches the internal gtPosition with GetGtPosition, and
 * checks grid coordinates, datum shifts, DMS entry and refused values against fixed reference
 * figures. Wgs84 and Grid only assemble inputs. RoundTrip checks one custom grid in both
 * directions: from latitude/longitude to easting/northing, and back.
 */
using System;
using MapLibNET;
using Xunit;

namespace Tests
{
	/// <summary>
	/// MapLibNET positions, datums and grids (gtDatumCalc). Reference figures come from
	/// PROJ's cs2cs with the same published parameters.
	/// </summary>
	public class DatumTests
	{
		/// <summary>
		/// Grid 0 is used where a custom grid or a datum shift follows, and grid 1 is used for the
		/// UTM checks that read a zone.
		/// </summary>
		static zPosition Wgs84(double lat, double lon, short grid)
		{
			zPosition p = new zPosition();
			p.Datum = 1;
			p.Grid = grid;
			p.Latitude = lat;
			p.Longitude = lon;
			return p;
		}

		/// <summary>A grid with the algorithm (1 Lambert, 3 transverse Mercator) on datum datum.</summary>
		static gtCustomGrid Grid(int algorithm, short datum, double lat0, double lon0, double sp1, double sp2, double k0, double fe, double fn)
		{
			gtCustomGrid g = new gtCustomGrid();
			g.SetAlgorithm(algorithm);
			g.SetDatumInx(datum);
			g.SetLatitudeOfOriginDecDeg(lat0);
			g.SetLongitudeOfOriginDecDeg(lon0);
			g.SetLatitudeSP1DecDeg(sp1);
			g.SetLatitudeSP2DecDeg(sp2);
			g.SetScaleFactor(k0);
			g.SetFalseEasting(fe);
			g.SetFalseNorthing(fn);
			return g;
		}

		/// <summary>Easting/northing of lat/lon in grid, and back from them to lat/lon.</summary>
		static void RoundTrip(gtCustomGrid grid, double lat, double lon, double e, double n)
		{
			// Projected values are compared within 0.01 grid units, and recovered angles within
			// 1e-7 degrees.
			gtPosition p = Wgs84(lat, lon, 0).GetGtPosition();
			p.SetCustomGrid(grid);
			Assert.Equal(e, p.GetEasting(), 0.01);
			Assert.Equal(n, p.GetNorthing(), 0.01);
			// q never gets a latitude or longitude, so the asserted ones can only come from
			// inverting e and n through the grid.
			gtPosition q = new zPosition().GetGtPosition();
			q.SetCustomGrid(grid);
			q.SetEasting(e);
			q.SetNorthing(n);
			Assert.Equal(lat, q.GetLatitudeDecDeg(), 1e-7);
			Assert.Equal(lon, q.GetLongitudeDecDeg(), 1e-7);
		}

		[Fact]
		public void Utm_FromAndToLatLon()
		{
			gtPosition london = Wgs84(51.5072, -0.1275, 1).GetGtPosition();
			Assert.Equal(699337.9222, london.GetEasting(), 0.01);
			Assert.Equal(5710142.3391, london.GetNorthing(), 0.01);
			Assert.Equal(30, london.GetZoneStr().ToInt());
			// South of the equator the northing counts from 10 000 km.
			gtPosition sydney = Wgs84(-33.8688, 151.2093, 1).GetGtPosition();
			Assert.Equal(6250948.3454, sydney.GetNorthing(), 0.01);

			// Only grid, zone and grid coordinates are set here. The zone "30" carries no band
			// letter, yet the result still comes back as 51.5072 north.
			zPosition back = new zPosition();
			back.Grid = 1;
			back.Zone = "30";
			back.Easting = 699337.9222;
			back.Northing = 5710142.3391;
			Assert.Equal(51.5072, back.GetGtPosition().GetLatitudeDecDeg(), 1e-7);
			Assert.Equal(-0.1275, back.GetGtPosition().GetLongitudeDecDeg(), 1e-7);

			// The zone's latitude band carries the hemisphere back.
			zPosition south = new zPosition();
			south.Grid = 1;
			south.Zone = sydney.GetZoneStr().TString();
			south.Easting = sydney.GetEasting();
			south.Northing = sydney.GetNorthing();
			Assert.Equal("56H", sydney.GetZoneStr().TString());
			Assert.Equal(-33.8688, south.GetGtPosition().GetLatitudeDecDeg(), 1e-7);

			// A position moved into the next zone compares by its new zone.
			zPosition moved = Wgs84(51.5072, -0.1275, 1);
			Assert.Equal(30, moved.GetGtPosition().GetZoneStr().ToInt());
			// Comparing with a position built fresh at 3.0 shows that the zone is worked out again
			// from the new longitude, not kept from the first computation.
			moved.Longitude = 3.0;
			Assert.True(moved.GetGtPosition().IsSameGrid(Wgs84(51.5072, 3.0, 1).GetGtPosition()));
		}

		[Fact]
		public void MakeSameDatum_ShiftsWgs84ToOsgb36()
		{
			gtPosition p = Wgs84(51.5072, -0.1275, 0).GetGtPosition();
			zPosition osgb = new zPosition();
			osgb.Datum = 3;
			// osgb has no coordinates, so only its datum matters. p is converted in place: 51.5072
			// becomes 51.506689563, a shift of about 0.0005 degrees.
			p.MakeSameDatum(osgb.GetGtPosition());
			Assert.Equal(3, p.GetDatum());
			Assert.Equal(51.506689563, p.GetLatitudeDecDeg(), 1e-6);
			Assert.Equal(-0.125893498, p.GetLongitudeDecDeg(), 1e-6);
		}

		[Fact]
		public void CustomGrids_RoundTrip()
		{
			// Lambert 93 on ETRS 89, and the British National Grid (OSGB 36, so WGS 84 is shifted first).
			RoundTrip(Grid(1, 2, 46.5, 3.0, 49.0, 44.0, 1.0, 700000.0, 6600000.0), 48.8566, 2.3522, 652469.0227, 6862035.2594);
			// Grid datum 3 differs from the position's datum 1. Paris (48.8566, 2.3522) in the
			// line above maps to 652469.0227 E, 6862035.2594 N.
			RoundTrip(Grid(3, 3, 49.0, -2.0, 0.0, 0.0, 0.9996012717, 400000.0, -100000.0), 51.5072, -0.1275, 530050.1345, 180358.3862);
		}

		[Fact]
		public void Dms_HemisphereSetsSign()
		{
			zPosition p = new zPosition();
			// 33 + 52/60 + 7.68/3600 = 33 + 0.8666667 + 0.0021333 = 33.8688, and 151 + 12/60 +
			// 33.48/3600 = 151.2093. "S" and "W" make both negative.
			p.SetLatitudeDMS(33, 52, 7.68, "S");
			p.SetLongitudeDMS(151, 12, 33.48, "W");
			Assert.Equal(-33.8688, p.GetGtPosition().GetLatitudeDecDeg(), 1e-9);
			Assert.Equal(-151.2093, p.GetGtPosition().GetLongitudeDecDeg(), 1e-9);
			// Setting the same figures again with "N" and "E" gives positive values, so the sign
			// comes from the letter and not from the value already held.
			p.SetLatitudeDMS(33, 52, 7.68, "N");
			p.SetLongitudeDMS(151, 12, 33.48, "E");
			Assert.Equal(33.8688, p.GetGtPosition().GetLatitudeDecDeg(), 1e-9);
			Assert.Equal(151.2093, p.GetGtPosition().GetLongitudeDecDeg(), 1e-9);
		}

		[Fact]
		public void BadValues_ThrowTheLibrarysError()
		{
			zPosition p = Wgs84(10.0, 10.0, 1);
			// Errors arrive as plain Exception, with a bracketed number before the text.
			Assert.Contains("[10003] Invalid latitude", Assert.Throws<Exception>(() => p.Latitude = 90.5).Message);
			// 90° 0' 1" is one second past the pole, and it is refused whatever the hemisphere
			// letter.
			Assert.Throws<Exception>(() => p.SetLatitudeDMS(90, 0, 1, "S"));
			Assert.Contains("Invalid zone", Assert.Throws<Exception>(() => p.Zone = "61").Message);
			Assert.Contains("Unknown grid", Assert.Throws<Exception>(() => p.Grid = 30).Message);
			Assert.Contains("Unknown datum", Assert.Throws<Exception>(() => p.Datum = 29).Message);
			// Nothing was changed by the refused calls.
			Assert.Equal(10.0, p.GetGtPosition().GetLatitudeDecDeg(), 1e-9);
			Assert.Equal(1, p.GetGtPosition().GetGrid());
		}
	}
}
