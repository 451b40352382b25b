namespace MapLibNET
{

using System;
using System.Runtime.InteropServices;

/// <summary>
/// This class manages a brush.
/// </summary>
/*! \file gtBrush.h
\brief Main Header File for Manages a gtBrush.

This class manages a brush. */ 
unsafe internal partial class gtBrush : gtObject
{
/// <summary>
/// The documented range 0 to 255 is not enforced; values are stored as given.
/// </summary>
private int m_red;
private int m_green;
private int m_blue;
private bool m_transparent;
private int m_style;
private int m_modified_count;
/// <summary>
/// This function gets the red value of the brush.
/// </summary>
/// <returns>Returns the <em>red value</em> of the brush.</returns>
/*! \fn int GetRed( );
    \brief This function gets the red value of the brush.
    \return Returns the <em>red value</em> of the brush.
*/ 
public int GetRed()
{
    return m_red;
}//end GetRed

/// <summary>
/// This function gets the green value of the brush.
/// </summary>
/// <returns>Returns the <em>green value</em> of the brush.</returns>
/*! \fn int GetGreen( );
    \brief This function gets the green value of the brush.
    \return Returns the <em>green value</em> of the brush.
*/ 
public int GetGreen()
{
    return m_green;
}//end GetGreen

/// <summary>
/// This function gets the blue value of the brush.
/// </summary>
/// <returns>Returns the <em>blue value</em> of the brush.</returns>
/*! \fn int GetBlue( );
    \brief This function gets the blue value of the brush.
    \return Returns the <em>blue value</em> of the brush.
*/ 
public int GetBlue()
{
    return m_blue;
}//end GetBlue

/// <summary>
/// This function sets the red value of the brush.
/// </summary>
/// <param name="v">The <em>red value</em> to set the brush to in the range <em>0 - 255</em>.</param>
/*! \fn void SetRed( int v );
    \brief This function sets the red value of the brush.
    \param v The \a red value to set the brush to in the range 0 - 255.
*/ 
public void SetRed( int v )
{
    m_modified_count++;
    m_red = v;
}//end SetRed

/// <summary>
/// This function sets the green value of the brush.
/// </summary>
/// <param name="v">The <em>green value</em> to set the brush to in the range <em>0 - 255</em>.</param>
/*! \fn void SetGreen( int v );
    \brief This function sets the green value of the brush.
    \param v The \a green value to set the brush to in the range 0 - 255.
*/ 
public void SetGreen( int v )
{
    m_modified_count++;
    m_green = v;
}//end SetGreen

/// <summary>
/// This function sets the blue value of the brush.
/// </summary>
/// <param name="v">The <em>blue value</em> to set the brush to in the range <em>0 - 255</em>.</param>
/*! \fn void SetBlue( int v );
    \brief This function sets the blue value of the brush.
    \param v The \a blue value to set the brush to in the range 0 - 255.
*/ 
public void SetBlue( int v )
{
    m_modified_count++;
    m_blue = v;
}//end SetBlue

/// <summary>
/// This function gets the transparent status of the brush.
/// If transparent the objects that use this brush will not be drawn filled in.
/// </summary>
/// <returns>Returns <see cref="MapLibAPI.TRUE"/> if the brush is transparent.</returns>
/*! \fn bool GetTransparent();
    \brief This function gets the transparent status of the brush.
    If transparent the objects that use this brush will not be drawn filled in.
    \return Returns TRUE if the brush is transparent.
*/ 
[return: MarshalAs(UnmanagedType.U1)]
public bool GetTransparent()
{
    return m_transparent;
}//end GetTransparent
/// <summary>
/// This function sets the transparent status of the brush. Set this to <see cref="MapLibAPI.TRUE"/> and
/// the brush will be <em>transparent</em>, otherwise it will be <em>solid</em>.
/// </summary>
/// <param name="v">The boolean value determining whether the brush will be transparent or not.</param>
/*! \fn void SetTransparent( bool v );
    \brief This function sets the transparent status of the brush. Set this to TRUE and
    the brush will be transparent, otherwise it will be solid.
    \param v The boolean value determining whether the brush will be transparent or not.
*/ 
public void SetTransparent( [MarshalAs(UnmanagedType.U1)] bool v )
{
    m_modified_count++;
    m_transparent = v;
}//end SetTransparent

/// <summary>
/// This function copyies a brush from one to another.
/// </summary>
/// <param name="src">The pointer to the brush to copy.</param>
/*! \fn void Copy( gtBrush* src );
    \brief This function copyies a brush from one to another.
    \param src The pointer to the brush to copy.
*/ 
public void Copy( gtBrush src )
{
    // The style is not copied, and the count rises by one whatever changed.
    m_modified_count++;
    m_red = src.m_red;
    m_green = src.m_green;
    m_blue = src.m_blue;
    m_transparent = src.m_transparent;
}//end Copy

/// <summary>
/// This function gets the modified count. This count gets incremented each time something
/// is changed or modified in the brush.
/// </summary>
/// <returns>Returns the <em>modified count</em>.</returns>
/*! \fn long GetModifiedCount( );
    \brief This function gets the modified count. This count gets incremented each time something
    is changed or modified in the brush.
    \return Returns the <em>modified count</em>.
*/ 
public int GetModifiedCount()
{
    return m_modified_count;
}//end GetModifiedCount

/// <summary>
/// This function gets the style for the brush, this is a internal function and should be left alone.
/// </summary>
/// <returns>Returns the <em>style</em> of the brush.</returns>
/*! \fn int GetStyle( );
    \brief This function gets the style for the brush, this is a internal function and should be left alone.
    \return Returns the <em>style</em> of the brush.
*/ 
public int GetStyle()
{
    return m_style;
}//end GetStyle

public void __dtor()
{
    System.GC.SuppressFinalize(this);
}//end DESTRUCTOR

};//end gtBrush

}//end MapLibNET
