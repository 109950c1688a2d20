/*
 * Preset site for an automatic house; Test passes only when it has cells and every cell is
 * walkable.
 */
using UnityEngine;

[System.Serializable]
public class IAGridPosition
{
	public PathfindingGrid[] grids;
	public PathfindingGrid door;
	
	public int orientationX;
	public int orientationY;
	
	public bool Test()
	{
		if (grids.Length > 0) {
			for(int p=0;p<grids.Length;p++) {
				if (!grids[p].walkable) return false;
			}
			
			return true;
		}
		
		return false;
	}
}
