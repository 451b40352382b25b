using System.Runtime.InteropServices;

namespace MapLibNET;

/// <summary>
/// A complex number for the New Zealand Map Grid series; the imaginary part follows the real one.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct nz_complex
{
    public double real;
    public double imaginary;
}



internal partial class gtNzmg
{

    /// <summary>
    /// Writes the sum into cr and returns cr so calls can be nested; cr may alias c1 or c2 since
    /// each part is read before it is written.
    /// </summary>
    unsafe static nz_complex* cadd(nz_complex *cr, nz_complex *c1, nz_complex *c2)
    {
        cr->real = c1->real + c2->real;
        cr->imaginary = c1->imaginary + c2->imaginary;
        return cr;
    }
    // calculates the scalar product of a complex number c1 and scalar sc
    // the result is returned in cr
    static unsafe nz_complex * cscale(nz_complex *cr, nz_complex *c1, double sc)
    {
        cr->real = c1->real * sc;
        cr->imaginary = c1->imaginary * sc;
        return cr;
    }

    // The New Zealand Map Grid (published by Land Information New Zealand) on New Zealand
    // Geodetic Datum 1949, International 1924 ellipsoid: origin 41 S 173 E, false northing
    // 6023150 m, false easting 2510000 m. Complex coefficients stand as real, imaginary pairs.
    const double NZMG_A = 6378388.0, NZMG_N0 = 6023150.0, NZMG_E0 = 2510000.0, NZMG_LAT0 = -41.0;
    const double NZMG_LON0 = 173.0 * Module.M_PI / 180.0;
    static readonly double[] s_a = { 0.6399175073, -0.1358797613, 0.063294409, -0.02526853, 0.0117879, -0.0055161, 0.0026906, -0.001333, 0.00067, -0.00034 };
    static readonly double[] s_b = { 0.7557853228, 0.0, 0.249204646, 0.003371507, -0.001541739, 0.041058560, -0.10162907, 0.01727609, -0.26623489, -0.36249218, -0.6870983, -1.1651967 };
    static readonly double[] s_c = { 1.3231270439, 0.0, -0.577245789, -0.007809598, 0.508307513, -0.112208952, -0.15094762, 0.18200602, 1.01418179, 1.64497696, 1.9660549, 2.5127645 };
    static readonly double[] s_d = { 1.5627014243, 0.5185406398, -0.03333098, -0.1052906, -0.0368594, 0.007317, 0.01220, 0.00394, -0.0013 };

    static unsafe nz_complex * cmult(nz_complex *cr, nz_complex *c1, nz_complex *c2)
    {
        double re = c1->real * c2->real - c1->imaginary * c2->imaginary;
        cr->imaginary = c1->real * c2->imaginary + c1->imaginary * c2->real;
        cr->real = re;
        return cr;
    }

    static unsafe nz_complex * cdiv(nz_complex *cr, nz_complex *c1, nz_complex *c2)
    {
        double d = c2->real * c2->real + c2->imaginary * c2->imaginary;
        nz_complex t;
        t.real = c2->real / d;
        t.imaginary = -c2->imaginary / d;
        return cmult(cr, c1, &t);
    }

    /// <summary>
    /// Sums coef[k] * start * z^k for k from first, each term scaled by (k + 1 + shift) when weigh
    /// is set: the series themselves (start = z) and the two sums of the Newton step.
    /// </summary>
    static unsafe nz_complex m_series(double[] coef, nz_complex z, nz_complex start, int first, bool weigh, int shift)
    {
        nz_complex sum, c, term;
        nz_complex power = start;
        sum.real = sum.imaginary = 0.0;
        for (int k = 0; k < coef.Length / 2; k++)
        {
            if (k >= first)
            {
                c.real = coef[2 * k];
                c.imaginary = coef[2 * k + 1];
                cmult(&term, &c, &power);
                if (weigh) cscale(&term, &term, k + 1 + shift);
                cadd(&sum, &sum, &term);
            }
            cmult(&power, &power, &z);
        }
        return sum;
    }

    /// <summary>
    /// Latitude and longitude in radians (NZGD 1949) to NZMG northing and easting in metres.
    /// </summary>
    public static unsafe void GeodToNzmg(double lat, double lon, double *northing, double *easting)
    {
        double dphi = (lat * 180.0 / Module.M_PI - NZMG_LAT0) * 3600.0e-5;
        double sum = 0.0, power = dphi;
        for (int i = 0; i < s_a.Length; i++) { sum += s_a[i] * power; power *= dphi; }
        nz_complex z;
        z.real = sum;
        z.imaginary = lon - NZMG_LON0;
        nz_complex r = m_series(s_b, z, z, 0, false, 0);
        *northing = NZMG_N0 + r.real * NZMG_A;
        *easting = NZMG_E0 + r.imaginary * NZMG_A;
    }

    /// <summary>
    /// NZMG northing and easting in metres to latitude and longitude in radians (NZGD 1949):
    /// a first guess from the inverse series, refined by two Newton steps.
    /// </summary>
    public static unsafe void NzmgToGeod(double northing, double easting, double *lat, double *lon)
    {
        nz_complex z0, z, num, den, one;
        z0.real = (northing - NZMG_N0) / NZMG_A;
        z0.imaginary = (easting - NZMG_E0) / NZMG_A;
        z = m_series(s_c, z0, z0, 0, false, 0);
        one.real = 1.0;
        one.imaginary = 0.0;
        for (int it = 0; it < 2; it++)
        {
            // num = z0 + sum (k-1) b_k z^k for k from 2; den = sum k b_k z^(k-1) for k from 1.
            num = m_series(s_b, z, z, 1, true, -1);
            cadd(&num, &num, &z0);
            den = m_series(s_b, z, one, 0, true, 0);
            cdiv(&z, &num, &den);
        }
        double sum = 0.0, power = z.real;
        for (int i = 0; i < s_d.Length; i++) { sum += s_d[i] * power; power *= z.real; }
        *lat = (NZMG_LAT0 + sum * 1.0e5 / 3600.0) * Module.M_PI / 180.0;
        *lon = NZMG_LON0 + z.imaginary;
    }
}
