namespace MapLibNET
{

using System;
using System.Runtime.InteropServices;

/// <summary>
/// This class is used by <see cref="gtPointDraw" /> for positioning. It should not be used.
/// </summary>
/*! \file gtPoint.h
\brief Main Header File for Manages a gtPoint.

This class is used by \a gtPointDraw for positioning. It should not be used. */ 
unsafe internal partial class gtPoint : gtObject
{
private double m_dblX;
private double m_dblY;
/// <summary>
/// This function gets the integer X position.
/// </summary>
/// <returns>Returns the <em>integer x</em> position.</returns>
/*! \fn int GetX( );
    \brief This function gets the integer X position.
    \return Returns the <em>integer x</em> position.
*/ 
public int GetX()
{
    // The cast truncates toward zero, so -1.7 gives -1, not -2.
    return (int)m_dblX;
}//GetX

/// <summary>
/// This function gets the integer Y position.
/// </summary>
/// <returns>Returns the <em>integer y</em> position.</returns>
/*! \fn int GetY( );
    \brief This function gets the integer Y position.
    \return Returns the <em>integer y</em> position.
*/ 
public int GetY()
{
    return (int)m_dblY;
}//end GetY

/// <summary>
/// This function sets the integer X position.
/// </summary>
/// <param name="x">The integer x position.</param>
/*! \fn void SetX( int x );
    \brief This function sets the integer X position.
    \param x The integer x position.
*/ 
public void SetX( int x )
{
    m_dblX = (double)x;
}//end SetX

/// <summary>
/// This function sets the integer Y position.
/// </summary>
/// <param name="y">The integer y position</param>
/*! \fn void SetY( int y );
    \brief This function sets the integer Y position.
    \param y The integer y position
*/ 
public void SetY( int y )
{
    m_dblY = (double)y;
}//end SetY

/// <summary>
/// This function gets the double X position.
/// </summary>
/// <returns>Returns the <em>double x</em> position.</returns>
/*! \fn double GetDoubleX( );
    \brief This function gets the double X position.
    \return Returns the <em>double x</em> position.
*/ 
public double GetDoubleX()
{
    return m_dblX;
}//end GetDoubleX

/// <summary>
/// This function gets the double Y position.
/// </summary>
/// <returns>Returns the <em>double y</em> position.</returns>
/*! \fn double GetDoubleY( );
    \brief This function gets the double Y position.
    \return Returns the <em>double y</em> position.
*/ 
public double GetDoubleY()
{
    return m_dblY;
}//end GetDoubleY

/// <summary>
/// This function sets a double X position.
/// </summary>
/// <param name="x">The double x position.</param>
/*! \fn void SetDoubleX( int x );
    \brief This function sets a double X position.
    \param x The double x position.
*/ 
public void SetDoubleX( int x )
{
    // Despite the name this takes an int, so no fractional position can be set through it.
    m_dblX = (double)x;
}//end SetDoubleX

/// <summary>
/// This function sets a double Y position.
/// </summary>
/// <param name="y">The double y position.</param>
/*! \fn void SetDoubleY( int y );
    \brief This function sets a double Y position.
    \param y The double y position.
*/ 
public void SetDoubleY( int y )
{
    m_dblY = (double)y;
}//end SetDoubleY

/// <summary>
/// This function compares two points to see if the are the same
/// </summary>
/// <param name="v">the gtPoint compare against this point with.</param>
/// <returns>Returns <see cref="MapLibAPI.TRUE"/> if the points are the same.</returns>
/*! \fn bool Compare( gtPoint v );
    \brief This function compares two points to see if the are the same
    \param v the gtPoint compare against this point with.
    \return Returns \a TRUE if the points are the same.
*/ 
[return: MarshalAs(UnmanagedType.U1)]
public bool Compare( gtPoint v )
{
int tmp;
    // Exact double equality is used, with no tolerance. A null point is not accepted.
    if (m_dblX == v.m_dblX && m_dblY == v.m_dblY) tmp = 1; else tmp = 0;
    return (byte)tmp != 0;
}//end Compare

public void __dtor()
{
    System.GC.SuppressFinalize(this);
}//end DESTRUCTOR

};//end gtPoint

}//end MapLibNET
