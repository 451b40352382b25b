/*
 * Each test runs its job inside Hosted. Hosted shows a Form holding a docked Map and pumps its
 * messages before the job, then disposes the form afterwards. Click delivers a synthetic left
 * click by calling the protected Control.OnMouseDown through reflection. Between them, the tests
 * cover opening and merging, zoom and rotation, draw-object lookup and ordering, styles, layers,
 * map data, routing of mouse events, drawing events, and native errors surfacing as exceptions.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GpsViewNET;
using Xunit;

namespace Tests
{
	/// <summary>GpsViewNET: the Map control hosted in a shown Form (needs a display: xvfb-run).</summary>
	public class GpsViewTests
	{
		/// <summary>A left click at (x, y) as the window system delivers it to the control.</summary>
		static void Click(Map map, int x, int y)
		{
			// OnMouseDown is protected, so reflection is the only way in. Clicks is 1 and the
			// wheel delta is 0.
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(map, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		static void Hosted(Action<Map> job)
		{
			using (Form form = new Form())
			{
				Map map = new Map();
				map.Dock = DockStyle.Fill;
				form.Controls.Add(map);
				form.Show();
				// Processes the messages queued by Show before the job touches the control.
				Application.DoEvents();
				job(map);
			}
		}

		[Fact]
		public void OpenPaintZoomRotateClose()
		{
			// GetTempFileName creates an empty file, and both Open and Merge must accept it
			// without throwing.
			string file = Path.GetTempFileName();
			Hosted(map =>
			{
				map.Open(file);
				map.Merge(file);
				map.Refresh();
				map.Zoom = 2.5;
				map.Rotation = 0.25;
				Assert.Equal(2.5, map.Zoom);
				Assert.Equal(0.25, map.Rotation);
				map.Close();
				map.Dispose();
				Assert.True(map.IsDisposed);
			});
			File.Delete(file);
			// A map disposed before the pool runs its refresh worker: the worker ends without a throw.
			Map early = new Map();
			early.Dispose();
			// early was never hosted. Invoke wraps any exception from the worker, so a throw after
			// disposal would fail the test.
			typeof(Map).GetMethod("m_runInvoke", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(early, new object[] { 0 });
		}

		[Fact]
		public void DrawObjectFoundByIdAndIndexThenGoneAfterDelete()
		{
			Hosted(map =>
			{
				// Objects take indexes in creation order: this icon gets 0 and the label below
				// gets 1.
				map.NewIcon("pin").ID = 1;
				GpsViewNET.Label label = map.NewLabel();
				label.ID = 7;
				label.Text = "Camp";

				GpsViewNET.Label byId = Assert.IsType<GpsViewNET.Label>(map.GetByID(7));
				Assert.Equal("Camp", byId.Text);
				Assert.Equal(1, map.GetIndex(byId));
				Assert.Equal(7, Assert.IsType<GpsViewNET.Label>(map.GetByIndex(1)).ID);
				Assert.Equal("pin", Assert.IsType<GpsViewNET.Icon>(map.GetByIndex(0)).Name);

				map.SetIndex(label, 0);
				Assert.Equal(7, ((GpsViewNET.Label)map.GetByIndex(0)).ID);

				// After Delete only the icon is left, so index 1 and ID 7 both come back null.
				map.Delete(label);
				Assert.Null(map.GetByID(7));
				Assert.Null(map.GetByIndex(1));
				label.Dispose();
				byId.Dispose();
			});
		}

		[Fact]
		public void StylesKeepTheirProperties()
		{
			Hosted(map =>
			{
				GpsViewNET.Label label = map.NewLabel();
				label.Pen.Width = 3;
				label.Brush.Blue = 200;
				label.TextFont.Face = "Sans";
				label.TextFont.Color.Red = 90;

				LabelTemplate template = new LabelTemplate();
				template.Font.Size = 11.5;
				template.Overlapping = true;

				Assert.Equal(3, label.Pen.Width);
				Assert.Equal(200, label.Brush.Blue);
				Assert.Equal("Sans", label.TextFont.Face);
				Assert.Equal(90, label.TextFont.Color.Red);
				Assert.Equal(11.5, template.Font.Size);
				Assert.True(template.Overlapping);
			});
		}

		[Fact]
		public void LayersCreatedAndMadeActive()
		{
			Hosted(map =>
			{
				map.Layers.NewLayer("roads");
				map.Layers.NewLayer("towns");
				// An unknown name returns null, and null returns the layer made active last,
				// "towns".
				Assert.Null(map.ActiveLayer("rivers"));

				Assert.Equal("towns", map.ActiveLayer("towns").Name);
				Assert.Equal("towns", map.ActiveLayer(null).Name);
				// The ellipse lands on the active layer only.
				GpsViewNET.Ellipse ellipse = map.NewEllipse();
				Assert.True(map.Layers.GetByName("towns").IsObjectOnLayer(ellipse));
				Assert.False(map.Layers.GetByName("roads").IsObjectOnLayer(ellipse));

				// Clearing "towns" empties the whole map here, because the ellipse was its only
				// object.
				map.Layers.GetByName("towns").Clear();
				Assert.Null(map.GetByIndex(0));
				map.Layers.Delete(map.Layers.GetByIndex(0));
				Assert.Equal(1, map.Layers.Count);

				map.Layers.NewLayer("rivers");
				// The object goes on the layer named by the second argument.
				MapShapeFile shapes = map.NewMapShapeFile(null, "rivers");
				Assert.True(map.Layers.GetByName("rivers").IsObjectOnLayer(shapes));
			});
		}

		[Fact]
		public void MapDataMadeActiveByName()
		{
			Hosted(map =>
			{
				map.MapLib.NewMapData("north");
				Assert.Equal(1, map.MapLib.MapDataCount);
				Assert.Equal("north", map.ActiveMapData("north").Name);
				Assert.Null(map.MapLib.GetMapDataByName("south"));
			});
		}

		[Fact]
		public void ClickRaisesOnMouseDownOrOnObjectDown()
		{
			Hosted(map =>
			{
				GpsViewNET.Point clicked = null;
				IDrawObject hit = null;
				// (12, 34) lies outside the rectangle (100 to 120 on both axes), so OnMouseDown
				// fires with those pixel coordinates. (110, 105) lies inside, so only OnObjectDown
				// fires, which is why clicked is reset first.
				map.OnMouseDown += (button, shift, position, point) => { Assert.NotNull(position); clicked = point; };
				map.OnObjectDown += (button, shift, position, point, obj) => hit = obj;
				GpsViewNET.Rectangle box = map.NewRectangle();
				box.OffsetX = 100; box.OffsetY = 100; box.Width = 20; box.Height = 20;

				Click(map, 12, 34);
				Assert.Equal(12, clicked.X);
				Assert.Equal(34, clicked.Y);
				Assert.Null(hit);

				clicked = null;
				Click(map, 110, 105);
				Assert.Null(clicked);
				Assert.IsType<GpsViewNET.Rectangle>(hit);
			});
		}

		[Fact]
		public void UpdateRaisesOnDrawComplete()
		{
			Hosted(map =>
			{
				bool complete = false;
				// The handler also checks that the sender is this map.
				map.OnDrawComplete += (m, e) => complete = m == map;
				map.Update();
				// The event may come after Update returns, so the loop pumps messages and polls
				// for up to ten seconds.
				DateTime end = DateTime.Now.AddSeconds(10);
				while (!complete && DateTime.Now < end)
				{
					Application.DoEvents();
					Thread.Sleep(10);
				}
				Assert.True(complete);
			});
		}

		[Fact]
		public void OnDrawHandlerDrawsOverTheMap()
		{
			Hosted(map =>
			{
				Exception thrown = null;
				// Catching inside the handler turns a failure in the paint path into an assertion.
				map.OnDraw += (m, g) =>
				{
					try { g.FillRectangle(System.Drawing.Brushes.Red, 10, 10, 20, 20); }
					catch (Exception e) { thrown = e; }
				};
				using (System.Drawing.Bitmap shot = new System.Drawing.Bitmap(map.Width, map.Height))
				{
					map.DrawToBitmap(shot, new System.Drawing.Rectangle(0, 0, map.Width, map.Height));
					Assert.Null(thrown);
					// Pixel (20, 20) lies within the 10 to 30 square filled by the handler, so red
					// there shows the handler drew after the map.
					Assert.Equal(System.Drawing.Color.Red.ToArgb(), shot.GetPixel(20, 20).ToArgb());
				}
			});
		}

		[Fact]
		public void NativeErrorBecomesExceptionAndIsClearedByTheNextCall()
		{
			Hosted(map =>
			{
				string missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".MapLib");
				// The random name is never created, so Open must fail. The message gives the
				// bracketed number and the path.
				Exception e = Assert.Throws<Exception>(() => map.Open(missing));
				Assert.Equal("[2] Unable to open map file " + missing, e.Message);
				Assert.Throws<Exception>(() => map.Merge(missing));
				// A later call succeeding shows that the earlier error does not linger.
				map.Zoom = 3;
				Assert.Equal(3, map.Zoom);
			});
		}
	}
}
