/*
 * Holds one cell's data in public fields that other code or the Inspector fills in, caches its
 * Transform, and draws a scene-view icon picked from type and walkable.
 */
using UnityEngine;

public class PathfindingGrid : MonoBehaviour {
	
	public int x;
	public int y;
	public enum gridType{
		buidingArea,road,sidewalk,nothing
	}
	public gridType type;
	public gridType type2;
	public Build buildReference;
	public bool walkable = true;
	public Transform thisTransform;


	void Awake(){
		// Stays null until Awake runs, which does not happen in edit mode, so gizmo drawing reads
		// transform directly.
		thisTransform = transform;
	}
	
	void OnDrawGizmos(){

		// Only type picks the icon; any unwalkable cell shows wayBlock instead.
		switch (type) {
		case gridType.buidingArea :
			if(walkable){
			Gizmos.DrawIcon(transform.position, "building.png");
			}else{
				Gizmos.DrawIcon(transform.position,"wayBlock.png");
			}
			break;
		case gridType.road :
			if(walkable){
				Gizmos.DrawIcon(transform.position,"road.png");
			}else{
				Gizmos.DrawIcon(transform.position,"wayBlock.png");
			}
			break;
		case gridType.sidewalk :
			if(walkable){
				Gizmos.DrawIcon(transform.position,"sidewalk.png");
			}else{
				Gizmos.DrawIcon(transform.position,"wayBlock.png");
			}
			break;
		}
	}

}
