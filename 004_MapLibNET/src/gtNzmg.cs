namespace MapLibNET;



internal class gtNzmg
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
    unsafe static nz_complex * csub(nz_complex *cr, nz_complex *c1, nz_complex *c2)
    {
        cr->real = c1->real - c2->real;
        cr->imaginary = c1->imaginary - c2->imaginary;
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
}
