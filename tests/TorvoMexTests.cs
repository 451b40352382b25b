using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MapLibNET;
using Xunit;

namespace Tests
{
	public class TorvoMexTests
	{
		/// <summary>
		/// The window opens as Program starts it, its datum list holds the 27 datums and
		/// WGS 84 (datum code 1) is chosen.
		/// </summary>
		[Fact]
		public void StartShowsDatumListWithWgs84Chosen()
		{
			using (TorvoMex.Form1 form = new TorvoMex.Form1())
			{
				form.Show();
				Application.DoEvents();
				Assert.True(form.Visible);
				Assert.NotNull(form.Icon);
				ComboBox datums = Find<ComboBox>(form, "cboDatum");
				Assert.Equal(27, datums.Items.Count);
				Assert.Equal(0, datums.SelectedIndex);
				Assert.Equal("WGS 84", datums.SelectedItem);
				Assert.Equal("ED 50 DENMARK", datums.Items[26]);
				form.Close();
			}
		}

		static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

		// A 40x30 bitmap <name>.bmp in Dir, with the sidecar <name>.gpm beside it when gpm is given.
		static string Image(string name, string gpm)
		{
			string bmp = Path.Combine(Dir, name + ".bmp");
			using (Bitmap image = new Bitmap(40, 30, PixelFormat.Format24bppRgb))
				image.Save(bmp, ImageFormat.Bmp);
			if (gpm != null)
				File.WriteAllText(Path.Combine(Dir, name + ".gpm"), gpm);
			return bmp;
		}

		static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		// Clicks a button of the form while a timer answers the modal forms it opens (under Mono both
		// are forms): the file dialog gets `image` and Open after a few ticks (Mono's hangs when closed
		// while its own thread still makes thumbnails of the folder's images), a message box is
		// closed; returns what the message boxes said.
		static List<string> Click(Form form, string button, string image = null)
		{
			List<string> said = new List<string>();
			int ticks = 0;
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
			{
				timer.Tick += (s, e) =>
				{
					foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
					{
						FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
						if (text != null)
							said.Add((string)text.GetValue(dialog));
						else if (++ticks < 6)
							continue;
						else
						{
							dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = image;
							dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
						}
						dialog.Close();
					}
				};
				timer.Start();
				Find<Button>(form, button).PerformClick();
			}
			return said;
		}

		/// <summary>
		/// The chosen bitmap shows, and its sidecar (keys at the line's start, any case, any
		/// order) fills the corner boxes and locks them.
		/// </summary>
		[Fact]
		public void SelectImageShowsItAndSidecarFillsAndLocksCorners()
		{
			string bmp = Image("area", "south = 51.4\nEast = 0.1\nNorth = 51.5\nWest = -0.2\nDatum = WGS 84\n");
			using (TorvoMex.Form1 form = new TorvoMex.Form1())
			{
				form.Show();
				Assert.Empty(Click(form, "btnSelectImage", bmp));
				Assert.Equal(bmp, Find<TextBox>(form, "txtImagePath").Text);
				Assert.Equal(new Size(40, 30), Find<PictureBox>(form, "pbImage").Image.Size);
				Assert.Equal(new[] { "51.5", "-0.2", "51.4", "0.1" },
					new[] { "txtNWLat", "txtNWLong", "txtSELat", "txtSELong" }.Select(n => Find<TextBox>(form, n).Text));
				TorvoMex.Form1.CoordBounds read = form._CoordBounds;
				Assert.Equal("WGS 84", read.Datum);
				Assert.False(Find<GroupBox>(form, "gbNorthWest").Enabled);
				Assert.False(Find<GroupBox>(form, "gbSouthEast").Enabled);

				// On a system whose decimal separator is a comma, the sidecar reads the same.
				CultureInfo culture = Thread.CurrentThread.CurrentCulture;
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				try
				{
					Click(form, "btnSelectImage", bmp);
					read = form._CoordBounds;
					Assert.Equal(new[] { 51.5, -0.2, 51.4, 0.1 }, new[] { read.North, read.West, read.South, read.East });
				}
				finally
				{
					Thread.CurrentThread.CurrentCulture = culture;
				}
			}
		}

