/*
 * Moves a stick across a stack of tower graphs in response to swipes and taps. OnPress and OnDrag
 * turn input into manuever indices 0–5. OnManuever either follows a matching edge of the current
 * GraphData node or plays a short rejection wobble, and Update blends the transform from actState
 * toward targetState over time. blendStart is the shared timer and busy flag (-1 means idle);
 * input that arrives while it is busy goes into manueverQueue, and Update replays it one item per
 * idle frame. Reaching the top row at angle 0 calls GameController.WinLevel, and OnWin then
 * advances to the next checkpoint through createTower.
 */
using UnityEngine;
using System.Collections.Generic;

public class StickControl : MonoBehaviour
{
    /// <summary>
    /// Parallel arrays indexed by checkpoint: tower[i] and linkTower[i] are instantiated together
    /// as one set. The tutorial arrays are used instead while tutorialComplete is false.
    /// </summary>
    public GameObject[] tower;
    public GameObject[] linkTower;
    
    public GameObject[] tutorialTower;
    public GameObject[] tutorialLinkTower;

    public GameObject gameController;
    GameController gc;
    
    int currentCheckpoint;

    /// <summary>
    /// Scales the local X offset of "StickLocalTranslate" derived from pushThrough in SetPosition
    /// and Update.
    /// </summary>
    public float stickLenght = 9.0f;
    /// <summary>
    /// angle is in degrees and level in world units (node level × levelHeight). pushThrough is 0 or
    /// 1 at rest. A non-zero angleFlipRatio adds 180 degrees and mirrors the stick offset.
    /// </summary>
    [System.Serializable]
    public class State
    {
        public float angle;
        public float level;
        public float pushThrough;
        public float angleFlipRatio;
        public State ()
        {
            angle = 0.0f;
            level = 0.0f;
            pushThrough = 0.0f;
            angleFlipRatio = 0.0f;
        }

        /// <summary>
        /// Copies field values, so actState keeps its own instance rather than sharing targetState.
        /// </summary>
        public void Copy(State other)
        {
            angle = other.angle;
            level = other.level;
            pushThrough = other.pushThrough;
            angleFlipRatio = other.angleFlipRatio;
        }
    }

    GraphData graph;
    
    public bool isFlipped = false;

    /// <summary>
    /// actState is where the current blend starts and targetState is where it ends; SetPosition
    /// interpolates between them.
    /// </summary>
    public State actState;
    public State targetState;
    /// <summary>
    /// TickCount in milliseconds when the running blend began, or -1 when idle.
    /// </summary>
    int blendStart = -1;
    /// <summary>
    /// Selects the wobble branch in Update instead of the normal move blend.
    /// </summary>
    bool invalidManueverBlend = false;
    /// <summary>
    /// Index into graph.nodes; stays -1 until createTower loads a graph.
    /// </summary>
    int actNode = -1;

    bool tutorialComplete = true;

    void Awake()
    {
        Application.targetFrameRate = 60;
    }
    
    /// <summary>
    /// Instantiated pieces keyed by checkpoint index, so createTower can move or destroy earlier
    /// sets.
    /// </summary>
    Dictionary<int, GameObject> towers;
    Dictionary<int, GameObject> atkotok;
    /// <summary>
    /// nextElevationBase is the summed GraphData.height, in levels, of every piece stacked since
    /// the last reset. actElevationBase counts the levels below the current tower and feeds both
    /// position and score.
    /// </summary>
    int nextElevationBase = 0;
	int actElevationBase = 0;
    List<int> manueverQueue;
    /// <summary>
    /// While not -1, OnManuever queues input for 1000 ms after this tick, and Update resets it
    /// after that window.
    /// </summary>
    int felhoBlendStart = -1;
    /// <summary>
    /// The rejected manuever; it picks the direction of the wobble.
    /// </summary>
    int invalidManueverIdx;

