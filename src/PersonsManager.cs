/*
 * Spawns random pedestrians in a loop: each takes a random route, appears at its start node at
 * height yStart and is sent toward its end.
 */
using UnityEngine;
using System.Collections;

public class PersonsManager : MonoBehaviour {
	
	public GridWays[] ways;
	
	public Transform[] persons;
	
	public float yStart = 0.74f;
	
	private PathfindingControl _pathControl;
	
	[System.Serializable]
	public class GridWays{
		public int startPosX;
		public int startPosY;
		
		public int endPosX;
		public int endPosY;
	}
	
	void Start () 
	{
		_pathControl = GameObject.FindWithTag("Pathfinding").GetComponent<PathfindingControl>();
	
		SendMessage("aleatoryPerson");
	}
	
	IEnumerator aleatoryPerson()
	{
		// Integer Random.Range excludes the maximum, so waits are 3 to 7 whole seconds.
		yield return new WaitForSeconds(Random.Range(3,8));
		
		GridWays way = ways[Random.Range(0,ways.Length)];
		
		Vector3 pos = _pathControl.getNodeGrid(way.startPosX, way.startPosY).transform.position;
		pos.y = yStart;
		
		Transform person = Instantiate(persons[Random.Range(0,persons.Length)], pos, Quaternion.identity) as Transform;
		
		person.GetComponent<Person>().settingTarget(way.endPosX, way.endPosY);
		
		// Re-sends the message to schedule the next spawn.
		SendMessage("aleatoryPerson");
	}
}
