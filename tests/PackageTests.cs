using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MapLibNET;
using Xunit;

// Map packages through zMapLib: create, scale, save (plain and keyed), open, merge, delete,
// progress and cancel, and the library's errors.
public class PackageTests
{
    static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    // A 24-bit BMP of width x height.
    static string Bmp(string name, int width, int height)
    {
        string path = Path.Combine(Dir, name);
        int row = (width * 3 + 3) & ~3;
        File.WriteAllBytes(path, ImageTests.Bmp(width, height, 24, new int[0], Enumerable.Range(0, row * height).Select(i => (byte)(i * 7)).ToArray()));
        return path;
    }

    // A GIF of width x height, written by System.Drawing.
    static string Gif(string name, int width, int height)
    {
        string path = Path.Combine(Dir, name);
        using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(width, height))
            image.Save(path, System.Drawing.Imaging.ImageFormat.Gif);
        return path;
    }

    static zPosition Pos(double lat, double lon)
    {
        zPosition p = new zPosition();
        p.Latitude = lat;
        p.Longitude = lon;
        return p;
    }

    // Two maps (a BMP scaled from 2 pairs, a GIF from 3) and an icon.
    static zMapLib NewLib()
    {
        zMapLib lib = new zMapLib();
        zMapData a = lib.NewMapData(Bmp("a.bmp", 40, 30), "north");
        a.SetScale(Pos(51.5, -0.2), new zPoint(0, 0), Pos(51.4, 0.0), new zPoint(40, 30), null, null);
        zMapData b = lib.NewMapData(Gif("b.gif", 20, 10), "south", 16, 16);
        b.SetScale(Pos(10, 20), new zPoint(0, 0), Pos(10, 21), new zPoint(20, 0), Pos(9, 20), new zPoint(0, 10));
        zIconData icon = lib.NewIconData(Bmp("i.bmp", 5, 7), "pin");
        icon.Description = "a pin";
        icon.OffsetX = 2;
        icon.OffsetY = 3;
        return lib;
    }

    [Fact]
    public void SaveOpenMergeKeepsMapsIconsAndScale()
    {
        string plain = Path.Combine(Dir, "plain.MapLib"), keyed = Path.Combine(Dir, "keyed.MapLib");
        zMapLib lib = NewLib();
        lib.Save(plain);
        lib.Save(keyed, "secret");
        Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(keyed));

        zMapLib opened = new zMapLib();
        opened.Open(plain);
        opened.Merge(keyed, "secret");
        Assert.Equal(4, opened.MapDataCount);
        Assert.Equal(2, opened.IconDataCount);
        zMapData south = opened.GetMapDataByIndex(3);
        Assert.Equal("south", south.Name);
        Assert.Equal(20, south.Size.X);
        Assert.Equal(10, south.Size.Y);
        zIconData icon = opened.GetIconDataByName("pin");
        Assert.Equal(new[] { 5, 7, 2, 3 }, new[] { icon.Size.X, icon.Size.Y, icon.OffsetX, icon.OffsetY });
        Assert.Equal("a pin", icon.Description);

        // Scale: a position maps to the pixel it was given, and the pixels back to the positions.
        gtMap map = south.GetGtMap();
        gtPoint pt = map.ToPoint(Pos(9.5, 20.5).GetGtPosition());
        Assert.Equal(10.0, pt.GetDoubleX(), 6);
        Assert.Equal(5.0, pt.GetDoubleY(), 6);
        // Projection 0 maps as the linear projection 1 does.
        map.m_projection = 0;
        pt = map.ToPoint(Pos(9.5, 20.5).GetGtPosition());
        Assert.Equal(10.0, pt.GetDoubleX(), 6);
        Assert.Equal(5.0, pt.GetDoubleY(), 6);
        double[] box = BoundingBox(opened.GetMapDataByName("north").GetGtMap());
        Assert.Equal(new[] { -0.2, 51.5 - 0.1 * 29 / 30, -0.2 + 0.2 * 39 / 40, 51.5 }, Array.ConvertAll(box, v => v * 180 / Math.PI), new Near());
    }

    class Near : IEqualityComparer<double>
    {
        public bool Equals(double a, double b) { return Math.Abs(a - b) < 1e-9; }
        public int GetHashCode(double a) { return 0; }
    }

    // The corners of the map's last pixels (gtWindow's right and bottom are inclusive).
    static unsafe double[] BoundingBox(gtMap map)
    {
        double minX, minY, maxX, maxY;
        map.GetMapBoundingBox(&minX, &minY, &maxX, &maxY);
        return new[] { minX, minY, maxX, maxY };
    }

    // A polar projection with the pole at pixel (200, -1000): the radius grows 5000 pixels a radian
    // away from 90° latitude, the angle about the pole is the longitude (0° straight down).
    static zPoint PolarPixel(double lat, double lon)
    {
        double r = (90 - lat) * Math.PI / 180 * 5000, a = (lon - 90) * Math.PI / 180;
        return new zPoint((int)Math.Round(200 + r * Math.Cos(a)), (int)Math.Round(-1000 - r * Math.Sin(a)));
    }

    [Fact]
    public unsafe void PolarScaleFromFourPairsMapsOtherPositions()
    {
        zMapData map = new zMapLib().NewMapData(Bmp("polar.bmp", 40, 30), "polar");
        map.SetScalePolar(Pos(60, 0), PolarPixel(60, 0), Pos(55, 0), PolarPixel(55, 0),
            Pos(58, -5), PolarPixel(58, -5), Pos(58, 5), PolarPixel(58, 5));
        zPoint expected = PolarPixel(57, 12);
        gtPoint pt = map.GetGtMap().ToPoint(Pos(57, 12).GetGtPosition());
        Assert.InRange(pt.GetDoubleX(), expected.X - 2, expected.X + 2);
        Assert.InRange(pt.GetDoubleY(), expected.Y - 2, expected.Y + 2);
        // The column straight below the pole (x = 200) is longitude 0, as atan2 gives it.
        double minX, minY, maxX, maxY;
        map.GetGtMap().GetViewerBoundingBox(new gtWindow(200, 0, 40, 30), &minX, &minY, &maxX, &maxY);
        Assert.InRange(maxX * 180 / Math.PI, 0, 3);
    }

    [Fact]
    public void DeleteRemovesMapAndIcon()
    {
        zMapLib lib = NewLib();
        lib.Delete(lib.GetMapDataByName("north"));
        lib.Delete(lib.GetIconDataByIndex(0));
        Assert.Equal(1, lib.MapDataCount);
        Assert.Null(lib.GetMapDataByName("north"));
        Assert.Equal(0, lib.IconDataCount);
    }

    [Fact]
    public void ProgressInOrderAndCancelStopsSave()
    {
        string path = Path.Combine(Dir, "progress.MapLib"), other = Path.Combine(Dir, "cancelled.MapLib");
        zMapLib lib = NewLib();
        List<string> events = new List<string>();
        lib.OnProgressBegin += (max, l) => events.Add("begin " + max);
        lib.OnProgress += v => events.Add("step " + v);
        lib.OnProgressEnd += () => events.Add("end");
        lib.Save(path);
        lib.Open(path);
        string[] one = { "begin 3", "step 1", "step 2", "step 3", "end" };
        Assert.Equal(one.Concat(one), events);

        // Cancel stops the save after its first step and removes the unfinished file; the next
        // save runs to the end (its bitmaps now come from the opened package).
        events.Clear();
        File.Delete(other);
        bool stop = true;
        lib.OnProgress += v => { if (stop) { stop = false; lib.Cancel(); } };
        lib.Save(other);
        Assert.Equal(new[] { "begin 3", "step 1", "end" }, events);
        Assert.False(File.Exists(other));
        lib.Save(other);
        Assert.True(File.Exists(other));

        // A Cancel made while nothing runs stops neither the next save nor the next open.
        lib.Cancel();
        lib.Save(other);
        lib.Cancel();
        lib.Open(other);
        Assert.Equal(2, lib.MapDataCount);
    }

    [Fact]
    public void ErrorsOfMissingFileWrongKeyAndDegenerateScale()
    {
        string keyed = Path.Combine(Dir, "wrongkey.MapLib");
        zMapLib lib = NewLib();
        lib.Save(keyed, "secret");
        Assert.StartsWith("[10010]", Assert.Throws<Exception>(() => new zMapLib().Open(Path.Combine(Dir, "none.MapLib"))).Message);
        Assert.StartsWith("[10011]", Assert.Throws<Exception>(() => new zMapLib().Open(keyed, "other")).Message);
        // Saving over a package that is still open for reading fails and leaves it whole.
        zMapLib opened = new zMapLib();
        opened.Open(keyed, "secret");
        Assert.StartsWith("[10010]", Assert.Throws<Exception>(() => opened.Save(keyed, "secret")).Message);
        Assert.Equal(2, opened.MapDataCount);
        new zMapLib().Open(keyed, "secret");
        zMapData map = lib.GetMapDataByIndex(0);
        Exception e = Assert.Throws<Exception>(() => map.SetScale(Pos(1, 1), new zPoint(5, 5), Pos(2, 2), new zPoint(5, 5), null, null));
        Assert.StartsWith("[10003]", e.Message);
        Assert.Throws<Exception>(() => map.SetScale(Pos(1, 1), new zPoint(0, 0), Pos(1, 1), new zPoint(5, 5), null, null));
    }
}