    void Start()
    {
        manueverQueue = new List<int>();
        felhoBlendStart = -1;
        towers = new Dictionary<int, GameObject>();
        atkotok = new Dictionary<int, GameObject>();
        nextElevationBase = 0;
        // Only the presence of the key matters; its value is never read.
        if(PlayerPrefs.HasKey("TutorialComplete"))
        {
            tutorialComplete = true;
        }
        else
        {
            tutorialComplete = false;
        }

        // Runs before gc is assigned, which is fine because createTower does not use gc. It must
        // precede UpdateControls, which returns early without a graph.
        createTower(0);

        // Seeds the key so later GetInt comparisons start from 0.
        if(!PlayerPrefs.HasKey("highScore"))
        {
            PlayerPrefs.SetInt("highScore", 0);
        }        
		gc = gameController.GetComponent<GameController>();
		gc.ShowMenu();
        dragging = false;
        lastTapTime = -1;
        UpdateControls();
        // NGUI sends events that hit no widget to this object, so background touches reach OnPress
        // and OnDrag.
        UICamera.fallThrough = gameObject;
    }

    /// <summary>
    /// Instantiates set index as a tower piece followed by a link piece, both under "tornyok". Each
    /// piece's z is nextElevationBase × its own levelHeight. For example, a base of 0 and a tower
    /// height of 10 put the tower at z 0 and the link at z 10 × levelHeight.
    /// </summary>
    private void _CreateNextSet(int index)
    {
        GameObject currentNewTower = null;
        GameObject currentNewAtkotto = null;

        if(tutorialComplete)
            currentNewTower = Instantiate(tower[index], Vector3.zero, Quaternion.identity) as GameObject;
 		else
            currentNewTower = Instantiate(tutorialTower[index], Vector3.zero, Quaternion.identity) as GameObject;
        
        GameObject towerParentObj = GameObject.Find("tornyok");
        currentNewTower.transform.parent = towerParentObj.transform;
        currentNewTower.transform.localPosition = new Vector3(0,0,nextElevationBase * currentNewTower.GetComponent<GraphData>().levelHeight);
        currentNewTower.transform.localScale = Vector3.one;
        Quaternion tQuat = new Quaternion();
        tQuat.eulerAngles = new Vector3(0,0,0);
        currentNewTower.transform.localRotation = tQuat;
        
        // Advancing after placement is what puts the link piece on top of the tower.
        nextElevationBase += currentNewTower.GetComponent<GraphData>().height;

        if(tutorialComplete)
            currentNewAtkotto = Instantiate(linkTower[index], Vector3.zero, Quaternion.identity) as GameObject;
        else
            currentNewAtkotto = Instantiate(tutorialLinkTower[index], Vector3.zero, Quaternion.identity) as GameObject;

        GameObject atkottoParentObj = GameObject.Find("tornyok");
        currentNewAtkotto.transform.parent = atkottoParentObj.transform;
        currentNewAtkotto.transform.localPosition = new Vector3(0,0,nextElevationBase * currentNewAtkotto.GetComponent<GraphData>().levelHeight);
        currentNewAtkotto.transform.localScale = Vector3.one;
        Quaternion q = new Quaternion();
        q.eulerAngles = new Vector3(0,0,0);
        currentNewAtkotto.transform.localRotation = q;
        
        nextElevationBase += currentNewAtkotto.GetComponent<GraphData>().height;


        // Overwrites any earlier entry for the same index.
        towers[index] = currentNewTower;
        atkotok[index] = currentNewAtkotto;
    }

