/*
 * Drives a vehicle along a fixed chain of grid legs and removes it at the end, with a bus variant
 * that stops once to release passengers. Awake converts the dropIn and dropPeople cells to world
 * positions, Start joins every leg into one route, and Update advances along it each frame. A bus
 * that comes within reach of its stop pauses while the dropPeopleHere coroutine places pooled
 * Person objects at the people cell and gives each one an interest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class VehicleWays {
	/// <summary>
	/// Each entry is one leg, given by start and end grid cells and walked in array order.
	/// </summary>
	public BuildManager.Ways[] ways;
}

public class Vehicle : MonoBehaviour {

	// Variables relacionadas al grid y pathfinding
	public PathfindingGrid.gridType typeWalk; // para que camine por caminos... varia por npc
	PathfindingControl _pathControl;
	public VehicleWays vehicleWay; // recorro cada uno de los caminos en orden
	public Vector3 targetPos;
	public Material[] cloths; // clothes of the NPC
	public Person clients;
	public Transform itemCloth; // Hold the mesh to assign cloth to NPC
	/// <summary>
	/// Layers checked by the forward raycast; a hit holds the vehicle in place so it waits behind
	/// whatever is ahead.
	/// </summary>
	public LayerMask vehicleMask;

	// variables activas 
	Transform thisTransform;
	List<Vector3> targetWay = new List<Vector3>();
	bool found;
	int moveNextNode;
	public float personVelocity = 0.6f;
	BuildManager _buildManager;
	public bool isBus;
	public Vector2 dropIn;
	public Vector2 dropPeople;
	Vector3 posToDrop;
	Vector3 posPeople;
	/// <summary>
	/// dropped makes the stop happen only once per vehicle, and dropping keeps it stopped until the
	/// coroutine finishes.
	/// </summary>
	bool dropped;
	bool dropping;

	void Awake(){
		_pathControl = GameObject.FindWithTag("Pathfinding").GetComponent<PathfindingControl>();
		_buildManager = GameObject.FindWithTag("GameController").GetComponent<BuildManager>();
		itemCloth.renderer.sharedMaterial = cloths[Random.Range(0, cloths.Length)];
		thisTransform = transform;
		posToDrop = _pathControl.getNodeGrid((int)dropIn.x,(int)dropIn.y).thisTransform.position;
		posPeople = _pathControl.getNodeGrid((int)dropPeople.x,(int)dropPeople.y).thisTransform.position;
	}

	void Start(){
		if(isBus){
			_buildManager.GetComponent<AudioManager>().playFx(AudioManager.FxType.bus);
		}
		getWayToTarget();
	}

	void lookToTarget(Vector3 look)
	{
		var posMe = thisTransform.position;
		var target = new Vector3(look.x, posMe.y, look.z);
		
		// Determine which direction to rotate towards
		var targetDirection = target - posMe;
		
		// if zero, turn towards the default rotation
		var targetRotation = targetDirection != Vector3.zero ? 
			Quaternion.LookRotation(targetDirection):
			Quaternion.Euler(Vector3.zero);
		
		// Smoothly Rotate towards the target point
		thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation,
		                                                    targetRotation, 10 * Time.deltaTime);
	}

	/// <summary>
	/// Only stores the cell's world position; the route that Update follows comes from vehicleWay.
	/// </summary>
	public void settingTarget(int posX, int posY)
	{
		PathfindingGrid node = _pathControl.getNodeGrid(posX, posY);
		targetPos = node.gameObject.transform.position;
	}
	
	void getWayToTarget(){
		targetWay = getTotalWay(vehicleWay);
		if (targetWay != null && targetWay.Count > 0)
		{
			found = true;
			moveNextNode = 0;
		}
	}

	List<Vector3> getTotalWay(VehicleWays Vways){
		List<Vector3> thisWay = new List<Vector3>();
		
		for(int i = 0; i < Vways.ways.Length; i++){
			List<Vector3> waysTemporal =  _pathControl.findPath(
				_pathControl.getNodeGrid((int)Vways.ways[i].start.x, (int)Vways.ways[i].start.y).transform.position,
				_pathControl.getNodeGrid((int)Vways.ways[i].end.x, (int)Vways.ways[i].end.y).transform.position,
				typeWalk, false);
			// Legs are appended as returned, so the route is the paths of the legs laid end to
			// end.
			thisWay.AddRange(waysTemporal);
		}

		return thisWay;
	}

	void Update()
	{
		if (found)
		{
			gotoTarget();
		}
	}

	void gotoTarget()
	{
		Vector3 posToGo = targetWay[moveNextNode];
		posToGo.y += 0.01f;
		lookToTarget(posToGo);

		// el bus se detiene en la parada y deja gente
		if(Vector3.Distance(thisTransform.position, posToDrop) < 0.7f && isBus){
			// The first arrival starts the drop and skips movement; later frames return while
			// dropping is true, and once it clears, the bus drives on past the stop.
			if(!dropped){
				dropping = true;
				dropped = true;
				StartCoroutine("dropPeopleHere");
				return;
			}
			if(dropping){
				return;
			}
		}
		
		// A node counts as reached within 0.7 units, a wider margin than the 0.4 the walkers use.
		if(Vector3.Distance(thisTransform.position, posToGo) > 0.7f){
			if(!Physics.Raycast(thisTransform.position, thisTransform.forward, 2, vehicleMask)){
				thisTransform.position = Vector3.MoveTowards(thisTransform.position, posToGo,
				                                             Time.deltaTime * personVelocity);
			}
		}else{
            if (moveNextNode < targetWay.Count - 1)
            {
                moveNextNode++;
            }else {
				found = false;
				Destroy(gameObject);
			}
		}
	}

	IEnumerator dropPeopleHere(){
		// Integer Random.Range excludes the upper bound, so this draws 6 to 9 attempts.
		int ranPeople = Random.Range(6, 10);
		int enterCount = 0;
		while(enterCount < ranPeople){
			enterCount ++;
			// Every attempt counts even when the pool returns null, and the one-second wait
			// follows only a placed client. A bus that draws 7 with 3 clients available therefore
			// stops for about 3 seconds.
			Person currClient = _buildManager.getNextClientAvailable();
			if(currClient != null){
				currClient.Initialize(posPeople);
				currClient.setInterest(_buildManager.getInteresting(), _buildManager);
				yield return new WaitForSeconds(1);
			}
		}
		dropping = false;
	}
}