		/// <summary>
		/// Create writes &lt;name&gt;.MapLib beside the image; MapLibNET opens it with the map's
		/// name and size, and the typed corners in the chosen datum (OSGB 36) at pixels (0,0) and
		/// (40,30).
		/// </summary>
		[Fact]
		public void CreateWritesPackageScaledFromCornersInChosenDatum()
		{
			string bmp = Image("typed", null);
			using (TorvoMex.Form1 form = new TorvoMex.Form1())
			{
				form.Show();
				Click(form, "btnSelectImage", bmp);
				Find<TextBox>(form, "txtNWLat").Text = "51.5";
				Find<TextBox>(form, "txtNWLong").Text = "-0.2";
				Find<TextBox>(form, "txtSELat").Text = "51.4";
				Find<TextBox>(form, "txtSELong").Text = "0.1";
				Find<ComboBox>(form, "cboDatum").SelectedIndex = 2;
				List<string> said = Click(form, "btnCreateMap");
				Assert.Equal(new[] { "typed", "Succesfully created: " + Dir + "\\typed.MapLib" }, said);
			}
			zMapLib lib = new zMapLib();
			lib.Open(Path.Combine(Dir, "typed.MapLib"));
			zMapData map = lib.GetMapDataByIndex(0);
			Assert.Equal("typed", map.Name);
			Assert.Equal(new[] { 40, 30 }, new[] { map.Size.X, map.Size.Y });
			foreach (double[] corner in new[] { new[] { 51.5, -0.2, 0, 0 }, new[] { 51.4, 0.1, 40, 30 } })
			{
				zPosition position = new zPosition();
				position.Datum = 3;
				position.Latitude = corner[0];
				position.Longitude = corner[1];
				gtPoint pixel = map.GetGtMap().ToPoint(position.GetGtPosition());
				Assert.Equal(corner[2], pixel.GetDoubleX(), 6);
				Assert.Equal(corner[3], pixel.GetDoubleY(), 6);
			}
		}

		/// <summary>
		/// Both corners left empty are read as 0; Create ends in "Unable to create
		/// Maplib" with the library's error, writes nothing and shows no success message.
		/// </summary>
		[Fact]
		public void CreateWithEmptyCornersShowsLibraryError()
		{
			string bmp = Image("empty", null);
			using (TorvoMex.Form1 form = new TorvoMex.Form1())
			{
				form.Show();
				Click(form, "btnSelectImage", bmp);
				List<string> said = Click(form, "btnCreateMap");
				Assert.Equal(new[] { "empty", "Unable to create Maplib\nError: [10003] Invalid argument" }, said);
			}
			Assert.False(File.Exists(Path.Combine(Dir, "empty.MapLib")));
		}

		/// <summary>
		/// The help link starts the browser program IExplore (the stand-in in stubs/, found on
		/// the PATH) with the link's address.
		/// </summary>
		[Fact]
		public void HelpLinkOpensAddressInBrowser()
		{
			string stubs = AppDomain.CurrentDomain.BaseDirectory, log = Path.Combine(Dir, "IExplore.log");
			while (!File.Exists(Path.Combine(stubs, "stubs", "IExplore")))
				stubs = Path.GetDirectoryName(stubs.TrimEnd('/'));
			Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
			Environment.SetEnvironmentVariable("IEXPLORE_LOG", log);
			using (TorvoMex.Form1 form = new TorvoMex.Form1())
			{
				form.Show();
				LinkLabel help = Find<LinkLabel>(form, "llHelp");
				typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(help, new object[] { new LinkLabelLinkClickedEventArgs(help.Links[0]) });
				for (int i = 0; i < 400 && !(File.Exists(log) && File.ReadAllText(log).EndsWith("\n")); i++)
					Thread.Sleep(50);
				Assert.Equal("http://www.mapconverter.example/imageconverter\n", File.ReadAllText(log));
			}
		}
	}
}