    /// <summary>
    /// Index 0 performs a full reset and builds set 0. Higher indices discard old sets, raise
    /// actElevationBase, and load that index's graph.
    /// </summary>
    private void createTower(int index)
    {
        if(index == 0)
        {
			actElevationBase = 0;
			nextElevationBase = 0;
            // Earlier pieces are moved far out of view and dropped from the dictionaries, not
            // destroyed.
            foreach(var t in towers)
                t.Value.transform.localPosition = new Vector3(10000,10000,10000);
            towers.Clear();
            foreach(var a in atkotok)
                a.Value.transform.localPosition = new Vector3(10000,10000,10000);
            atkotok.Clear();

            if(tutorialComplete || index == 0)
                _CreateNextSet(0);
            
        }
        else
        {
            // Removes the set two checkpoints back, leaving index-1, index and index+1. The
            // dictionary indexer throws if that entry is absent.
            if(index >= 2)
            {
                Destroy(towers[index-2]);
                Destroy(atkotok[index-2]);
                towers.Remove(index-2);
                atkotok.Remove(index-2);
            }

            // Example: a previous tower of height 10 and a link of height 2 raise actElevationBase
            // by 12 levels.
            if(tutorialComplete)
            {
                actElevationBase += tower[index-1].GetComponent<GraphData>().height;
                actElevationBase += atkotok[index-1].GetComponent<GraphData>().height;
            }
            else
            {
                actElevationBase += tutorialTower[index-1].GetComponent<GraphData>().height;
                actElevationBase += tutorialLinkTower[index-1].GetComponent<GraphData>().height;
            }
        }

        // Builds the set after this one ahead of time, while the active list has one. During the
        // tutorial this only happens on a restart.
        GameObject[] sets = tutorialComplete ? tower : tutorialTower;
        if((tutorialComplete || index == 0) && index + 1 < sets.Length)
            _CreateNextSet(index + 1);
        
        // Carries the stick's flip over to the new tower so its orientation does not jump.
        float flipRatio = 0.0f;
        if(actState != null)
        {
            flipRatio = actState.angleFlipRatio;
        }
        actState = new State();
        targetState = new State();
        blendStart = -1;
        invalidManueverBlend = false;
        // Past the end of the list or on a null entry, the states are fresh but graph and actNode
        // keep their old values.
        if(index < sets.Length && sets[index])
        {
            targetState = new State();
            actState = new State();
            actState.angleFlipRatio = flipRatio;
            targetState.angleFlipRatio = flipRatio;
            if(tutorialComplete)
                graph = tower[index].GetComponent<GraphData>();
            else
                graph = tutorialTower[index].GetComponent<GraphData>();
            actNode = 0;
            blendStart = -1;
            // Both states are all zero except the flip, so the stick starts at angle 0, level 0 of
            // the new tower.
            actState.Copy(targetState);
            actState.pushThrough = targetState.pushThrough;
        }
    }

    /// <summary>
    /// r runs from 0 to 1. Mathf.LerpAngle takes the short way round, so blending 350 to 10 passes
    /// through 0 rather than 180.
    /// </summary>
    private void SetPosition(float r)
    {
        float actAngle = actState.angle;
        float targetAngle = targetState.angle;
        if(actState.angleFlipRatio != 0)
        {
            actAngle += 180;
        }
        if(targetState.angleFlipRatio != 0)
        {
            targetAngle += 180;
        }
        float angle = Mathf.LerpAngle(actAngle, targetAngle, r);
        float level = Mathf.Lerp(actState.level, targetState.level, r);
        float pushThrough = Mathf.Lerp(actState.pushThrough, targetState.pushThrough, r);
        
        Quaternion q = new Quaternion();
        q.eulerAngles = new Vector3(0, 0, angle);
		transform.localRotation = q;
		// Height is the blended level plus actElevationBase scaled by 1.5, the same offset OnWin
		// tweens to.
		transform.localPosition = new Vector3(0,0, level + actElevationBase * 1.5f);
        
        float stickAct = actState.pushThrough;
        // With stickLenght 9: unflipped gives 0 at pushThrough 0 and -4.5 at 1; flipped gives -9
        // at 0 and -4.5 at 1.
        float stickActY = actState.angleFlipRatio == 0 ? (-stickAct * stickLenght/2.0f) : (-stickLenght + stickAct*stickLenght/2.0f);
        float stickTgt = targetState.pushThrough;
        float stickTgtY = targetState.angleFlipRatio == 0 ? (-stickTgt * stickLenght/2.0f) : (-stickLenght + stickTgt*stickLenght/2.0f);

        float stickY = Mathf.Lerp(stickActY, stickTgtY, r);
        // Looked up by name every call; the object must exist in the scene.
        GameObject stickTrans = GameObject.Find("StickLocalTranslate");
        stickTrans.transform.localPosition = new Vector3(stickY, 0, 0);
    }

