/*
 * Turns UI button events into calls on the game. Most handlers fetch the GameController on the
 * assigned gameController object and forward one call. The stick handlers instead find the scene
 * object named "Stick" and call its StickControl. Nothing is cached, so every click repeats the
 * lookup and needs that object present at that moment.
 */
using UnityEngine;

public class ButtonController : MonoBehaviour {
	public GameObject gameController;
	
	private void OnStartFromMenu()
	{
		GameController gameC = gameController.GetComponent(typeof(GameController)) as GameController;
		gameC.StartGame();
	}
	
	private void OnStartClick() {
		// Reloads scene index 0 instead of calling the controller, so all state held in the scene
		// starts over.
		Application.LoadLevel(0);
	}
	
	private void OnPauseClick()
	{
		GameController gameC = gameController.GetComponent(typeof(GameController)) as GameController;
		gameC.Pause();
	}
	
	private void OnResumeClick()
	{
		GameController gameC = gameController.GetComponent(typeof(GameController)) as GameController;
		gameC.Resume();
	}
	
	private void OnLock() 
	{
		GameObject stickObject = GameObject.Find("Stick");
		StickControl stick = stickObject.GetComponent(typeof(StickControl)) as StickControl;
		stick.OnLock();
	}
	
	private void OnIn()
	{
		GameObject stickObject = GameObject.Find("Stick");
		StickControl stick = stickObject.GetComponent(typeof(StickControl)) as StickControl;
		// Codes 4 and 5 are the same ones MenuHandler sends for upward and downward drags.
		stick.OnManuever(4);
	}
	
	private void OnOut()
	{
		GameObject stickObject = GameObject.Find("Stick");
		StickControl stick = stickObject.GetComponent(typeof(StickControl)) as StickControl;
		stick.OnManuever(5);
	}
	
	private void OnPressThumbButton() 
	{
		Debug.Log("thumbhit");
		GameController gameC = gameController.GetComponent(typeof(GameController)) as GameController;
		gameC.thumbDown();
	}
	
	private void OnReleaseThumbButton() 
	{
		Debug.Log("thumbreleased");
		GameController gameC = gameController.GetComponent(typeof(GameController)) as GameController;
		gameC.thumbReleased();
	}
	
	private void OnIndicatorLight()
	{
		GameController gameC = gameController.GetComponent(typeof(GameController)) as GameController;
		gameC.OnIndicatorLight();
	}
	
	private void OnDontSaveTime()
	{
		GameController gameC = gameController.GetComponent(typeof(GameController)) as GameController;
		// Timer state 0 zeroes the timer and shows the start panel again.
		gameC.OnTimerStateChange(0);
	}
	
	private void OnSaveTime()
	{
		GameController gameC = gameController.GetComponent(typeof(GameController)) as GameController;
		// Saving has to come before the switch to state 5, because state 5 fills the list from the
		// stored top times and would otherwise miss the new entry.
		gameC.OnSaveTopTime();
		gameC.OnTimerStateChange(5);
	}

	private void OnTopList(){
		GameController gameC = gameController.GetComponent(typeof(GameController)) as GameController;
		gameC.OnTimerStateChange(5);
	}
}
