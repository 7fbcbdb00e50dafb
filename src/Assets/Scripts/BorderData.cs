using UnityEngine;
using System.Collections;

//which edges of a cell border the board (set up by GameBoard when it builds the level borders)
public class BorderData
{
	/// <summary>
	/// Each flag is set only on an empty cell whose neighbour on that side holds a tile.
	/// </summary>
	public bool DoUpperEdge;
	public bool DoLowerEdge;
	public bool DoLeftEdge;
	public bool DoRightEdge;
}
