using System.Runtime.InteropServices;

namespace MapLibNET
{
    /// <summary>
    /// A datum's shift to WGS 84 through geocentric coordinates (position vector convention):
    /// translations in metres, rotations in radians, scale in parts per million.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct gtDatum
    {
        public double delta_x;
        public double delta_y;
        public double delta_z;
        public double rot_x;
        public double rot_y;
        public double rot_z;
        public double scale;
        public bool transformable;
    }

    /// <summary>
    /// An ellipsoid: semi-major axis in metres and eccentricity squared.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct gtEllipsoid
    {
        public double e2;
        public double semi_major_axis;
    }

    /// <summary>
    /// A grid: its projection (algorithm), the datum it is drawn on (0: the position's own datum),
    /// false origin in metres, angles in radians and the scale factor at the origin.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct gtGrid
    {
        public short algorithm;
        public short datum_inx;
        public double false_easting;
        public double false_northing;
        public double longitude_of_origin;
        public double latitude_of_origin;
        public double latitude_sp1;
        public double latitude_sp2;
        public double scale_factor;
    }
}
