/*
 * Lets the user pick a bitmap, shows it, and ties its corners to geographic coordinates so that a
 * .MapLib file can be saved beside it. When an image is chosen, a .gpm file with the same base
 * name is looked for; if one exists, its bounds are read into _CoordBounds, shown in the text
 * boxes, and both coordinate groups are disabled. CreateMapLib takes the typed values only while
 * gbNorthWest is enabled, so that flag tells which source holds the bounds. Form1_Load must fill
 * the datum list first, because the datum code comes from the selected index.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using MapLibNET;

namespace TorvoMex
{
	public partial class Form1 : Form
	{	
		/// <summary>
		/// Image bounds in decimal degrees, filled from a .gpm file or from the text boxes; Datum
		/// is only ever set from a .gpm file.
		/// </summary>
		public struct CoordBounds
		{
			public double North;
			public double South;
			public double East;
			public double West;
			public string Datum;
		}

		private MapLibNET.zMapLib mapLib = new MapLibNET.zMapLib();

		/// <summary>
		/// Shared by btnSelectImage_Click, GetCoordsFromGPM and CreateMapLib, so a later image
		/// keeps the old values until they are overwritten.
		/// </summary>
		public CoordBounds _CoordBounds = new CoordBounds();

		public Form1()
		{
			InitializeComponent();
		}

		private void btnSelectImage_Click(object sender, EventArgs e)
		{
			if (ofd.ShowDialog() == DialogResult.Cancel)
				return;

			txtImagePath.Text = ofd.FileName;

			// Disposing the previous image releases its file, which Image.FromFile keeps open
			// while the image is alive.
			if (pbImage.Image != null)
				pbImage.Image.Dispose();
			pbImage.Image = null;
			// Re-enabling and clearing the boxes stops values from a previous image carrying over
			// when the new one has no .gpm file.
			gbNorthWest.Enabled = true;
			gbSouthEast.Enabled = true;
			txtNWLat.Text = "";
			txtNWLong.Text = "";
			txtSELat.Text = "";
			txtSELong.Text = "";

			// For C:\maps\area.bmp this gives C:\maps\area.gpm.
			string GPMFile = Path.GetDirectoryName(ofd.FileName) + "\\" + 
							Path.GetFileNameWithoutExtension(ofd.FileName) + ".gpm";
			
			//try load the image and display it
			pbImage.Image = Image.FromFile(txtImagePath.Text);

			if (File.Exists(GPMFile))
			{
				//disable the text boxes
				gbNorthWest.Enabled = false;
				gbSouthEast.Enabled = false;
			
				//get the achive co-ords
				GetCoordsFromGPM(GPMFile);
				// The north-west corner shows North as its latitude and West as its longitude; the
				// south-east corner uses South and East.
				txtNWLat.Text = _CoordBounds.North.ToString();
				txtNWLong.Text = _CoordBounds.West.ToString();
				txtSELat.Text = _CoordBounds.South.ToString();
				txtSELong.Text = _CoordBounds.East.ToString();
			}
		}

		private bool CreateMapLib()
		{
			MapLibNET.zMapLib maplib = new MapLibNET.zMapLib();
			MapLibNET.zMapData mapdata = null;
			try
			{
				//take the typed co-ords when no gpm file was found
				if (gbNorthWest.Enabled)
				{
					// TryParse uses the current culture, and a box that fails to parse sets its
					// field to 0 without any message.
					double.TryParse(txtNWLat.Text, out _CoordBounds.North);
					double.TryParse(txtNWLong.Text, out _CoordBounds.West);
					double.TryParse(txtSELat.Text, out _CoordBounds.South);
					double.TryParse(txtSELong.Text, out _CoordBounds.East);
				}

				//set up the two
				MapLibNET.zPoint nwPixel = new MapLibNET.zPoint(0, 0);
				// Pixel (0,0) is the top-left corner, so an 800x600 bitmap gives the south-east
				// pixel (800, 600).
				MapLibNET.zPoint sePixel = new MapLibNET.zPoint(this.pbImage.Image.Width, this.pbImage.Image.Height);
				MapLibNET.zPoint swPixel = new MapLibNET.zPoint(0, this.pbImage.Image.Height);

				MapLibNET.zPosition nwPosition = new MapLibNET.zPosition();
				// The code is the list index plus one, so WGS 84 at index 0 gives 1; reordering
				// the items in Form1_Load changes the code sent.
				nwPosition.Datum = (short)(cboDatum.SelectedIndex + 1);
				nwPosition.Longitude = _CoordBounds.West;
				nwPosition.Latitude = _CoordBounds.North;

				MapLibNET.zPosition sePosition = new MapLibNET.zPosition();
				sePosition.Datum = (short)(cboDatum.SelectedIndex + 1);
				sePosition.Longitude = _CoordBounds.East;
				sePosition.Latitude = _CoordBounds.South;

				MapLibNET.zPosition swPosition = new MapLibNET.zPosition();
				swPosition.Datum = (short)(cboDatum.SelectedIndex + 1);
				swPosition.Longitude = _CoordBounds.West;
				swPosition.Latitude = _CoordBounds.South;

				//create the map data
				mapdata = maplib.NewMapData(txtImagePath.Text, Path.GetFileNameWithoutExtension(txtImagePath.Text));
				MessageBox.Show(mapdata.Name);
				// The scale is set from two points only: the north-west and south-east corners.
				mapdata.SetScale(nwPosition, nwPixel, sePosition, sePixel, null, null);

				//save the maplib
				maplib.Save(Path.GetDirectoryName(txtImagePath.Text) + "\\" + 
							Path.GetFileNameWithoutExtension(txtImagePath.Text) + ".MapLib");

				//close it now
				maplib.Close();
				return true;
			}
			catch (Exception er)
			{
				// Any failure ends here and returns false, including a call made before any image
				// has been loaded.
				MessageBox.Show("Unable to create Maplib\nError: " + er.Message, this.Text);
			}
			return false;
		}

		/// <summary>
		/// Returns false if the file is missing or cannot be read, and true once every line has
		/// been read, even if no keyword matched.
		/// </summary>
		private bool GetCoordsFromGPM(string file)
		{
			try
			{
				if (File.Exists(file))
				{
					StreamReader fReader = new StreamReader(file);
					string line = "";
					// Each line is handled on its own; a line whose value fails to convert is
					// skipped by the inner catch, and if a key repeats, the last line wins.
					while ((line = fReader.ReadLine()) != null)
					{
						try
						{
							//get east
							if (line.ToLower().IndexOf("east") >= 0)
							{
								// Keywords are tested in the order east, west, north, south,
								// datum, so the first one found decides the field. The number
								// after the first '=' is read with a dot as decimal separator.
								this._CoordBounds.East = Convert.ToDouble(line.Substring(line.IndexOf("=") + 1).Trim(), CultureInfo.InvariantCulture);
							}
							else if (line.ToLower().IndexOf("west") >= 0)
							{
								this._CoordBounds.West = Convert.ToDouble(line.Substring(line.IndexOf("=") + 1).Trim(), CultureInfo.InvariantCulture);

							}
							else if (line.ToLower().IndexOf("north") >= 0)
							{
								// For example, "North = 51.5" stores 51.5, but "Northeast = 2"
								// matches east first.
								this._CoordBounds.North = Convert.ToDouble(line.Substring(line.IndexOf("=") + 1).Trim(), CultureInfo.InvariantCulture);
							}
							else if (line.ToLower().IndexOf("south") >= 0)
							{
								this._CoordBounds.South = Convert.ToDouble(line.Substring(line.IndexOf("=") + 1).Trim(), CultureInfo.InvariantCulture);
							}
							else if (line.ToLower().IndexOf("datum") >= 0)
							{
								this._CoordBounds.Datum = line.Substring(line.IndexOf("=") + 1).Trim();
							}
						}
						catch (Exception)
						{
						}
					}
					fReader.Close();
					return true;
				}
				return false;
			}
			catch (Exception er)
			{
				MessageBox.Show(this, "Get co-ords from file.\nErr: " + er.Message, this.Text);
				return false;
			}

		}

		private void llHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			//open up the help file online
			System.Diagnostics.Process.Start("IExplore", llHelp.Text);
		}

		private void Form1_Load(object sender, EventArgs e)
		{
			//populate the datum's box
			cboDatum.Items.Add("WGS 84");
			cboDatum.Items.Add("ETRS 89");
			cboDatum.Items.Add("OSGB 36");
			cboDatum.Items.Add("CH 1903 PLUS");
			cboDatum.Items.Add("RT 90");
			cboDatum.Items.Add("IRELAND 65");
			cboDatum.Items.Add("FINLAND HAYFORD");
			cboDatum.Items.Add("LUREF");				// LUREF
			cboDatum.Items.Add("WGS 72");				// WGS 72
			cboDatum.Items.Add("AGD 84");				// AGD 84
			cboDatum.Items.Add("GDA 94");				// GDA 94
			cboDatum.Items.Add("MGI");					// MGI
			cboDatum.Items.Add("NZGD 49");				//NZGD 49
			cboDatum.Items.Add("NZGD 2000");			//NZGD 2000
			cboDatum.Items.Add("NTF");					// NTF
			cboDatum.Items.Add("BD 72");				// BD 72
			cboDatum.Items.Add("ED 50");				// ED 50
			cboDatum.Items.Add("DHDN RAUENBERG");		// DHDN Rauenberg
			cboDatum.Items.Add("NAD 83");				// NAD 83
			cboDatum.Items.Add("NAD 27 US ALASKA");		// NAD 27 US Alaska
			cboDatum.Items.Add("NAD 27 US EAST");		// NAD 27 US East
			cboDatum.Items.Add("NAD 27 US CONUS");		// NAD 27 US CONUS
			cboDatum.Items.Add("NAD 27 US WEST");		// NAD 27 US West
			cboDatum.Items.Add("AMERSFOORT");			// Amersfoort
			cboDatum.Items.Add("ROME 40");				// Rome 1940
			cboDatum.Items.Add("NGO 48");				// NGO 1948
			cboDatum.Items.Add("ED 50 DENMARK");		// ED 50 Denmark
			// Selecting index 0 means WGS 84 is used unless the user picks another datum.
			cboDatum.SelectedIndex = 0;

		}

		private void btnCreateMap_Click(object sender, EventArgs e)
		{
			// The path in the message is built the same way as the save path in CreateMapLib.
			if (CreateMapLib() == true)
				MessageBox.Show("Succesfully created: " + Path.GetDirectoryName(ofd.FileName) + "\\" +
				Path.GetFileNameWithoutExtension(ofd.FileName) + ".MapLib");
		}

	}
}