    void Update()
    {
        if(felhoBlendStart != -1)
        {
            if(System.Environment.TickCount - felhoBlendStart > 1000)
            {
                felhoBlendStart = -1;
            }
        }
        if(blendStart != -1)
		{
            // The wobble nudges the stick toward an offset and back within 100 ms, without
            // touching actState or actNode.
            if(invalidManueverBlend)
            {
                float actAngle = actState.angle;
                float actLevel = actState.level;
                float invLevel = actLevel;

                float invAngle = actAngle;
                float pushThrough = actState.pushThrough;
                float stickActY = actState.angleFlipRatio == 0 ? (-pushThrough * stickLenght/2.0f) : (-stickLenght + pushThrough*stickLenght/2.0f);
                float stickInv = stickActY;

                if(actState.angleFlipRatio != 0)
                {
                    invAngle += 180;
                    actAngle += 180;
                }
				
				float now = (System.Environment.TickCount - blendStart) / 100.0f;
	            if(now > 1.0f)
	                now = 1.0f;

                float angleInc = 0.1f;

                // Cases 0/1 shift level by a tenth of levelHeight, 2/3 turn by 5 degrees, and 4/5
                // change pushThrough by 0.1.
                switch(invalidManueverIdx)
                {
                case 0:
                    actLevel += graph.levelHeight * 0.1f;
                    break;
                case 1:
                    actLevel -= graph.levelHeight * 0.1f;
                    break;
                case 2:
                    actAngle += 5f;
                    break;
                case 3:
                    actAngle -= 5f;
                    break;
                case 4:
                    pushThrough += angleInc;
                    break;
                case 5:
                    pushThrough -= angleInc;
                    break;
                }

				float r;
				// Triangle curve: now 0.25 → r 0.5, 0.5 → 1, 0.75 → 0.5, 1 → 0. The stick
				// therefore ends exactly where it started.
				if(now < 0.5f)
				{
					r = now * 2;
				}
				else
				{
					r = 1.0f - (now - 0.5f) * 2;
				}

				float level = Mathf.Lerp (invLevel, actLevel, r);

				transform.localPosition = new Vector3 (0, 0, level + actElevationBase * 1.5f);
                
                float angle = Mathf.LerpAngle(invAngle, actAngle, r);
				Quaternion q = new Quaternion ();
				q.eulerAngles = new Vector3 (0, 0, angle);
                transform.localRotation = q;


                
                stickActY = actState.angleFlipRatio == 0 ? (-pushThrough * stickLenght/2.0f) : (-stickLenght + pushThrough*stickLenght/2.0f);
                float stickY = Mathf.Lerp(stickInv, stickActY, r);
                GameObject stickTrans = GameObject.Find("StickLocalTranslate");
                stickTrans.transform.localPosition = new Vector3(stickY, 0, 0);

                if(now >= 1.0f)
                {
                    blendStart = -1;
                }
            }
            else
            {
                // A normal move takes 200 ms.
                float now = (System.Environment.TickCount - blendStart) / 200.0f;
	            if(now >= 1.0f)
	            {
	                SetPosition(1.0f);
	                // Committing the target after the final SetPosition makes the next blend start
	                // from the reached pose.
	                actState.Copy(targetState);
	                blendStart = -1;

		            // Example: height 10 and levelHeight 1.5 need level ≥ 13.5, i.e. the top row
		            // at slot 0. The angle tested is the one before the 180-degree flip is added.
		            if(targetState.angle == 0 && targetState.level >= graph.levelHeight * (graph.height - 1))
		            {
						gc = gameController.GetComponent<GameController>();
						gc.WinLevel();
		            }
	            }
		        else
	            {
	                SetPosition(now);
	            }
            }
            
		}
        else
        {
            // Replays one queued input per idle frame; it starts a blend, so the next queued input
            // waits for that blend to finish.
            if(manueverQueue.Count != 0)
            {
                int manu = manueverQueue[0];
                manueverQueue.RemoveAt(0);
                OnManuever(manu);
            }
        }
    }

    void TriggerInvalidManuever (int manuever) {
 		blendStart = System.Environment.TickCount;
		invalidManueverBlend = true;
		invalidManueverIdx = manuever;
    }
    
