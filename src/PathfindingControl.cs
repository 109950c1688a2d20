/*
 * Indexes the PathfindingGrid cells below this object by their x and y, finds cells from world
 * positions and shortest four-direction paths over the walkable cells of one type.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathfindingControl : MonoBehaviour
{
	/// <summary>
	/// Cells indexed by (x - minX, y - minY), so coordinates need not start at 0; gaps stay null.
	/// </summary>
	private PathfindingGrid[,] grid;
	private PathfindingGrid[] cells;
	private int minX;
	private int minY;
	
	private static readonly int[] dirX = { 1, -1, 0, 0 };
	private static readonly int[] dirY = { 0, 0, 1, -1 };
	
	/// <summary>
	/// Runs on the first lookup and not again from lookups, so cells added later stay unindexed;
	/// the street's 24 by 7 cells give a 24 by 7 array, and of two cells at the same coordinates
	/// the later wins.
	/// </summary>
	public void setConfig()
	{
		cells = GetComponentsInChildren<PathfindingGrid>();
		
		if (cells.Length == 0) {
			grid = new PathfindingGrid[0, 0];
			return;
		}
		
		minX = cells[0].x;
		minY = cells[0].y;
		int maxX = cells[0].x;
		int maxY = cells[0].y;
		
		foreach(PathfindingGrid c in cells) {
			minX = Mathf.Min(minX, c.x);
			minY = Mathf.Min(minY, c.y);
			maxX = Mathf.Max(maxX, c.x);
			maxY = Mathf.Max(maxY, c.y);
		}
		
		grid = new PathfindingGrid[maxX - minX + 1, maxY - minY + 1];
		
		foreach(PathfindingGrid c in cells) {
			grid[c.x - minX, c.y - minY] = c;
		}
	}
	
	public PathfindingGrid getNodeGrid(int x, int y)
	{
		if (grid == null) setConfig();
		
		int ix = x - minX;
		int iy = y - minY;
		
		if (ix < 0 || iy < 0 || ix >= grid.GetLength(0) || iy >= grid.GetLength(1)) return null;
		
		return grid[ix, iy];
	}
	
	public PathfindingGrid getNodeT(Vector3 pos)
	{
		if (grid == null) setConfig();
		if (cells.Length == 0) return null;
		
		PathfindingGrid c = cells[0];
		// Assumes 2-unit spacing from the first cell: with it at (0, 0) at the origin, (7.2, 0,
		// 4.9) rounds 3.6 and 2.45 to cell (4, 2); off the grid gives null.
		int ix = c.x + Mathf.RoundToInt((pos.x - c.transform.position.x) / 2f);
		int iy = c.y + Mathf.RoundToInt((pos.z - c.transform.position.z) / 2f);
		
		return getNodeGrid(ix, iy);
	}
	
	/// <summary>
	/// Nearest cell by x and z over all cells, so it returns a cell even far off the grid, and null
	/// only when there are none.
	/// </summary>
	public PathfindingGrid getNode(Vector3 pos)
	{
		if (grid == null) setConfig();
		
		PathfindingGrid best = null;
		float bestDist = float.MaxValue;
		
		foreach(PathfindingGrid c in cells) {
			Vector3 p = c.transform.position;
			float dx = p.x - pos.x;
			float dz = p.z - pos.z;
			float dist = dx * dx + dz * dz;
			
			if (dist < bestDist) {
				bestDist = dist;
				best = c;
			}
		}
		
		return best;
	}
	
	/// <summary>
	/// Breadth-first between the cells nearest from and to; with every step costing one, end first
	/// leaves the queue on a fewest-step path, listed as cell positions from start to end, one
	/// point if they coincide, empty if unreachable.
	/// </summary>
	public List<Vector3> findPath(Vector3 from, Vector3 to, PathfindingGrid.gridType walkType, bool flag)
	{
		List<Vector3> path = new List<Vector3>();
		
		PathfindingGrid start = getNode(from);
		PathfindingGrid end = getNode(to);
		
		if (start == null || end == null) return path;
		
		Dictionary<PathfindingGrid, PathfindingGrid> cameFrom = new Dictionary<PathfindingGrid, PathfindingGrid>();
		Queue<PathfindingGrid> open = new Queue<PathfindingGrid>();
		
		cameFrom[start] = null;
		open.Enqueue(start);
		
		while (open.Count > 0) {
			PathfindingGrid current = open.Dequeue();
			
			if (current == end) {
				for(PathfindingGrid c = end; c != null; c = cameFrom[c]) {
					path.Add(c.transform.position);
				}
				path.Reverse();
				return path;
			}
			
			for(int d=0;d<4;d++) {
				PathfindingGrid next = getNodeGrid(current.x + dirX[d], current.y + dirY[d]);
				
				if (next != null && !cameFrom.ContainsKey(next) && next.walkable && (next.type == walkType || next.type2 == walkType)) {
					cameFrom[next] = current;
					open.Enqueue(next);
				}
			}
		}
		
		return path;
	}
	
	public void setObstacle(int x, int y, PathfindingGrid.gridType type)
	{
		PathfindingGrid cell = getNodeGrid(x, y);
		
		if (cell != null) {
			cell.type     = type;
			cell.walkable = false;
		}
	}
	
	public void removeObstacle(int x, int y, PathfindingGrid.gridType type)
	{
		PathfindingGrid cell = getNodeGrid(x, y);
		
		// Clears only a cell blocked with the same type, and the cleared cell becomes nothing, not
		// the type it had before setObstacle.
		if (cell != null && cell.type == type) {
			cell.type     = PathfindingGrid.gridType.nothing;
			cell.walkable = true;
		}
	}
	
}
