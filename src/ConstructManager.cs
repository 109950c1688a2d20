/*
 * Lets the player place a building on the pathfinding grid, and also places automatic houses.
 * Setting buildData enables the component. Each Update then casts a ray from the cursor onto the
 * grid, turns the footprint to face a neighbouring sidewalk, and lays out one preview tile per
 * footprint cell, plus one for the sidewalk when the building needs it. Tiles are coloured allow,
 * deny or door. A desktop click, or constructByTouch on mobile, calls onConstructThis, which
 * instantiates the prefab, marks the free cells as building area, links the sidewalk, charges the
 * cost and registers the build. IAConstructHouse takes the same path using a preset IAGridPosition
 * instead of the preview.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConstructManager : MonoBehaviour
{
	public Build[] stores;
	public Build[] environment;
	public Build[] services;
	
	public GameObject[] constructoids;
	
	public List<Build> in_construction   = new List<Build>();
	public List<Build> having_trouble    = new List<Build>();
	public List<Build> in_investigation  = new List<Build>();
	public List<Build> have_money        = new List<Build>();
	
	public Transform gridItem;
	public Material gridAllow; 
	public Material gridDeny;
	public Material gridDoor;
	public LayerMask gridLayer;	
	
	/// <summary>
	/// Preview tiles in creation order: footprint row by row at index y * width + x, then the
	/// sidewalk tile last when needed. Update and onConstructThis both rely on this order.
	/// </summary>
	private List<Transform> gridOrientation = new List<Transform>();
	
	private GameManager _gameManager;
	private UserInterface _userInterface;
	private PathfindingControl _pathControl;
	private BuildManager _buildManager;
	
	public Build IAHouse;
	/// <summary>
	/// Direction from the hovered cell to its sidewalk. It starts as +x and keeps its last value
	/// when no neighbour qualifies.
	/// </summary>
	private int lastOrientationX = 1;
	private int lastOrientationY;
	
	public IAGridPosition[] IAGridPositions;
		
	private Build _buildData;
	public Build buildData { 
		// Every assignment restarts placement and drops any preview of the previous building.
		set { _buildData = value; startConstruct(); } 
		get { return _buildData; }
	}	
	
	public Transform gridControlDoor {
		get {
			// Index doorInGridPosition is the footprint cell at x = door, y = 0, because the first
			// row fills indices 0 to width - 1.
			if (inConstructMode && gridOrientation[buildData.properties.doorInGridPosition] != null) {
				return gridOrientation[buildData.properties.doorInGridPosition];
			}
			return null;
		}
	}
	
	private bool inConstructMode;
	private bool showingOrientation;
	/// <summary>
	/// Reset to true with each new preview, so its first frame casts through the screen centre
	/// instead of the cursor.
	/// </summary>
	private bool rayStarting = true;
	private RaycastHit hit;
	
	private PathfindingGrid gridItemGrid;
	
	private bool allowToConstruct;
	
	void Awake()
	{
		_gameManager 	= GetComponent<GameManager>();
		_userInterface  = GetComponent<UserInterface>();
		_buildManager   = GetComponent<BuildManager>();
		_pathControl    = GameObject.FindWithTag("Pathfinding").GetComponent<PathfindingControl>();
		// Stays disabled until buildData is set.
		this.enabled  	= false;
	}
	
	private PathfindingGrid[] IAGrids;
	private bool isIAConstruction;
	private int IAXOrientation;
	private int IAYOrientation;
	
	private void startConstruct()
	{
		// destroyGridOrientation clears inConstructMode, so the flag is set again just after it.
		if (inConstructMode) destroyGridOrientation();
		
		inConstructMode = true;
		this.enabled    = true;
	}
	
	public void stopConstruct()
	{
		// Only acts while placing: it clears the preview, returns the player to idle and disables
		// the component.
		if (inConstructMode) {
			destroyGridOrientation();
			_gameManager.playerStatus = GameManager.PlayerStatusType.idle;
			this.enabled 			  = false;
		}
	}
	
	private void destroyGridOrientation()
	{
		if (gridOrientation.Count > 0) {
			foreach(Transform rmv in gridOrientation) {
				Destroy(rmv.gameObject);
			}
		}
		gridOrientation.Clear();
		// Clears placement state but leaves the component enabled and playerStatus unchanged.
		// Update then does nothing until buildData is set again.
		inConstructMode      = false;
		rayStarting          = true;
	   	allowToConstruct     = false;
	}
	
	void Update()
	{
		if (inConstructMode) {
			// Leaving building status, from anywhere, ends the preview.
			if (_gameManager.playerStatus != GameManager.PlayerStatusType.building) {
				destroyGridOrientation();
			} else {
				if (_buildData == null) {
					destroyGridOrientation();
					return;
				}
				
				int lx = Mathf.RoundToInt(_buildData.properties.size.x);
				int ly = Mathf.RoundToInt(_buildData.properties.size.y);
				
				// Tiles are created once per placement; later frames only move and recolour them.
				if (gridOrientation.Count == 0) {
					for(int y=0;y<ly;y++) {
						for(int x=0;x<lx;x++) {
							Transform pos = Instantiate(gridItem, Vector3.zero, Quaternion.identity) as Transform;
							gridOrientation.Add(pos);
						}
					}
					
					if (buildData.properties.needSideWalk) {
						Transform pos = Instantiate(gridItem, Vector3.zero, Quaternion.identity) as Transform;
						gridOrientation.Add(pos);
					}
					
					showingOrientation = true;
				}
				
				Vector3 MousePos = Input.mousePosition;
				
				// When input is blocked, the ray is cast through a point far outside the screen
				// instead of the cursor.
				if (!_userInterface.mouseOrTouchPermission()) {
					MousePos.x = -9999;
					MousePos.y = -9999;
				}
				
				Ray ray = Camera.main.ScreenPointToRay(MousePos);
				
				if (rayStarting) {
					ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width/2, Screen.height/2, 0));
					rayStarting = false;
				}
				
				// A miss leaves the tiles and allowToConstruct as the previous frame set them.
				if (Physics.Raycast(ray.origin, ray.direction, out hit, 150, gridLayer)) {
					if (!showingOrientation) {
						foreach(Transform rmv in gridOrientation) {
							rmv.renderer.enabled = true;
						}
						showingOrientation = true;
					}					
					// Starts true on each hit; any failing cell below turns it off.
					allowToConstruct     = true;
				
					float gridY = 0.41f;
					
					gridItemGrid = hit.collider.GetComponent<PathfindingGrid>();	
					
					int posX = gridItemGrid.x;
					int posY = gridItemGrid.y;
	
					// The checks run +x, -x, +y, -y, and each success overwrites the one before,
					// so with sidewalks on several sides the last match wins.
					getBestOrientation(posX, posY,  1, 0);
					getBestOrientation(posX, posY, -1, 0);
					getBestOrientation(posX, posY, 0, 1);
					getBestOrientation(posX, posY, 0, -1);
					
					int control = 0;
					

					for(int y=0;y<ly;y++) { // grid Y
						for(int x=0;x<lx;x++) { // grid X
							
							int doorOrientation = _buildData.properties.doorInGridPosition;
							
							// Offsets are relative to the hovered cell, with the door column at 0,
							// then rotated for the orientation; -y leaves them unrotated. Example:
							// door 0, orientation +x, cell x 1, y 0. The offsets 1,0 become 0,0
							// after negating y, then 0,1 after the swap, which lands 2 world units
							// along z.
							int orientateGridX = x - doorOrientation;
							int orientateGridY = y;
							
							if (lastOrientationX == 1) {
								orientateGridY *= -1;
								
								
								int back = orientateGridY;
								orientateGridY = orientateGridX;
								orientateGridX = back;
							} else if (lastOrientationX == -1) {
								int back = orientateGridY;
								orientateGridY = orientateGridX * -1;
								orientateGridX = back;
								
							} else if (lastOrientationY == 1) {
								orientateGridY *= -1;
								orientateGridX *= -1;
							}
							
							Vector3 gridPos      = new Vector3(((gridItemGrid.transform.position.x) + (orientateGridX*2)), gridY, ((gridItemGrid.transform.position.z) + (orientateGridY*2)));
							// A null cell hides its tile and refuses placement.
							PathfindingGrid cell  = _pathControl.getNodeT(gridPos);
							
							if (cell == null) {
								gridOrientation[control].renderer.enabled = false;
								
								allowToConstruct = false;
							} else {
								// An occupied or unwalkable cell refuses placement; the door test
								// only runs on free cells.
								if (cell.type != PathfindingGrid.gridType.nothing || !cell.walkable) {
									gridOrientation[control].renderer.sharedMaterial = gridDeny;
									allowToConstruct = false;
								} else if (x == doorOrientation && y == 0) {
									gridOrientation[control].renderer.sharedMaterial = gridDoor;
									
									Vector3 angle = Vector3.zero;
									
									// Same angles as onConstructThis, so the door tile turns with
									// the building: -y 90, -x 180, +y -90, +x 0.
									if (lastOrientationY == -1) {
										angle = new Vector3(0, 90, 0);
									} else if (lastOrientationX == -1) {
										angle = new Vector3(0, 180, 0);
									} else if (lastOrientationY == 1) {
										angle = new Vector3(0, -90, 0);
									}
									
									gridOrientation[control].transform.rotation = Quaternion.Euler(angle);
									
								} else {
									gridOrientation[control].renderer.sharedMaterial = gridAllow;
								}
								
								if (!gridOrientation[control].renderer.enabled) gridOrientation[control].renderer.enabled = true;
								gridOrientation[control].position = gridPos;
							}
							
							
							// control follows the creation order, so after the loops it indexes
							// the sidewalk tile.
							control ++;
						}
					}
					
					// The sidewalk tile sits on the neighbour in the chosen direction and must be
					// of sidewalk type.
					PathfindingGrid checkSideWalk = _pathControl.getNodeGrid(posX + lastOrientationX, posY + lastOrientationY);
					if (buildData.properties.needSideWalk) {
					
						
						if (checkSideWalk == null) {
							gridOrientation[control].renderer.enabled = false;
						
							allowToConstruct = false;
						} else {
													
							if (checkSideWalk.type != PathfindingGrid.gridType.sidewalk) {
								gridOrientation[control].renderer.sharedMaterial = gridDeny;
							
								allowToConstruct = false;
							} else {
								gridOrientation[control].renderer.sharedMaterial = gridAllow;
							}
						
							if (!gridOrientation[control].renderer.enabled) gridOrientation[control].renderer.enabled = true;
						
							Vector3 walkSidePos = checkSideWalk.gameObject.transform.position;										
							
							walkSidePos.y = gridY;
							gridOrientation[control].position           = walkSidePos;
							
						}
					}
					
					// Desktop confirms with a left click; mobile goes through constructByTouch
					// instead.
					if (allowToConstruct && Input.GetMouseButtonDown(0) && _gameManager.inputType == GameManager.InputStyleType.desktop) {
						onConstructThis(gridItemGrid.transform.position);
					}
				}
			}
		}
	}
	
	public void constructByTouch()
	{
		// Builds on the cell kept from the last Update hit.
		if (allowToConstruct && inConstructMode) {
			if (_gameManager.inputType == GameManager.InputStyleType.mobile) {
				onConstructThis(gridItemGrid.transform.position);
			}
		}
	}
	
	private void getBestOrientation(int posX, int posY, int orientationX, int orientationY)
	{
		// Only a walkable sidewalk neighbour changes the stored direction.
		PathfindingGrid check = _pathControl.getNodeGrid(posX + orientationX, posY + orientationY);
		if (check != null && check.type == PathfindingGrid.gridType.sidewalk && check.walkable) {
			lastOrientationX = orientationX;
			lastOrientationY = orientationY;
		}
	}

	
	private void onConstructThis(Vector3 pos)
	{
		// Angle stays 0 for +x. Automatic houses take their orientation from the preset, player
		// builds from the preview.
		Vector3 angle = Vector3.zero;
				
		if (isIAConstruction) {
			if (IAYOrientation == -1) {
				angle = new Vector3(0, 90, 0);
			} else if (IAXOrientation == -1) {
				angle = new Vector3(0, 180, 0);
			} else if (IAYOrientation == 1) {
				angle = new Vector3(0, -90, 0);
			}
			
		} else {
			if (lastOrientationY == -1) {
				angle = new Vector3(0, 90, 0);
			} else if (lastOrientationX == -1) {
				angle = new Vector3(0, 180, 0);
			} else if (lastOrientationY == 1) {
				angle = new Vector3(0, -90, 0);
			}
		}
		
		
		GameObject buildThisO;
		
		if (isIAConstruction) {
			buildThisO = Instantiate(IAHouse.gameObject, pos, Quaternion.Euler(angle)) as GameObject;
		} else {
			buildThisO = Instantiate(_buildData.gameObject, pos, Quaternion.Euler(angle)) as GameObject;
		}
		
		Build buildThis = buildThisO.GetComponent<Build>();
		
		if (isIAConstruction) {
			for(int x=0;x<IAGrids.Length;x++) {
				// Free preset cells become building area owned by the new build; the sidewalk cell
				// is linked back to it.
				if (IAGrids[x].type == PathfindingGrid.gridType.nothing) {
						_pathControl.setObstacle(IAGrids[x].x, IAGrids[x].y, PathfindingGrid.gridType.buidingArea);
						buildThis.gridOcupation.Add(IAGrids[x]);
					} else if (IAGrids[x].type == PathfindingGrid.gridType.sidewalk) {
						IAGrids[x].buildReference = buildThis;
						buildThis.sideWalk = IAGrids[x];
					}
			}
		} else {
			for(int add=0;add<gridOrientation.Count;add++) {
				// Looks up the cell under each preview tile, so the sidewalk tile supplies the
				// sidewalk link.
				PathfindingGrid cell  = _pathControl.getNode(gridOrientation[add].transform.position);								
				
				if (cell.type == PathfindingGrid.gridType.nothing) {
					_pathControl.setObstacle(cell.x, cell.y, PathfindingGrid.gridType.buidingArea);
					buildThis.gridOcupation.Add(cell);
				} else if (cell.type == PathfindingGrid.gridType.sidewalk) {
					cell.buildReference = buildThis;
					buildThis.sideWalk = cell;
				}
			}
		}
		
		// Only player builds cost money and clear the preview.
		if (!isIAConstruction) MainGame.globalMoney -= buildThis.properties.cost;
		
		if (!isIAConstruction) destroyGridOrientation();
		buildThis.startConstruction(true);
		_buildManager.addBuild(buildThis);
		
		// Cleared so the next placement goes back to using the preview.
		if (isIAConstruction) isIAConstruction = false;
	}
	
	public bool IAConstructHouse()
	{
		if (IAGridPositions.Length > 0) {
			// Tries one random preset only; if its cells are not all walkable, it returns false
			// without trying others.
			int choice = Random.Range(0, IAGridPositions.Length);
			
			if (IAGridPositions[choice].Test()) {
				
				isIAConstruction = true;
				IAXOrientation   = IAGridPositions[choice].orientationX;
				IAYOrientation   = IAGridPositions[choice].orientationY;
				
				IAGrids = IAGridPositions[choice].grids;

				onConstructThis(IAGridPositions[choice].door.thisTransform.position);
				return true;
			}
			
		}
				
		return false;
	}
	
	public void removeGridPositions(PathfindingGrid g)
	{
		// Frees the obstacle using the type the cell currently holds.
		_pathControl.removeObstacle(g.x, g.y, g.type);
	}
	
}
