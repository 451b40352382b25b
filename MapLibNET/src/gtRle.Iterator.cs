/*
 * Walks the bitmap ima through the cursor Itx, Ity and the row pointer IterImage. Upset puts the
 * cursor at column 0 of the last row in memory. The row methods copy bytes to or from the row
 * IterImage points at.
 */
namespace MapLibNET;

using System;


internal partial class gtRle
{
    protected int Itx;

    // iterators
    public int ItOK()
    {
        if (ima != null)
            return ima.IsInside(Itx, Ity) ? 1 : 0;
        else
            return 0;
    }

    unsafe public void Upset()
    {
        Itx = 0;
        gtBitmap temp = ima;
        Ity = temp.GetHeight() - 1;
        // The row address is the image start plus (height - 1) rows of GetWidthBytes each; for a
        // 3-row bitmap with 12-byte rows that is 24 bytes in.
        IterImage = (temp.GetHeight() - 1) * temp.GetWidthBytes() + temp.GetImage();
    }
    // sets a row data
    unsafe public void SetRow(byte *buf, int n)
    {
        int copy;
        // A negative count copies a whole row; otherwise the count is capped at the row width.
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

}
