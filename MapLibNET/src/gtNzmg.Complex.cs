namespace MapLibNET
{
	internal partial class gtNzmg
	{
		private unsafe static nz_complex* csub(nz_complex* cr, nz_complex* c1, nz_complex* c2)
		{
			*(double*)cr = *(double*)c1 - *(double*)c2;
			*(double*)(((long)cr) + 8) = *(double*)(((long)c1) + 8) - *(double*)(((long)c2) + 8);
			return cr;
		}
	}
}
