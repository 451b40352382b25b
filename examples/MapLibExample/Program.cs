using System;
using System.IO;
using MapLibNET;

// Creates a map package from a bitmap (the one given on the command line, or a small one made
// here), scales it from its NW and SE corners, adds an icon, saves it, opens it again and lists
// its maps and icons.
static class Program
{
    static int Main(string[] args)
    {
        string dir = Path.Combine(Path.GetTempPath(), "MapLibExample");
        Directory.CreateDirectory(dir);
        string image = args.Length > 0 ? args[0] : WriteBmp(Path.Combine(dir, "map.bmp"), 64, 48);
        string icon = WriteBmp(Path.Combine(dir, "icon.bmp"), 8, 8);
        string package = Path.Combine(dir, "example.MapLib");

        zMapLib lib = new zMapLib();
        lib.OnProgressBegin += (max, l) => Console.WriteLine("saving/opening " + max + " items");
        lib.OnProgress += value => Console.WriteLine("  item " + value);
        zMapData map = lib.NewMapData(image, Path.GetFileNameWithoutExtension(image));
        zPosition nw = new zPosition();
        nw.Latitude = 51.5;
        nw.Longitude = -0.2;
        zPosition se = new zPosition();
        se.Latitude = 51.4;
        se.Longitude = 0.0;
        map.SetScale(nw, new zPoint(0, 0), se, new zPoint(map.Size.X, map.Size.Y), null, null);
        zIconData pin = lib.NewIconData(icon, "pin");
        pin.Description = "a pin";
        lib.Save(package);

        zMapLib opened = new zMapLib();
        opened.Open(package);
        for (int i = 0; i < opened.MapDataCount; i++)
        {
            zMapData m = opened.GetMapDataByIndex(i);
            Console.WriteLine("map  " + m.Name + " " + m.Size.X + "x" + m.Size.Y);
        }
        for (int i = 0; i < opened.IconDataCount; i++)
        {
            zIconData c = opened.GetIconDataByIndex(i);
            Console.WriteLine("icon " + c.Name + " " + c.Size.X + "x" + c.Size.Y + " " + c.Description);
        }
        return 0;
    }

    // A 24-bit BMP of a colour gradient.
    static string WriteBmp(string path, int width, int height)
    {
        int rowBytes = (width * 3 + 3) & ~3;
        using (BinaryWriter w = new BinaryWriter(File.Create(path)))
        {
            w.Write((byte)'B'); w.Write((byte)'M');
            w.Write(54 + rowBytes * height); w.Write(0); w.Write(54);
            w.Write(40); w.Write(width); w.Write(height); w.Write((short)1); w.Write((short)24);
            w.Write(0); w.Write(rowBytes * height); w.Write(2835); w.Write(2835); w.Write(0); w.Write(0);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < rowBytes; x++)
                    w.Write((byte)(x < width * 3 ? (x * 4 + y * 8) : 0));
        }
        return path;
    }
}
