using UnityEngine;
using System.Collections.Generic;

public class Person : MonoBehaviour {

	// Variables relacionadas al interes
	public Build.BuildCategory interesting; // es la preferencia del cliente...
	
	// Variables relacionadas al grid y pathfinding
	PathfindingControl _pathControl;
	public Vector3 targetPos;
	public PathfindingGrid.gridType typeWalk; // para que camine por caminos... varia por npc
	BuildManager _buildManager;

    public Material[] cloths;
	
	// variables activas 
	public Transform itemCloth;
	public Transform thisTransform;
	Animation anim;
	List<Vector3> targetWay = new List<Vector3>();
	bool found;
	int moveNextNode;
	Vector3 doorBehindPosition;
	Build storeToEnter;
	public float personVelocity = 0.6f;
	public bool entering;
	Vector3 previous;
	public bool haveAnimation = true;
	public bool buy = true;

	void Awake(){
		_pathControl = GameObject.FindWithTag("Pathfinding").GetComponent<PathfindingControl>();
		_buildManager = GameObject.FindWithTag("GameController").GetComponent<BuildManager>();
		anim = animation;
		if(haveAnimation){
			anim.Play("idle");
		}
        itemCloth.renderer.sharedMaterial = cloths[Random.Range(0, cloths.Length)];
		thisTransform = transform;
		itemCloth.renderer.enabled = false;
	}

	public void setInterest (Build.BuildCategory interest, BuildManager _myManager) {
		interesting = interest; // ej: tal persona tiene interes en chucherias
		_buildManager = _myManager;

		List<Build> buildFound = _myManager.builds.FindAll(i =>
               (i.buildType == Build.BuildTypeStyle.store || i.buildType == Build.BuildTypeStyle.service)
		       && i.properties.category == interesting && i.isOpen == true);

		if(buildFound.Count > 0){
			Build buildFind = buildFound[Random.Range(0, buildFound.Count)];
			targetPos = buildFind.sideWalk.transform.position;
			buy = false;
            getWayToTarget();
		}else{
            findExit();
		}
	}

	public void Initialize(Vector3 pos){
		thisTransform.position = pos;
		if(haveAnimation) anim.Stop();
		enabled = true;
		itemCloth.renderer.enabled = true;
	}
	
	void Update(){
		if(found){ // recien salio o estaba buscando salida... voy derecho hasta el final
			gotoTarget();
		}else if(entering && !buy){ // se esta acercando a la parte interna de una de las tiendas - esta comprando
			if(Vector3.Distance(thisTransform.position, doorBehindPosition) > 0.2f){ // me sigo moviendo
				walkAnim();
				thisTransform.position = Vector3.MoveTowards(thisTransform.position, doorBehindPosition,
				                                             Time.deltaTime * personVelocity);
			}else{ // ya llegue al objetivo
				if(haveAnimation){
					if(!anim.IsPlaying("idle")){
						anim.Play("idle");
					}
				}
			}
			lookToTarget(doorBehindPosition);

		}else if(entering && buy){ // ya compre y me voy
			walkAnim();
			if(Vector3.Distance(thisTransform.position, previous) > 0.2f){ // me sigo moviendo
				thisTransform.position = Vector3.MoveTowards(thisTransform.position, previous,
				                                             Time.deltaTime * personVelocity);
				lookToTarget(previous);
			}else{ // ya llegue al objetivo
				findExit();
				entering = false;
			}
		}
	}

	void walkAnim(){
		if(haveAnimation){
			if(!anim.IsPlaying("walking")){
				anim.Play("walking");
			}
		}
	}

	void gotoTarget(){
		walkAnim();

		Vector3 posToGo = targetWay[moveNextNode];
		posToGo.y += 0.01f;
		lookToTarget(posToGo);
		// Ajusto la distancia al publico
		if(Vector3.Distance(thisTransform.position, posToGo) > 0.4f){
			thisTransform.position = Vector3.MoveTowards(thisTransform.position, posToGo,
			                                             Time.deltaTime * personVelocity);
		}else{ // estoy en el cuadrado correspondiente
			// puede ser que este en la puerta de una tienda?
			PathfindingGrid myGrid = _pathControl.getNode(targetWay[moveNextNode]);

			if(moveNextNode < targetWay.Count - 1){ // me sigo moviendo
				moveNextNode ++;
			}else{ // se termino el recorrido
				if(!buy){
					if(myGrid.buildReference == null){
						findExit();
					}else{ // si no es null, existe un edificio aca...
						if(!decideEnterInHouse(myGrid.buildReference)){
							findExit();
						}
					}
				}else{
					found = false;
					_buildManager.removeClient();
					hideMe();
				}
			}
		}
	}

	void hideMe(){
		enabled = false;
		itemCloth.renderer.enabled = false;
		if(haveAnimation) anim.Stop();
		thisTransform.position = BuildManager.stackPosition;
		if(_buildManager.peopleSelected == this){
			_buildManager.peopleSelected = null;
		}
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

	bool decideEnterInHouse(Build build){
		if(build.buildType == Build.BuildTypeStyle.store || build.buildType == Build.BuildTypeStyle.service){
			if(build.isOpen && build.buildStatus == Build.BuildStatusType.ready && 
			   build.clients_inside.Count < build.properties.capacity){
				int decideEnter = 40;
				if(interesting == build.properties.category){ // si tengo el mismo interes, alta probabilidad de entrar
					decideEnter = 85;
				}
				if(!buy){ // todavia no compre, mas probabilidad de entrar
					decideEnter += 10;
				}else{ 
					decideEnter -= 30;
				}
				int randomE = Random.Range(1, 100);
				if(randomE < decideEnter){ // change de entrar
                    enterInStore(build);
					return true;
				}
			}
		}

		return false;
	}
	
	void findExit() {
		moveNextNode = 0;
		buy = true;
		Vector2 posXY =  _buildManager.peopleWays[Random.Range(0,_buildManager.peopleWays.Length)];

        settingTarget((int)posXY.x, (int)posXY.y);
	}

	void enterInStore(Build store){
		storeToEnter = store; // guardo para luego
		doorBehindPosition = storeToEnter.doorBehind.position;
		if(!storeToEnter.clients_inside.Contains(this)){
			storeToEnter.clients_inside.Add(this);
		}
		entering = true;
		previous = thisTransform.position;
		found = false;
	}	

	public void exitToStore(){
		buy = true;
		entering = true;
	}

    public void settingTarget(int posX, int posY)
    {
        PathfindingGrid node = _pathControl.getNodeGrid(posX, posY);
        targetPos = node.thisTransform.position;
        getWayToTarget();
    }

	void getWayToTarget(){
		targetWay = _pathControl.findPath(thisTransform.position, targetPos, typeWalk, false);
		if (targetWay != null && targetWay.Count > 0)
		{
			found = true;
			moveNextNode = 0;
		}else{
			found = false;
		}
	}

}