    /// <summary>
    /// Shows the children of "InGameLowerRight" only when the current graph has push-through.
    /// Without a graph it does nothing.
    /// </summary>
    public void UpdateControls()
    {
    	if(!graph)
    		return;
		GameObject parent;

		parent = GameObject.Find ("InGameLowerRight");
		if (parent) {
			for (int i=0; i<parent.transform.childCount; i++) {
				NGUITools.SetActive(parent.transform.GetChild (i).gameObject, graph.hasPushThrough);
			}
		}
    }

	/// <summary>
	/// Sets the target from the new node; for example, slot 3 with maxSlotCount 12 gives 90
	/// degrees. It then restarts the blend timer and updates the score.
	/// </summary>
	void UpdateMyPos()
    {
		if (graph == null || actNode == -1)
			return;

		UpdateControls ();
		
        GraphData.GraphNode nOrig = graph.nodes[actNode];
        targetState.angle = nOrig.slot * 360.0f / graph.maxSlotCount;
        targetState.level = nOrig.level * graph.levelHeight;
        targetState.pushThrough = nOrig.isPushedThrough ? 1 : 0;

        // Only a move that changes both pushThrough and angle toggles the flip, between 0 and 1.
        if(actState.pushThrough != targetState.pushThrough && actState.angle != targetState.angle)
        {
            targetState.angleFlipRatio = 1.0f - actState.angleFlipRatio;
        }
        else
        {
            targetState.angleFlipRatio = actState.angleFlipRatio;
        }

        blendStart = System.Environment.TickCount;
        invalidManueverBlend = false;

        // The score counts levels from the bottom of the whole stack.
        gc.SetScore (nOrig.level + actElevationBase);

        if(nOrig.level > PlayerPrefs.GetInt("highScore"))
        {
            PlayerPrefs.SetInt("highScore", nOrig.level);    
        }
    }
    
    /// <summary>
    /// isFlipped is toggled by taps, checked in OnPress, and cleared by each successful move.
    /// </summary>
    public void OnLock()
    {
        isFlipped = !isFlipped;
    }

    /// <summary>
    /// Returns the manuever's letter plus "-1" if the current node has an edge for it, else "-0";
    /// for example, 2 with an edge gives "L-1".
    /// </summary>
    string ManueverStr(int manuever)
    {
        if(tower == null)
            return "NA";

        string ret = mID[manuever];
        GraphData.GraphNode nOrig = graph.nodes[actNode];
        for (int i = 0; i < nOrig.edges.Count; i++)
        {
            if (nOrig.edges[i].manuever == manuever)
                return ret + "-1";
        }

        return ret + "-0";
    }
    
    /// <summary>
    /// Order matches the indices OnDrag sends: 0 swipe up, 1 down, 2 left, 3 right.
    /// </summary>
    public static string[] mID = new string[] { "U", "D", "L", "R", "I", "O" };
    public void OnManuever(int manuever)
	{
        // Input is ignored unless the controller reports state 1.
        if(gc.GameState != 1)
            return;

		bool needQueuing = false;

        if (felhoBlendStart != -1) {
            if(System.Environment.TickCount - felhoBlendStart < 1000)
            {
                needQueuing = true;
            }
        }

        if(tower == null)
            return;

        if(blendStart != -1)
        {
            needQueuing = true;
        }

		// Queued input is re-validated against whatever node is current when Update replays it.
		if (needQueuing) {
			manueverQueue.Add(manuever);
			return;
		}

        AudioSource[] audios = GameObject.Find("bgmusic").GetComponents<AudioSource>();

		// The first edge with a matching manuever is taken.
		GraphData.GraphNode nOrig = graph.nodes[actNode];
        for (int i=0; i<nOrig.edges.Count; i++)
        {
            GraphData.GraphEdge e = nOrig.edges[i];
			if (e.manuever == manuever)
            {  
                isFlipped = false;
                actNode = e.nextNodeIndex;
            	UpdateMyPos();
                    

                // Keeps drawing random sources until one whose clip name contains "drops", then
                // plays it.
                do
                {
                    int ind = (int)(Random.value * audios.Length) % audios.Length;
                    AudioSource audio = audios[ind];

                    if(audio.clip.name.LastIndexOf("drops") != -1)
                    {
                        audio.Play();
                        break;
                    }
                }
                while(true);

                // actState still holds the pose from before this move, because UpdateMyPos only
                // changed targetState.
                if(manuever == 4 && actState.pushThrough == 0)
                {
                    GameObject.Find("StickIcon").GetComponent<TweenPosition>().Play(true);
                }
                else if(manuever == 5 || (manuever == 4 && actState.pushThrough == 1))
                {
                    GameObject.Find("StickIcon").GetComponent<TweenPosition>().Play(false);
                }
                return;
            }
		}

        // With no matching edge, every "badmove" source plays and the wobble starts.
        for (int i = 0; i < audios.Length; i++)
        {
            AudioSource audio = audios[i];

            if (audio.clip.name == "badmove")
            {
                audio.Play();
            }
        }


		TriggerInvalidManuever (manuever);
	}
    
