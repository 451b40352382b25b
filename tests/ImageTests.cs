/*
 * Tests the MapLibNET image loader and saver on files built here: BMPs written byte by byte, GIFs
 * drawn with System.Drawing or packed by hand, and a text file. Each test instance gets its own
 * temp folder, made in the constructor and removed with its contents in Dispose, and Write drops
 * files there. Load wraps gtImageLoader and fails on any nonzero error number. Color then reads
 * pixels straight out of the loaded DIB, so the checks rest on the DIB layout rather than on
 * loader calls.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using MapLibNET;
using Xunit;

/// <summary>
/// MapLibNET images through gtImageLoader and gtImageSaver: BMP and GIF loading, windows of an
/// image, BMP saving, and the error for a file that is no image.
/// </summary>
public unsafe class ImageTests : IDisposable
{
    /// <summary>
    /// A new GUID per instance, and xUnit builds a new instance for each test, so tests never share
    /// files.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "ImageTests" + Guid.NewGuid().ToString("N"));

    public ImageTests() { Directory.CreateDirectory(dir); }
    public void Dispose() { Directory.Delete(dir, true); }

    string Write(string name, byte[] data) { string p = Path.Combine(dir, name); File.WriteAllBytes(p, data); return p; }

    /// <summary>A BMP file: 40-byte header, palette (0xRRGGBB each), then the rows as given.</summary>
    internal static byte[] Bmp(int width, int height, int bpp, int[] palette, byte[] rows)
    {
        var s = new MemoryStream();
        var w = new BinaryWriter(s);
        // Offset of the pixel data: 14-byte file header, 40-byte info header, 4 bytes per palette
        // entry; with 4 colours that is 54 + 16 = 70.
        int bits = 54 + palette.Length * 4;
        w.Write((byte)'B'); w.Write((byte)'M'); w.Write(bits + rows.Length); w.Write(0); w.Write(bits);
        w.Write(40); w.Write(width); w.Write(height); w.Write((short)1); w.Write((short)bpp);
        // Compression 0 means uncompressed rows; the colours-used field is the palette length.
        w.Write(0); w.Write(rows.Length); w.Write(0); w.Write(0); w.Write(palette.Length); w.Write(0);
        // An int 0xRRGGBB written little-endian gives blue, green, red, zero, the byte order of a
        // BMP palette entry.
        foreach (int c in palette) w.Write(c);
        // Rows go out unchanged, so callers pad each to a multiple of 4 bytes and order them as
        // the sign of height says.
        w.Write(rows);
        return s.ToArray();
    }

    static gtBitmap Load(string path, int x0 = -1, int y0 = -1, int width = -1, int height = -1)
    {
        var loader = new gtImageLoader();
        // A negative x0, the default, loads the whole image; otherwise the window x0, y0, width,
        // height is loaded.
        gtBitmap b = x0 < 0 ? loader.Load(new gtString(path)) : loader.Load(new gtString(path), x0, y0, width, height);
        Assert.Equal(0, loader.GetErrNum());
        return b;
    }

    /// <summary>Colour 0xRRGGBB of pixel (x, y), y counted from the top.</summary>
    static int Color(gtBitmap b, int x, int y)
    {
        // Rows are held bottom-up, so top-counted y is stored row height - 1 - y; with height 2, y
        // = 0 is stored row 1.
        byte* row = b.GetImage() + (b.GetHeight() - 1 - y) * b.GetWidthBytes();
        int depth = b.GetBitmapInfo()->bmiHeader.biBitCount;
        if (depth == 24) return row[x * 3] | row[x * 3 + 1] << 8 | row[x * 3 + 2] << 16;
        // At 1, 4 or 8 bits the leftmost pixel sits in the high bits: at 4 bits x = 0 shifts by 4
        // and x = 1 by 0, then the mask keeps depth bits.
        int index = (row[x * depth / 8] >> (8 - depth - x * depth % 8)) & ((1 << depth) - 1);
        // The palette follows the 40-byte info header; the mask drops the entry's fourth byte.
        return *(int*)((byte*)b.GetBitmapInfo() + 40 + index * 4) & 0xFFFFFF;
    }

    [Fact]
    public void Bmp8BottomUp_GivesSizePaletteAndPixels()
    {
        // 5 x 2, rows padded to 8 bytes, bottom row first in the file.
        byte[] rows = { 2, 2, 2, 2, 2, 0, 0, 0,   0, 1, 2, 3, 1, 0, 0, 0 };
        gtBitmap b = Load(Write("a.bmp", Bmp(5, 2, 8, new[] { 0x000000, 0xFF0000, 0x00FF00, 0x0000FF }, rows)));
        Assert.Equal(5, b.GetWidth());
        Assert.Equal(2, b.GetHeight());
        Assert.Equal(8, b.GetBitmapInfo()->bmiHeader.biBitCount);
        Assert.Equal(0x00FF00, *(int*)((byte*)b.GetBitmapInfo() + 40 + 2 * 4));
        // The top row, stored second, holds indexes 0, 1, 2, 3, 1; the bottom row, stored first,
        // is all index 2.
        Assert.Equal(new[] { 0x000000, 0xFF0000, 0x00FF00, 0x0000FF, 0xFF0000 },
            new[] { Color(b, 0, 0), Color(b, 1, 0), Color(b, 2, 0), Color(b, 3, 0), Color(b, 4, 0) });
        Assert.Equal(0x00FF00, Color(b, 4, 1));
    }

    [Fact]
    public void Bmp24TopDown_GivesPixelsTopRowFirst()
    {
        // A negative height stores the top row first; 2 x 2 pixels, rows of 8 bytes.
        byte[] rows = { 0, 0, 255, 0, 255, 0, 0, 0,   255, 0, 0, 255, 255, 255, 0, 0 };
        // Bytes 0, 0, 255 are blue, green, red of red; since Color reads bottom-up, the loader
        // must turn these rows over and report a positive height.
        gtBitmap b = Load(Write("b.bmp", Bmp(2, -2, 24, new int[0], rows)));
        Assert.Equal(2, b.GetHeight());
        Assert.Equal(new[] { 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFFFF },
            new[] { Color(b, 0, 0), Color(b, 1, 0), Color(b, 0, 1), Color(b, 1, 1) });
    }

    static readonly Color[] colors = { System.Drawing.Color.Red, System.Drawing.Color.White, System.Drawing.Color.Blue, System.Drawing.Color.Black };

    string Gif()
    {
        string path = Path.Combine(dir, "c.gif");
        using (var bmp = new Bitmap(13, 9))
        {
            for (int y = 0; y < 9; y++)
                for (int x = 0; x < 13; x++)
                    bmp.SetPixel(x, y, colors[(x / 3 + y / 2) % 4]);
            bmp.Save(path, ImageFormat.Gif);
        }
        return path;
    }

    [Fact]
    public void Gif_GivesThePixelsSystemDrawingReads()
    {
        string path = Gif();
        gtBitmap b = Load(path);
        using (var check = new Bitmap(path))
        {
            Assert.Equal(13, b.GetWidth());
            Assert.Equal(9, b.GetHeight());
            for (int y = 0; y < 9; y++)
                for (int x = 0; x < 13; x++)
                    Assert.Equal(check.GetPixel(x, y).ToArgb() & 0xFFFFFF, Color(b, x, y));
        }
    }

    [Fact]
    public void InterlacedGif_GivesEachRowInPlace()
    {
        // 3 x 5 pixels of colour (x + y) % 4, stored in the interlaced row order 0, 4, 2, 1, 3. The
        // LZW codes are 3 bits: a clear code before every two pixels keeps the table from growing.
        int[] rgb = { 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFFFF };
        var codes = new System.Collections.Generic.List<int>();
        foreach (int y in new[] { 0, 4, 2, 1, 3 })
            for (int x = 0; x < 3; x++)
            {
                // Minimum code size 2 makes 4 the clear code and 5 the end code; groups of clear,
                // pixel, pixel give 8 clears for 15 pixels, 24 codes with the end.
                if (codes.Count % 3 == 0) codes.Add(4);
                codes.Add((x + y) % 4);
            }
        codes.Add(5);
        // 24 codes of 3 bits are 72 bits, 9 bytes, one sub-block.
        var data = new byte[(codes.Count * 3 + 7) / 8];
        for (int i = 0; i < codes.Count * 3; i++)
            data[i / 8] |= (byte)((codes[i / 3] >> (i % 3) & 1) << (i % 8));
        var s = new MemoryStream();
        s.Write(System.Text.Encoding.ASCII.GetBytes("GIF89a"), 0, 6);
        // Screen 3 by 5 in little-endian words; 0x81 sets a global colour table of 2^(1+1) = 4
        // entries, then background 0 and aspect 0.
        s.Write(new byte[] { 3, 0, 5, 0, 0x81, 0, 0 }, 0, 7);
        foreach (int c in rgb) s.Write(new[] { (byte)(c >> 16), (byte)(c >> 8), (byte)c }, 0, 3);
        // Image at 0,0 sized 3 by 5, 0x40 for interlaced rows, minimum code size 2, then the
        // sub-block length.
        s.Write(new byte[] { 0x2C, 0, 0, 0, 0, 3, 0, 5, 0, 0x40, 2, (byte)data.Length }, 0, 12);
        s.Write(data, 0, data.Length);
        s.Write(new byte[] { 0, 0x3B }, 0, 2);
        gtBitmap b = Load(Write("h.gif", s.ToArray()));
        // Rows 0, 4, 2, 1, 3 are the four interlace passes cut to five rows, so each row in place
        // shows the loader undid them.
        for (int y = 0; y < 5; y++)
            for (int x = 0; x < 3; x++)
                Assert.Equal(rgb[(x + y) % 4], Color(b, x, y));
    }

    [Fact]
    public void Window_GivesThatPartOfTheImage()
    {
        // 4 bits per pixel, 6 x 3: pixel value x + 3 y, bottom row first; the window starts at an
        // odd column so the half bytes shift.
        byte[] rows = { 0x67, 0x89, 0xAB, 0, 0x34, 0x56, 0x78, 0, 0x01, 0x23, 0x45, 0 };
        var palette = new int[16];
        // Grey i * 0x10101 gives each of the 16 values its own colour.
        for (int i = 0; i < 16; i++) palette[i] = i * 0x10101;
        foreach (string path in new[] { Write("d.bmp", Bmp(6, 3, 4, palette, rows)), Gif() })
        {
            gtBitmap full = Load(path);
            gtBitmap part = Load(path, 1, 1, 3, 5);
            Assert.Equal(3, part.GetWidth());
            // The window is clipped at the image's end: the BMP's 3 rows leave 2 from row 1, the
            // GIF's 9 leave all 5.
            Assert.Equal(Math.Min(5, full.GetHeight() - 1), part.GetHeight());
            for (int y = 0; y < part.GetHeight(); y++)
                for (int x = 0; x < 3; x++)
                    Assert.Equal(Color(full, x + 1, y + 1), Color(part, x, y));
        }
    }

    [Fact]
    public void SavedBmp_LoadsBackEqual()
    {
        gtBitmap b = Load(Gif());
        string path = Path.Combine(dir, "e.bmp");
        var saver = new gtImageSaver();
        saver.Save(b, new gtString(path));
        Assert.Equal(0, saver.GetErrNum());
        gtBitmap back = Load(path);
        // Header, palette and pixels are compared as one block of this many bytes from GetDIB.
        int size = 40 + back.GetPaletteSize() + back.GetImageSize();
        Assert.Equal(40 + b.GetPaletteSize() + b.GetImageSize(), size);
        for (int i = 0; i < size; i++)
            Assert.Equal(((byte*)b.GetDIB())[i], ((byte*)back.GetDIB())[i]);
    }

    [Fact]
    public void CodecManager_StaysWhileOwnedAndGoesWithItsLastOwner()
    {
        // The caller's manager keeps the caller's reference when an image IO moves to another one.
        var mine = new gtImageCodecManager();
        new gtImageIO(mine).SetCodecManager(new gtImageCodecManager());
        // A count of 1 shows the image IO let go of its reference to mine when it moved to the new
        // manager.
        Assert.Equal(1, mine.GetRefCnt());
        // The default saver owns its manager alone: once replaced, only the reference taken here is left.
        var saver = new gtImageSaver();
        gtImageCodecManager own = saver.GetCodecManager();
        saver.SetCodecManager(mine);
        Assert.Equal(1, own.GetRefCnt());
    }

    [Fact]
    public void Rle_StepsBackAndForthAcrossRows()
    {
        // 4 x 4 pixels of 8 bits, the bytes numbered 0 to 15 row by row.
        var b = new gtBitmap(4, 4, 8);
        for (int i = 0; i < 16; i++) b.GetImage()[i] = (byte)i;
        var it = new gtRle(b);
        it.SetY(1);
        // From row 1, PrevByte returns 1 and leaves byte 3, the end of the row before, current.
        Assert.Equal(1, it.PrevByte());
        Assert.Equal(3, it.GetByte());
        it.Reset();
        it.SetSteps(2, 2);
        it.NextStep();
        Assert.Equal(1, it.NextStep());
        Assert.Equal(new[] { 2, 8 }, new[] { it.GetY(), (int)it.GetByte() });
        Assert.Equal(1, it.PrevStep());
        Assert.Equal(new[] { 0, 3 }, new[] { it.GetY(), (int)it.GetByte() });
    }

    [Fact]
    public void Icon_SizeFollowsZoomAndSegmentWindowFollowsPoint()
    {
        var icon = new gtIcon();
        icon.SetBitmap(new gtBitmap(10, 20, 24));
        icon.SetZoom(2);
        icon.SetRotationDeg(0);
        // Zoom 2 doubles 10 x 20 to 20 x 40.
        Assert.Equal(new[] { 20, 40 }, new[] { icon.GetWidth(), icon.GetHeight() });
        icon.SetBitmap(null);

        var map = new gtMap();
        map.SetBitmap(new gtBitmap(300, 300, 24), 100, 100);
        icon.SetMap(map);
        icon.SetPoint(50, 50);
        // The lefts fit 100-pixel steps: point 50 gives 0, point 250 gives 200.
        Assert.Equal(0, icon.GetSegWin().GetLeft());
        icon.SetPoint(250, 250);
        Assert.Equal(200, icon.GetSegWin().GetLeft());
    }

    [Fact]
    public void NoImage_GivesError10011()
    {
        string path = Write("f.bmp", System.Text.Encoding.ASCII.GetBytes("no image in here, only text\n"));
        var loader = new gtImageLoader();
        Assert.False(loader.IsImage(new gtString(path)));
        loader.Load(new gtString(path));
        Assert.Equal(10011, loader.GetErrNum());
        var saver = new gtImageSaver();
        // Saving a valid image to a .png path gives the same error number.
        saver.Save(Load(Gif()), new gtString(Path.Combine(dir, "g.png")));
        Assert.Equal(10011, saver.GetErrNum());
    }
}
