namespace MapLibNET
{
using System;

/// <summary>
/// This class manages the pen.
/// </summary>
/*! \file gtPen.h
\brief Main Header File for Manages a gtPen.

This class manages the pen. */ 
unsafe internal partial class gtPen : gtObject
{
/// <summary>
/// Color parts are stored as given; no range limit is applied.
/// </summary>
private short m_red;
private short m_green;
private short m_blue;
private short m_width;
private int m_style;
private int m_modified_count;
/// <summary>
/// This function gets the red value of the pen.
/// </summary>
/// <returns>Returns the <em>red</em> value of the pen.</returns>
/*! \fn short GetRed( );
    \brief This function gets the red value of the pen.
    \return Returns the <em>red</em> value of the pen.
*/ 
public short GetRed()
{
    return m_red;
}//end GetRed

/// <summary>
/// This function gets the green value of the pen.
/// </summary>
/// <returns>Returns the <em>green</em> value of the pen.</returns>
/*! \fn short GetGreen( );
    \brief This function gets the green value of the pen.
    \return Returns the <em>green</em> value of the pen.
*/ 
public short GetGreen()
{
    return m_green;
}//end GetGreen

/// <summary>
/// This function gets the blue value of the pen.
/// </summary>
/// <returns>Returns the <em>blue</em> value of the pen.</returns>
/*! \fn short GetBlue( );
    \brief This function gets the blue value of the pen.
    \return Returns the <em>blue</em> value of the pen.
*/ 
public short GetBlue()
{
    return m_blue;
}//end GetBlue

/// <summary>
/// This function gets the width of the line the pen makes.
/// </summary>
/// <returns>Returns the <em>width</em> of the line the pen makes.</returns>
/*! \fn short GetWidth( );
    \brief This function gets the width of the line the pen makes.
    \return Returns the <em>width</em> of the line the pen makes.
*/ 
public short GetWidth()
{
    return m_width;
}//end GetWidth

/// <summary>
/// This function sets the red value of the pen.
/// </summary>
/// <param name="v">The value of <em>red</em> to set the pen to.</param>
/*! \fn void SetRed( short v );
    \brief This function sets the red value of the pen.
    \param v The value of \a red to set the pen to.
*/ 
public void SetRed( short v )
{
    m_modified_count++;
    m_red = v;
}//end SetRed

/// <summary>
/// This function sets the green value of the pen.
/// </summary>
/// <param name="v">the value of <em>green</em> to set the pen to.</param>
/*! \fn void SetGreen( short v );
    \brief This function sets the green value of the pen.
    \param v the value of \a green to set the pen to.
*/ 
public void SetGreen( short v )
{
    m_modified_count++;
    m_green = v;
}//end SetGreen

/// <summary>
/// This function sets the blue value of the pen.
/// </summary>
/// <param name="v">The value of <em>blue</em> to set the pen to.</param>
/*! \fn void SetBlue( short v );
    \brief This function sets the blue value of the pen.
    \param v The value of \a blue to set the pen to.
*/ 
public void SetBlue( short v )
{
    m_modified_count++;
    m_blue = v;
}//end SetBlue

/// <summary>
/// This function sets the width of the line the pen makes in pixels.
/// </summary>
/// <param name="v">The <em>width</em> of the line the pen makes.</param>
/*! \fn void SetWidth( short v );
    \brief This function sets the width of the line the pen makes in pixels.
    \param v The \a width of the line the pen makes.
*/ 
public void SetWidth( short v )
{
int itmp;
    m_modified_count++;
    // Negative widths are stored as their magnitude: -3 becomes 3. -32768 does not fit back into a
    // short after negation and wraps to -32768.
    if (v < 0)
      itmp = -v;
    else
      itmp = v;
    m_width = (short)itmp;
}//end SetWidth

/// <summary>
/// This function gets the style of the pen. This is reserved for internal use.
/// </summary>
/// <returns>Returns the <em>style</em> of the pen.</returns>
/*! \fn int GetStyle( );
    \brief This function gets the style of the pen. This is reserved for internal use.
    \return Returns the <em>style</em> of the pen.
*/ 
public int GetStyle()
{
    return m_style;
}//end GetStyle

/// <summary>
/// This function copies a pen.
/// </summary>
/// <param name="src">This is the source pen that the copy will be performed from.</param>
/*! \fn void Copy( gtPen* src );
    \brief This function copies a pen.
    \param src This is the source pen that the copy will be performed from.
*/ 
public void Copy( gtPen src )
{
    // The style and the source's modified count are not copied; this pen's count still rises by
    // one.
    m_modified_count++;
    m_red = src.m_red;
    m_green = src.m_green;
    m_blue = src.m_blue;
    m_width = src.m_width;
}//end Copy

/// <summary>
/// This function gets the modified count.
/// This incriments each time a attribute is changed.
/// </summary>
/// <returns>Returns the <em>modified count</em>.</returns>
/*! \fn long GetModifiedCount( );
    \brief This function gets the modified count.
    This incriments each time a attribute is changed.
    \return Returns the <em>modified count</em>.
*/ 
public int GetModifiedCount()
{
    return m_modified_count;
}//end GetModifiedCount

public void __dtor()
{
    System.GC.SuppressFinalize(this);
}//end DESTRUCTOR

};//end gtPen

}//end MapLibNET