    Vector3 dragStart = new Vector2();
    bool dragging = false;

    int lastTapTime = -1;
    int lastTouchDownTime = -1;

    bool didLastUpTriggeredFlip = false;

    /// <summary>
    /// A release within 200 ms of the previous release is a double tap and toggles the lock, unless
    /// that earlier release already toggled it. Otherwise, a release within 200 ms of its own press
    /// while isFlipped is set toggles it back.
    /// </summary>
    public void OnPress(bool pressed)
    {
        if(pressed)
        {         
            dragStart = Input.mousePosition;
            dragging = true;
            lastTouchDownTime = System.Environment.TickCount;
        }
        else
        {
            if(dragging)
            {
                // Captured before this release can overwrite it.
                bool theLastUpTriggeredFlip = didLastUpTriggeredFlip;
                dragging = false;
                if(lastTapTime != -1)
                {
                    int diffTime = System.Environment.TickCount - lastTapTime;
                    if(diffTime < 200)
                    {
                        if(!theLastUpTriggeredFlip)
                        {
                            OnLock();
                        }
                        return;
                    }
                }
                // Updated only for releases that were not double taps.
                lastTapTime = System.Environment.TickCount;

                if(lastTouchDownTime != -1)
                {
                    int diffTime = System.Environment.TickCount - lastTouchDownTime;    
                    if(diffTime < 200 && isFlipped)
                    {
                        didLastUpTriggeredFlip = true;
                        OnLock();
                        return;
                    }
                    didLastUpTriggeredFlip = false;
                }
            }
            dragging = false;
        }
    }

    public void OnClick()
    {
    }

    public void OnDoubleClick()
    {
    }

    /// <summary>
    /// Whichever axis dominates decides the direction, and more than 30 units triggers it. For
    /// example, delta (40, -10) sends 3. Clearing dragging limits each press to one manuever.
    /// </summary>
    public void OnDrag(Vector2 delta)
    {
        if(!dragging)
            return;

        Debug.Log("delta:" + delta.ToString());

        float thresh = 30f;

        if(Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
        {
            if(Mathf.Abs(delta.x) > thresh)
            {
                if(delta.x > 0)
                {
                    OnManuever(3);
                    dragging = false;
                }
                else
                {
                    OnManuever(2);
                    dragging = false;
                }
            }
        }
        else
        {
            if(Mathf.Abs(delta.y) > thresh)
            {
                if(delta.y > 0)
                {
                    OnManuever(0);
                    dragging = false;
                }
                else
                {
                    OnManuever(1);
                    dragging = false;
                }
            }
        }           
    }

    /// <summary>
    /// After the end-of-list check, it still loads the checkpoint and tweens to the new elevation
    /// over 1.5 seconds.
    /// </summary>
    public void OnWin(int currentChPoint)
    {
        Debug.Log("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA");
        if(currentChPoint == tower.Length && tutorialComplete)
        {
            gc.FinalWin();
        }
        else if(currentChPoint == tutorialTower.Length && !tutorialComplete)
        {
            // Read only in Start, so the switch to the main list applies from the next Start.
            PlayerPrefs.SetInt("TutorialComplete", 1);
            gc.FinalWin();
        }

        createTower(currentChPoint);
        TweenPosition.Begin(this.gameObject, 1.5f, new Vector3(0,0,actElevationBase * 1.5f));
        
 	    UpdateControls();
    }
}
