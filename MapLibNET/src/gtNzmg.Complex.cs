/*
 * Complex subtraction, part by part, written into cr, which is returned so calls can nest.
 */
namespace MapLibNET
{
	internal partial class gtNzmg
	{
		private unsafe static nz_complex* csub(nz_complex* cr, nz_complex* c1, nz_complex* c2)
		{
			cr->real = c1->real - c2->real;
			cr->imaginary = c1->imaginary - c2->imaginary;
			return cr;
		}
	}
}
