namespace MapLibNET
{

using System;
using System.Runtime.InteropServices;

/// <summary>
/// This class manages a window size. It is used internally and should not be used externally.
/// </summary>
/*! \file gtWindow.h
\brief Main Header File for Manages a gtWindow.

This class manages a window size. It is used internally and should not be used externally. */ 
unsafe internal partial class gtWindow : gtObject
{
private int m_left;
private int m_top;
private int m_width;
private int m_height;
/// <summary>
/// This function sets the left border of the window.
/// </summary>
/// <param name="left">the left border</param>
/*! \fn void SetLeft( int left );
    \brief This function sets the left border of the window.
    \param left the left border
*/ 
public void SetLeft( int left )
{
    m_left = left;
}//end SetLeft

/// <summary>
/// This function sets the top border of the window.
/// </summary>
/// <param name="top">the top border</param>
/*! \fn void SetTop( int top );
    \brief This function sets the top border of the window.
    \param top the top border
*/ 
public void SetTop( int top )
{
    m_top = top;
}//end SetTop

/// <summary>
/// This function sets the width of the window.
/// </summary>
/// <param name="width">the width of the window</param>
/*! \fn void SetWidth( int width );
    \brief This function sets the width of the window.
    \param width the width of the window
*/ 
public void SetWidth( int width )
{
    m_width = width;
}//end SetWidth

/// <summary>
/// This function sets the height of the window.
/// </summary>
/// <param name="height">the height of the window</param>
/*! \fn void SetHeight( int height );
    \brief This function sets the height of the window.
    \param height the height of the window
*/ 
public void SetHeight( int height )
{
    m_height = height;
}//end SetHeight

/// <summary>
/// This function gets the left border.
/// </summary>
/// <returns>Returns the <em>left border</em>.</returns>
/*! \fn int GetLeft( );
    \brief This function gets the left border.
    \return Returns the <em>left border</em>.
*/ 
public int GetLeft()
{
    return m_left;
}//end GetLeft

/// <summary>
/// This function gets the top border.
/// </summary>
/// <returns>Returns the <em>top border</em>.</returns>
/*! \fn int GetTop( );
    \brief This function gets the top border.
    \return Returns the <em>top border</em>.
*/ 
public int GetTop()
{
    return m_top;
}//end GetTop

/// <summary>
/// This function gets the width.
/// </summary>
/// <returns>Returns the <em>width</em>.</returns>
/*! \fn int GetWidth( );
    \brief This function gets the width.
    \return Returns the <em>width</em>.
*/ 
public int GetWidth()
{
    return m_width;
}//end GetWidth

/// <summary>
/// This function gets the height.
/// </summary>
/// <returns>Reutrns the <em>height</em>.</returns>
/*! \fn int GetHeight( );
    \brief This function gets the height.
    \return Reutrns the <em>height</em>.
*/ 
public int GetHeight()
{
    return m_height;
}//end GetHeight

/// <summary>
/// This function gets the right border, the m_left + the m_width - 1.
/// </summary>
/// <returns>Returns the <em>right border</em>.</returns>
/*! \fn int GetRight( );
    \brief This function gets the right border, the m_left + the m_width - 1.
    \return Returns the <em>right border</em>.
*/ 
public int GetRight()
{
    // Right and bottom are inclusive edges: left 10 and width 5 give right 14.
    return (m_width + m_left - 1);
}//end GetRight

/// <summary>
/// This function gets the bottom border the m_top + m_height - 1.
/// </summary>
/// <returns>Returns the <em>bottom border</em>.</returns>
/*! \fn int GetBottom( );
    \brief This function gets the bottom border the m_top + m_height - 1.
    \return Returns the <em>bottom border</em>.
*/ 
public int GetBottom()
{
    return (m_height + m_top - 1);
}//end GetBottom

/// <summary>
/// This funtion is depricated. Do not use.
/// </summary>
/// <param name="left">the left border</param>
/// <param name="top">the top border</param>
/// <param name="width">the width, excluding the border offset</param>
/// <param name="height">the height, excluding the border offset</param>
/*! \fn void SetBounds( int left,int top,int width,int height );
    \brief This funtion is depricated. Do not use.
    \param left the left border
    \param top the top border
    \param width the width, excluding the border offset
    \param height the height, excluding the border offset
*/ 
public void SetBounds( int left,int top,int width,int height )
{
    m_left = left;
    m_top = top;
    m_width = width;
    m_height = height;
}//end SetBounds

/// <summary>
/// This function compares against fields against the passed objects fields.
/// </summary>
/// <param name="other_window">pointer to the object to compare against.</param>
/// <returns>Returns <see cref="MapLibAPI.TRUE"/> if all fields are the same, otherwise returns <see cref="MapLibAPI.FALSE"/>.</returns>
/*! \fn bool Compare( gtWindow* other_window );
    \brief This function compares against fields against the passed objects fields.
    \param other_window pointer to the object to compare against.
    \return Returns #TRUE if all fields are the same, otherwise returns #FALSE.
*/ 
[return: MarshalAs(UnmanagedType.U1)]
public bool Compare( gtWindow other_window )
{
bool bret;
int itmp;
    bret = false;
    if (other_window != null)
    {
      if ((m_left == other_window.m_left) && (m_top == other_window.m_top) && (m_width == other_window.m_width) && (m_height == other_window.m_height))
       itmp = 1;
      else
       itmp = 0;
      // A null window always compares unequal.
      bret = (byte)itmp != 0;
    }//end if
    return bret;
}//end Compare

/// <summary>
/// This funtion determines whether this window <em>Overlaps</em> the passed window.
/// </summary>
/// <param name="other_window">Pointer to the window to test this window against.</param>
/// <returns>Returns <see cref="MapLibAPI.TRUE"/> if the windows <em>Overlap</em>.</returns>
/*! \fn bool Overlaps( gtWindow* other_window );
    \brief This funtion determines whether this window \a Overlaps the passed window.
    \param other_window Pointer to the window to test this window against.
    \return Returns #TRUE if the windows \a Overlap.
*/ 
[return: MarshalAs(UnmanagedType.U1)]
public bool Overlaps( gtWindow other_window )
{
int itmp;
    // Edges are inclusive, so windows that share only one edge column or row count as overlapping.
    // A null window is not accepted.
    if ((m_left <= other_window.GetRight()) &&
        (other_window.m_left <= GetRight()) &&
        (m_top <= other_window.GetBottom()) &&
        (other_window.m_top <= GetBottom()))
     itmp = 1;
    else
     itmp = 0;
    return ((byte)itmp != 0);
}//end Overlaps

/// <summary>
/// This function tightens this window INSIDE the passwd per the datum window
/// </summary>
/// <param name="frame">the window to make this window fit inside of</param>
/*! \fn void SetInside( gtWindow* frame );
    \brief This function tightens this window INSIDE the passwd per the datum window
    \param frame the window to make this window fit inside of
*/ 
public void SetInside( gtWindow frame )
{
    int datum=frame.m_left;
    if (m_left < datum)
    {
      // Trimming the left side shrinks the width by the same amount so the right edge stays put:
      // left 5 width 20 inside left 10 gives left 10 width 15.
      m_width = m_width - datum + m_left;
      m_left = datum;
    }//end if
    datum = frame.m_top;
    if (m_top < datum)
    {
      m_height = m_height - datum + m_top;
      m_top = datum;
    }//end if
    // The clip uses the updated left edge, so the right edge becomes the frame's inclusive right
    // edge. A window entirely outside the frame can be left with a zero or negative size.
    if (GetRight() > frame.GetRight())
    {
      m_width = frame.m_left - m_left + frame.m_width;
    }//end if
    if (GetBottom() > frame.GetBottom())
    {
      m_height = frame.m_top - m_top + frame.m_height;
    }//end if
}//end SetInside

public void __dtor()
{
    System.GC.SuppressFinalize(this);
}//end DESTRUCTOR

};//end gtWindow

}//end MapLibNET
