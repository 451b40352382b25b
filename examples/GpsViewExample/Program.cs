using System;
using System.Windows.Forms;
using GpsViewNET;

namespace GpsViewExample
{
	/// <summary>
	/// Hosts a GpsViewNET Map in a Form: opens the map file given as the first argument, adds a
	/// label and an icon, zooms, and shows each mouse click in the window title.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Form form = new Form();
			form.Text = "GpsViewNET example";
			form.ClientSize = new System.Drawing.Size(640, 480);

			Map map = new Map();
			map.Dock = DockStyle.Fill;
			form.Controls.Add(map);

			if (args.Length > 0)
			{
				try
				{
					map.Open(args[0]);
				}
				catch (Exception e)
				{
					form.Text = "Cannot open " + args[0] + ": " + e.Message;
				}
			}

			GpsViewNET.Label label = map.NewLabel();
			label.ID = 1;
			label.Text = "Base camp";
			label.OffsetX = 20;
			label.OffsetY = 20;
			label.Width = 120;
			label.Height = 24;
			label.TextFont.Bold = true;
			label.Brush.Red = 255;

			GpsViewNET.Icon icon = map.NewIcon("flag");
			icon.ID = 2;
			icon.OffsetX = 60;
			icon.OffsetY = 60;

			map.Zoom = 2.0;

			map.OnMouseDown += (button, shift, position, point) =>
			{
				form.Text = button + " click at " + point.X + ", " + point.Y;
				point.Dispose();
			};
			form.Shown += (s, e) =>
			{
				map.Update();
				Console.WriteLine("Map shown: zoom " + map.Zoom + ", objects: " + map.GetByID(1).ObjectType
					+ ", " + map.GetByID(2).ObjectType);
			};

			Application.Run(form);
			map.Dispose();
		}
	}
}
