namespace MapLibNET;

using System;


internal partial class gtRle
{
    /// <summary>
    /// Iterator over bitmap rows and bytes: Ity is the row, Itx the byte within it, IterImage the
    /// start of row Ity.
    /// </summary>
    protected int Itx;
    protected int Ity;
    protected int Stepx;
    protected int Stepy;
    protected unsafe byte* IterImage;
    protected gtBitmap ima;

    unsafe public gtRle(gtBitmap image)
    {
        ima = image;
        IterImage = image.GetImage();
        Ity = 0;
        Itx = 0;
        Stepy = 0;
        Stepx = 0;
    }
    unsafe public gtRle()
    {
        ima = null;
        IterImage = null;
        Ity = 0;
        Itx = 0;
        Stepy = 0;
        Stepx = 0;
    }

    public gtBitmap GetBitmap() { return ima; }

    // iterators
    public int ItOK()
    {
        gtBitmap temp = (ima);
        if (temp != null)
            return temp.IsInside(Itx, Ity) ? 1 : 0;
        else
            return 0;
    }

    unsafe public void Reset()
    {
        gtBitmap temp = (ima);
        if (temp != null)
            IterImage = temp.GetImage();
        else
            IterImage = null;
        Ity = 0;
        Itx = 0;
    }
    /// <summary>
    /// Moves to the last stored row for walking backwards.
    /// </summary>
    unsafe public void Upset()
    {
        Itx = 0;
        gtBitmap temp = ima;
        Ity = temp.GetHeight() - 1;
        IterImage = (temp.GetHeight() - 1) * temp.GetWidthBytes() + temp.GetImage();
    }
    // sets a row data
    unsafe public void SetRow(byte *buf, int n)
    {
        int copy;
        if (n < 0)
            copy = ima.GetWidthBytes();
        else
            copy = Math.Min(n, ima.GetWidthBytes());

        byte *address = IterImage;
        if (address != null){
            sbyte *dst;
            sbyte *src;
            int i = copy;
            for (dst = (sbyte*)address, src=(sbyte *)buf; i != 0; i--)
                *dst++ = *src++;
        }
    }
    unsafe public byte *GetRow(int n)
    {
        SetY(n);
        return IterImage;
    }
    unsafe public byte *GetRow() { return IterImage; }
    /// <summary>
    /// Copies n bytes with no cap at the row width; n of zero or less copies nothing.
    /// </summary>
    unsafe public void GetRow(byte *buf, int n)
    {
        if (buf != null && n > 0){
            sbyte * dst;
            sbyte * src;
            int i= n;
            for (dst = (sbyte *)buf, src = (sbyte *)IterImage; i != 0; i--)
                *dst++ = *src++;
        }
    }
    // return byte
    unsafe public byte GetByte()
    {
        return *(Itx + IterImage);
    }
    unsafe public void SetByte(byte b)
    {
        *(Itx + IterImage) = b;
    }

    unsafe public int NextRow()
    {
        if (++Ity >= ima.GetHeight())
            return 0;
        gtBitmap temp = ima;
        IterImage = temp.GetWidthBytes() + IterImage;
        return 1;
    }
    unsafe public int PrevRow()
    {
        if (--Ity < 0)
            return 0;
        IterImage = IterImage - ima.GetWidthBytes();
        return 1;
    }
    /// <summary>
    /// Past the last byte of a row it moves to the next row with Itx at 0; returns 0 after the last
    /// row.
    /// </summary>
    unsafe public int NextByte()
    {
        if (++Itx < ima.GetWidthBytes())
            return 1;
        if (++Ity < ima.GetHeight()){
            gtBitmap temp = ima;
            IterImage = temp.GetWidthBytes() + IterImage;
            Itx = 0;
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// On moving to the previous row Itx becomes 0, not the last byte.
    /// </summary>
    unsafe public int PrevByte()
    {
        if (--Itx >= 0)
            return 1;
        if (--Ity >= 0){
            IterImage = IterImage - ima.GetWidthBytes();
            Itx = 0;
            return 1;
        }
        return 0;
    }
    public void SetSteps(int x, int y) { Stepx = x; Stepy = y; }
    public void SetSteps(int x) { Stepx = x; Stepy = 0; }
    unsafe public void GetSteps(int *x, int *y) { *x = Stepx; *y = Stepy; }
    /// <summary>
    /// Ity only advances by Stepy, so with Stepy 0 it stays on the same row index while IterImage
    /// still moves one row.
    /// </summary>
    unsafe public int NextStep()
    {
        if ((Itx += Stepx) < ima.GetWidthBytes())
            return 1;
        if ((Ity += Stepy) < ima.GetHeight()) {
            gtBitmap temp = ima;
            IterImage = temp.GetWidthBytes() + IterImage;
            Itx = 0;
            return 1;
        }
        return 0;
    }
    unsafe public int PrevStep()
    {
        if ((Itx -= Stepx) >= 0)
            return 1;
        if ((Ity -= Stepy) >= 0){
            gtBitmap temp = ima;
            if (Ity<temp.GetHeight()) {
                IterImage = IterImage - temp.GetWidthBytes();
                Itx = 0;
                return 1;
            }
        }
        return 0;
    }
    /// <summary>
    /// Accepts y equal to the height, which points one row past the data.
    /// </summary>
    public unsafe void SetY(int y)
    {
        if (y >= 0 && y <= ima.GetHeight()){
            Ity = y;
            gtBitmap temp = ima;
            IterImage = (temp.GetWidthBytes() * y + temp.GetImage());
        }
    }
    unsafe public int GetY() { return Ity; }
    public unsafe int GetBitmapWidth()
    {
        return ((BITMAPINFOHEADER*) ima.GetBitmapInfo()) -> biWidth;
    }
    public unsafe short GetBitmapDepth()
    {
        return (short) ((BITMAPINFOHEADER*) ima.GetBitmapInfo())->biBitCount;
    }

public void DestroyRle()
{
    System.GC.SuppressFinalize(this);
    Finalize();
}

}
