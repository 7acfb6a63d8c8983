/*
 * Makes the camera follow the stick each frame while a game runs. It copies the stick's local
 * pose, then adds a roll eased toward the stick's flip state and a fixed tilt. The OnStartGame and
 * OnMenu messages switch this on and off.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {
	public GameObject stick;
	
	public float targetFlipAngle;
	public float actFlipAngle;
	
	public float actFlipTrackRatio;
	public float targetFlipTrackRatio;

	public float camdeltaX = -10f;
	public float camdeltaY = 10f;
	
	private bool inGame = false;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (inGame) {
			transform.localPosition = stick.transform.localPosition;
			transform.localRotation = stick.transform.localRotation;
			
			targetFlipAngle = (stick.GetComponent(typeof(StickControl)) as StickControl).targetState.angleFlipRatio;
			
			targetFlipTrackRatio = (stick.GetComponent(typeof(StickControl)) as StickControl).isFlipped ? 180.0f : 0.0f ;
			
			// The target is passed first with t = 0.8, so each frame closes 20% of the gap: actual
			// 0 with target 180 becomes 36.
			actFlipTrackRatio = Mathf.LerpAngle(targetFlipTrackRatio, actFlipTrackRatio, 0.8f);
			actFlipAngle = Mathf.LerpAngle(targetFlipAngle, actFlipAngle, 0.9f);
			
			Quaternion roll = new Quaternion();
			// The flip ratio is scaled by 180, so a ratio of 1 adds half a turn on top of
			// camdeltaX and the eased flip track.
			roll.eulerAngles = new Vector3 (0,0, camdeltaX + actFlipAngle  * 180.0f + actFlipTrackRatio);
			
			Quaternion tilt = new Quaternion();
			tilt.eulerAngles = new Vector3 (camdeltaY,0,0);
			
			transform.localRotation *= roll;
			transform.localRotation *= tilt;
		} 
	}
	
	private void OnStartGame() {
		inGame = true;
	}
	
	private void OnMenu() {
		inGame = false;
	}
}
