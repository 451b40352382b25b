using System.Runtime.InteropServices;

// The tests use the library's internal classes (gtString, gtFile, gtBitmap, gtMap, ...).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace MapLibNET
{
    /// <summary>
    /// Size, segment size and scale state of a map as the package stores it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct gt_map_header
    {
        public int width;
        public int height;
        public int seg_width;
        public int seg_height;
        public int projection;
        public int scaled;
        public int compression;
        public short datum;
        public short grid;
    }

    /// <summary>
    /// The affine scale of projections 0 and 1: e = dedx * x + dedy * y + origo_e, n likewise.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct gt_map_header_ex
    {
        public double dedx;
        public double dedy;
        public double dndx;
        public double dndy;
        public double origo_e;
        public double origo_n;
    }

    /// <summary>
    /// The polar scale (projection 2): the pole at (x0, y0), radius (n - n0) * drdn, angle
    /// (e - e0) * dvde.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct gt_map_header_polar
    {
        public double x0;
        public double y0;
        public double e0;
        public double n0;
        public double dvde;
        public double drdn;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct gt_icon_header
    {
        public int width;
        public int height;
        public int offset_x;
        public int offset_y;
        public int compression;
    }

    /// <summary>
    /// Precedes each metadata entry: the key's length, then the value's; the bytes follow.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct gt_meta_chunk_header
    {
        public int key_size;
        public int value_size;
    }
}
