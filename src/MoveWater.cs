using UnityEngine;

public class MoveWater : MonoBehaviour {
	public GameObject water;
	public GameObject stick;
	
	public GameObject gameController;
	
	public float moveVelocity;
	public float startDistance;
	
	private Vector3 startingPos;
	
	private bool gameOver;
	private bool paused;
	
	private GameController gc;
	
	private float lastMoveTime;
	
	private bool tutorialComplete = false;
	
	// Use this for initialization
	void Start () {
		if(PlayerPrefs.HasKey("TutorialComplete")){
			tutorialComplete = true;
		}
		
		startingPos = new Vector3(0, -startDistance , 0);
		water.gameObject.transform.position = startingPos;
		
		gc = gameController.GetComponent(typeof(GameController)) as GameController;
	}
	
	// Update is called once per frame
	void Update () {
		if(gc.GameState == 1 && tutorialComplete){
			// Rise is driven by time since the last frame; lastMoveTime is kept current in every
			// state, so the water goes on with no jump after a pause or a win blend.
			float dif = Time.time - lastMoveTime;
			Vector3 newPos = new Vector3(0, (dif) * moveVelocity , 0);
			water.gameObject.transform.position += newPos;
			
			// Distance is how far the stick sits above the water; it reaches 0 when the water
			// catches it.
			gc.SetDistance( - (water.gameObject.transform.position.y - stick.gameObject.transform.position.y));
			
			if(water.gameObject.transform.position.y >= stick.gameObject.transform.position.y)
			{
				gc.GameOver();
				gameOver = true;
			}
		}
		lastMoveTime = Time.time;
	}
	
	void OnPause() {
		// OnPause and OnResume both toggle, so their messages must alternate for the flag to stay
		// in step; game over also sends OnPause.
		paused = !paused;
		if(!paused)
			lastMoveTime = Time.time;
	}
	
	void OnResume() {
		paused = !paused;
		if(!paused)
			lastMoveTime = Time.time;
	}
	
	void OnStartGame() {
		lastMoveTime = Time.time;
		paused = false;
		gameOver = false;
	}
}
