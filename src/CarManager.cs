/*
 * Spawns a bus when the clock reaches hour 10 and at least ten stores are complete, listening for
 * hour changes from Start until OnDestroy. The bus appears at the grid node of the first segment
 * start in BuildManager's busWay and is given that way as its route.
 */
using UnityEngine;

public class CarManager : MonoBehaviour
{
	public Vehicle car;
	public Vehicle bus;
	private PathfindingControl _pathControl;
	private BuildManager _buildManager;
	
	void Start()
	{
		_pathControl   = GameObject.FindWithTag("Pathfinding").GetComponent<PathfindingControl>();
		_buildManager = GameObject.FindWithTag("GameController").GetComponent<BuildManager>();
				
		CylerexActivity.addListener("timerEventHourChange", hourEventHandler);
	}
	
	void OnDestroy()
	{
		CylerexActivity.removeListener("timerEventHourChange", hourEventHandler);
	}
	
	private void hourEventHandler(CylerexEvent ev)
	{
		if (TimerManager.hour == 10 && _buildManager.buildStoreCompleted >= 10) {
			VehicleWays way = _buildManager.busWay;
			// The start coordinates are cut to int before the grid lookup.
			PathfindingGrid thisVehicleStart = _pathControl.getNodeGrid((int)way.ways[0].start.x, (int)way.ways[0].start.y);
			
			Vehicle put = Instantiate(bus, thisVehicleStart.thisTransform.position, Quaternion.identity) as Vehicle;
			put.vehicleWay = way;
		}
	}
}
