/*
 * Walks a non-customer character from its spawn cell to a randomly chosen far exit on the
 * pathfinding grid, then destroys it. Awake caches the managers and the spawn cell. Start picks an
 * exit and asks PathfindingControl for a route, after a one-second delay for objects tagged trief.
 * Once found is set, Update steps along that route each frame. On reaching the last node it tells
 * EventManager or BuildManager, depending on isRiotman and isAgent, before destroying itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Npcs : MonoBehaviour {

    // Variables relacionadas al grid y pathfinding
    PathfindingControl _pathControl;
    public Vector3 targetPos;
    public PathfindingGrid.gridType typeWalk; // para que camine por caminos... varia por npc
    public bool isRiotman;
    public bool isAgent;
    BuildManager _buildManager;
    EventManager _eventManager;

    // variables activas 
    Transform thisTransform;
    /// <summary>
    /// Cell under the spawn position, read once in Awake; findExit measures distance from here, not
    /// from the current position.
    /// </summary>
    PathfindingGrid myGridPos;
    List<Vector3> targetWay = new List<Vector3>();
    bool found;
    int moveNextNode;
    public float personVelocity = 0.6f;
    public float walkingAnimationVelocity = 1f;
    public bool haveAnimation = true;

    void Awake() {
        _buildManager = GameObject.FindWithTag("GameController").GetComponent<BuildManager>();
        _eventManager = _buildManager.GetComponent<EventManager>();
        // Requires scene objects tagged GameController and Pathfinding; the lookups run in Awake
        // so that Start can already use them.
        _pathControl = GameObject.FindWithTag("Pathfinding").GetComponent<PathfindingControl>();

        if (haveAnimation) {
            animation.Play("idle");
            animation["walking"].speed = walkingAnimationVelocity;
        }
        thisTransform = transform;
        myGridPos = _pathControl.getNode(thisTransform.position);
    }

    void Start(){
        if (gameObject.tag == "trief") {
            StartCoroutine("delayToRun");
        } else {
            findExit();
        }
    }

    IEnumerator delayToRun(){
        yield return new WaitForSeconds(1f);
        findExit();
    }

    void Update()
    {
        if (found)
        {
            gotoTarget();
        }
    }

    void walkAnim()
    {
        if (haveAnimation)
        {
            if (!animation.IsPlaying("walking"))
            {
                animation.Play("walking");
            }
        }
    }

    void gotoTarget()
    {
        walkAnim();

        Vector3 posToGo = targetWay[moveNextNode];
        posToGo.y += 0.01f;
        lookToTarget(posToGo);
        // Ajusto la distancia al publico
        if (Vector3.Distance(thisTransform.position, posToGo) > 0.4f)
        {
            // Moves at most personVelocity units per second; a node counts as reached once the
            // character is within 0.4 units of it.
            thisTransform.position = Vector3.MoveTowards(thisTransform.position, posToGo,
                                                             Time.deltaTime * personVelocity);
        }
        else  // estoy en el cuadrado correspondiente
        {
            // At the last node the route is done: the riot and agent counters are updated first
            // and the object is destroyed afterwards, so the managers are told before it
            // disappears.
            if (moveNextNode < targetWay.Count - 1)
            {
                moveNextNode++;
            }
            else {
                if(isRiotman){
                    _eventManager.removeRiotman();
                }
                if(isAgent){
                    _buildManager.IAAgentDone();
                }
                found = false;
                Destroy(gameObject);
            }
        }
    }

    void lookToTarget(Vector3 look)
    {
        var posMe = thisTransform.position;
        // Flattening the target to the character's own height keeps the rotation to a turn about
        // the vertical axis.
        var target = new Vector3(look.x, posMe.y, look.z);

        // Determine which direction to rotate towards
        var targetDirection = target - posMe;

        // if zero, turn towards the default rotation
        var targetRotation = targetDirection != Vector3.zero ? 
            Quaternion.LookRotation(targetDirection):
            Quaternion.Euler(Vector3.zero);

        // Smoothly Rotate towards the target point
        thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation,
                                                    targetRotation, 7 * Time.deltaTime);
    }

    /// <summary>
    /// Removes the character at once without notifying EventManager or BuildManager.
    /// </summary>
    public void gotcha() {
        found = false;
        Destroy(gameObject);
    }

    void findExit() {
        moveNextNode = 0;
        var posXY = Vector2.zero;
        var finding = true;
        // Redraws random exits until one lies more than 10 cells away. From spawn cell (3,4), exit
        // (10,12) is about 10.6 away and is accepted, while (10,10) is about 9.2 away and is drawn
        // again.
        while (finding) {
            posXY = _buildManager.peopleWays[UnityEngine.Random.Range(0, _buildManager.peopleWays.Length)];
            // Para que eliga un destino mas aleatorio, uso los caminos externos q definie en el buildmanager
            // y les doy una distancia maxima
            if (Vector2.Distance(
                new Vector2(myGridPos.x, myGridPos.y),
                posXY) > 10f)
            {
                finding = false;
            }
        }
        settingTarget((int)posXY.x, (int)posXY.y);
    }

    public void settingTarget(int posX, int posY)
    {
        PathfindingGrid node = _pathControl.getNodeGrid(posX, posY);
        targetPos = node.thisTransform.position;
        getWayToTarget();
    }

    void getWayToTarget(){
        targetWay = _pathControl.findPath(thisTransform.position, targetPos, typeWalk, false);

        // On an empty or null route, found is left unchanged, so a fresh character stays idle
        // instead of walking.
        if (targetWay != null && targetWay.Count > 0)
        {
            found = true;
            moveNextNode = 0;
        }
    }
}
