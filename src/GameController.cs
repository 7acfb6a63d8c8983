/*
 * Drives screen flow and a separate two-thumb timer. Public methods called by buttons and other
 * scripts switch NGUI panels on and off, set GameState and broadcast OnMenu, OnStartGame, OnPause
 * or OnResume. GameState is 0 after ShowMenu; 1 in StartGame, Resume and OnBlendFinished; 2 in
 * Pause; 3 in GameOver; and 4 in WinLevel. MoveWater moves the water only at 1. The timer steps
 * through eggTimerState 0 to 5, driven by thumbDown, thumbReleased, Update's hold check and
 * OnIndicatorLight. Best times are kept in PlayerPrefs keys TopTime1 to TopTime10.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
	public UIPanel gameOverPanel;
	public UIPanel winPanel;
	public UIPanel finalWinPanel;
	public UIPanel inGamePanel;
	public UIPanel pausePanel;
	public UIPanel mainMenuPanel;
	public UIPanel tutorialPanel;
	public UIPanel detectionPanel;
	public UILabel highScore;
	
	public UISprite eggPicture;
	
	public GameObject camera;
	
	public int GameState;
	private float currentDistance;
	private int currentScore;
	private bool paused;
	private int currentCheckpoint;
	
	private float touchStartTime;
	
	private float currentTimer;
	
	/// <summary>
	/// Timer stage: 0 reset, 1 both thumbs held, 2 held past two seconds, 3 running, 4 stopped with
	/// the result shown, 5 top list shown.
	/// </summary>
	private int eggTimerState;
	
	private bool tutorialComplete = false;
	
	private Dictionary<UIRect, int> r;
	
	//These variables should only be used for determining what the players touch count is, not to determine the actual touch state.
	//Thus, if, for example, the piece of code thinks that the player's touch state is at 0 even though the piece has already switched to 1,
	// then the player won't be able to switch to state 2 (the timer will immediately be reset if the touch state is other than 0 or 1).
	private int thumbsDown;

	// Use this for initialization
	void Awake ()
	{
		currentCheckpoint = 0;
		
		// Only the key's presence counts, not its stored value.
		if(PlayerPrefs.HasKey("TutorialComplete")){
			tutorialComplete = true;
		}
		
		r = new Dictionary<UIRect, int>(); 
	}
	
	void setActiveRecursively(UIRect rect, bool active){
		NGUITools.SetActive(rect.gameObject, active);
	}
	
	void Update()
	{
		if(eggTimerState == 1){
			// A zero touchStartTime means a thumb was lifted, so the hold never completes.
			// Otherwise a press at 10.0 s moves to state 2 on the first frame after 12.0 s.
			if(touchStartTime != 0 && touchStartTime + 2 < Time.time){
				Debug.Log("TEXT AND LIGHT CHANGED!");
				OnTimerStateChange(2);
			}
		}
		
		if(eggTimerState == 3){
			// The timer grows by frame time only in state 3, and the labels are refreshed every
			// frame.
			currentTimer += Time.deltaTime;
			ShowCurrentTime();
		}
	}

	public void ShowMenu()
	{
		// GetInt gives 0 when no high score is stored yet.
		highScore.text = PlayerPrefs.GetInt("highScore").ToString();
		
		paused = false;
		setActiveRecursively(mainMenuPanel, true);
		setActiveRecursively(inGamePanel, false);
		setActiveRecursively(pausePanel, false);
		setActiveRecursively(winPanel, false);
		setActiveRecursively(gameOverPanel, false);
		setActiveRecursively(finalWinPanel, false);
		setActiveRecursively(detectionPanel, false);
		
		GameState = 0;
		
		// Showing the menu always resets the timer screen too.
		OnTimerStateChange(0);
		
		BroadcastMessage("OnMenu");
	}

	public void StartGame()
	{
		paused = false;
		Debug.Log("l"+inGamePanel.ToString() +":" + inGamePanel.gameObject.ToString() +":");
		setActiveRecursively(mainMenuPanel, false);
		setActiveRecursively(inGamePanel, true);
		setActiveRecursively(pausePanel, false);
		setActiveRecursively(winPanel, false);
		setActiveRecursively(gameOverPanel, false);
		
		GameState = 1;
		
		BroadcastMessage("OnStartGame");
		
		GameObject stickObject = GameObject.Find("Stick");
	    StickControl stick = stickObject.GetComponent(typeof(StickControl)) as StickControl;
		
		stick.UpdateControls();
		
		// Until the tutorial key exists, each start shows the tutorial panel and restarts its fade
		// from the beginning.
		if(!tutorialComplete){
			setActiveRecursively(tutorialPanel, true);
			
			TweenAlpha ta = GameObject.Find("ControlsTutorial").GetComponent(typeof(TweenAlpha)) as TweenAlpha;
			
			ta.ResetToBeginning();
			ta.Play(true);
			
		} else {
			setActiveRecursively(tutorialPanel, false);
		}
		
	}

	public void GameOver()
	{
		setActiveRecursively(mainMenuPanel, false);
		setActiveRecursively(inGamePanel, false);
		setActiveRecursively(pausePanel, false);
		setActiveRecursively(winPanel, false);
		setActiveRecursively(gameOverPanel, true);
		
		SetScore(currentScore);
		SetDistance(currentDistance);
		
		GameState = 3;
	
		BroadcastMessage("OnPause");
	}
	
	public void WinLevel()
	{
		// The increment comes before OnWin, so the stick gets the new count: 1 after the first
		// win.
		++currentCheckpoint;
	
		GameState = 4;
		
		GameObject stickObject = GameObject.Find("Stick");
   		StickControl stick = stickObject.GetComponent(typeof(StickControl)) as StickControl;
		
		stick.OnWin(currentCheckpoint);
			
		setActiveRecursively(winPanel, true);
		
		// Integer division: checkpoints 1–2 give egg1, 3–5 give egg2, 6 gives egg3.
		int eggImageCount = currentCheckpoint / 3 + 1;

		
		// Without the tutorial key, the "PushThrough" fade plays and the egg picture is left
		// unchanged.
		if(tutorialComplete){
			eggPicture.spriteName = "egg" + eggImageCount;
			
			TweenAlpha ta = winPanel.GetComponent(typeof(TweenAlpha)) as TweenAlpha;
			
			ta.ResetToBeginning();
			ta.Play(true);
		} else {
			TweenAlpha ta = GameObject.Find("PushThrough").GetComponent(typeof(TweenAlpha)) as TweenAlpha;
			ta.ResetToBeginning();
			ta.Play(true);
		}
	}
	
	public void Resume()
	{
		Debug.Log("resume");
		GameState = 1;
		paused = false;
		setActiveRecursively(mainMenuPanel, false);
		setActiveRecursively(winPanel, false);
		setActiveRecursively(gameOverPanel, false);
		setActiveRecursively(inGamePanel, true);
		setActiveRecursively(pausePanel, false);
	
		BroadcastMessage("OnResume");
	}
	
	public void Pause()
	{
		Debug.Log("paused");
		GameState = 2;
		paused = true;
		setActiveRecursively(mainMenuPanel, false);
		setActiveRecursively(winPanel, false);
		setActiveRecursively(gameOverPanel, false);
		setActiveRecursively(inGamePanel, false);
		setActiveRecursively(pausePanel, true);
		SetScore(currentScore);
		SetDistance(currentDistance);
	
		BroadcastMessage("OnPause");
	}
	
	public void OnBlendFinished()
	{
		// Ends the state 4 set by WinLevel and hides the win panel.
		GameState = 1;
		setActiveRecursively(winPanel, false);
		Debug.Log("Finished blend. Can move stick now");
	}
	
	public void SetScore(int score)
	{
		// A larger score is stored as soon as SetScore sees it, so Pause and GameOver also save
		// it.
		if(score > PlayerPrefs.GetInt("highScore"))
			PlayerPrefs.SetInt("highScore", score);
		
		currentScore = score;
			
		// Every object tagged Score must carry a UILabel.
		GameObject[] scoreLabels = GameObject.FindGameObjectsWithTag("Score");
		foreach(GameObject go in scoreLabels)
		{
			UILabel scoreLabel = go.GetComponent(typeof(UILabel)) as UILabel;
			scoreLabel.text = score.ToString();
		}
	}
	
	public void SetDistance(float distance)
	{
		currentDistance = distance;
			
		GameObject[] distanceLabels = GameObject.FindGameObjectsWithTag("Distance");
		foreach(GameObject go in distanceLabels)
		{
			UILabel distanceLabel = go.GetComponent(typeof(UILabel)) as UILabel;
			// Two decimals, e.g. 3.14159 shows as "3.14".
			distanceLabel.text = string.Format ("{0:0.00}", currentDistance);
		}
	}
	
	public void FinalWin()
	{
		setActiveRecursively(mainMenuPanel, false);
		setActiveRecursively(winPanel, false);
		setActiveRecursively(gameOverPanel, false);
		setActiveRecursively(inGamePanel, false);
		setActiveRecursively(pausePanel, false);
		
		setActiveRecursively(finalWinPanel, true);
		
		TweenAlpha ta = finalWinPanel.GetComponent(typeof(TweenAlpha)) as TweenAlpha;
			
		ta.ResetToBeginning();
		ta.Play(true);
	}
	
	public void OnFinalWinFinished()
	{
		Application.LoadLevel(0);
	}
	
	public void OnTimerStateChange(int targetState)
	{
		// The state is stored before the switch, so the ShowCurrentTime calls in cases 4 and 5 see
		// the new value.
		eggTimerState = targetState;
		switch(eggTimerState) {
			case 0:
			currentTimer = 0;
			
			GameObject.Find("StartPanel").GetComponent<UIPanel>().alpha = 1;
			GameObject.Find("TimerEndedPanel").GetComponent<UIPanel>().alpha = 0;
			GameObject.Find("TimerRunningPanel").GetComponent<UIPanel>().alpha = 0;
			GameObject.Find("ToplistPanel").GetComponent<UIPanel>().alpha = 0;
			
			Vector3 startScale = new Vector3(0.4f, 0.4f, 0.4f);
			
			GameObject.Find("Instructions1").GetComponent<UILabel>().transform.localScale = startScale;
			// A zero scale hides the second instruction label while the first is shown at 0.4.
			GameObject.Find("Instructions2").GetComponent<UILabel>().transform.localScale = Vector3.zero;
		
			GameObject.Find("IndicatorLight1").GetComponent<UISprite>().spriteName = "light_red";
			
			break;
			
			case 1:
			// Update compares against this press time to detect the two-second hold.
			touchStartTime = Time.time;
			break;
			
			case 2:
			// From state 2, lifting both thumbs starts the run in thumbReleased.
			Vector3 scale1 = new Vector3(0.4f, 0.4f, 0.4f);
			
			GameObject.Find("Instructions1").GetComponent<UILabel>().transform.localScale = Vector3.zero;
			GameObject.Find("Instructions2").GetComponent<UILabel>().transform.localScale = scale1;
		
			GameObject.Find("IndicatorLight1").GetComponent<UISprite>().spriteName = "light_green";
			
			break;
			
			case 3:
			GameObject.Find("StartPanel").GetComponent<UIPanel>().alpha = 0;
			GameObject.Find("TimerEndedPanel").GetComponent<UIPanel>().alpha = 0;
			GameObject.Find("TimerRunningPanel").GetComponent<UIPanel>().alpha = 1;
			break;
			
			case 4:
			// With state 4 set, this fills CurrentTime3 and CurrentTime4, and its else branch also
			// fills CurrentTime and CurrentTime2.
			ShowCurrentTime();
			
			GameObject.Find("StartPanel").GetComponent<UIPanel>().alpha = 0;
			GameObject.Find("TimerEndedPanel").GetComponent<UIPanel>().alpha = 1;
			GameObject.Find("TimerRunningPanel").GetComponent<UIPanel>().alpha = 0;
			break;
			
			case 5:
			GameObject.Find("StartPanel").GetComponent<UIPanel>().alpha = 0;
			GameObject.Find("TimerEndedPanel").GetComponent<UIPanel>().alpha = 0;
			GameObject.Find("TimerRunningPanel").GetComponent<UIPanel>().alpha = 0;
			GameObject.Find("ToplistPanel").GetComponent<UIPanel>().alpha = 1;
			// In state 5 only the stored top-time rows are filled.
			ShowCurrentTime();
			break;
		}
	}
	
	public void ShowCurrentTime() {
		if(eggTimerState == 4){
			// Times under a minute show seconds only. 75.25 gives "01:15" and ".25"; 42.5 gives
			// "42" and ".50".
			if(((int)currentTimer) / 60 >= 1){
				GameObject.Find("CurrentTime3").GetComponent<UILabel>().text = ((int)(currentTimer / 60)).ToString("0#") + ":" + ((int)currentTimer % 60).ToString("0#");
				
			} else {
				GameObject.Find("CurrentTime3").GetComponent<UILabel>().text = ((int)currentTimer % 60).ToString("0#");
				
			}
			
			GameObject.Find("CurrentTime4").GetComponent<UILabel>().text = "." + ((int)(currentTimer * 100 % 100)).ToString("0#");
		}
		
		if(eggTimerState == 5){
			// Rows whose TopTime key is absent keep whatever their labels already held.
			for(int i = 1; i <= 10; ++i) {
				if(PlayerPrefs.HasKey("TopTime" + i.ToString())){
					float target = PlayerPrefs.GetFloat("TopTime" + i.ToString());
					if(((int)target) / 60 >= 1){
						GameObject.Find("Time" + i.ToString()).GetComponent<UILabel>().text = ((int)(target / 60)).ToString("0#") + ":" + ((int)target % 60).ToString("0#");
					} else {
						GameObject.Find("Time" + i.ToString()).GetComponent<UILabel>().text = ((int)target % 60).ToString("0#");
					}
					GameObject.Find("SmallTime" + i.ToString()).GetComponent<UILabel>().text = "." + ((int)(target * 100 % 100)).ToString("0#");
				}
			}
			
		} else {
			if(((int)currentTimer) / 60 >= 1){
				GameObject.Find("CurrentTime").GetComponent<UILabel>().text = ((int)(currentTimer / 60)).ToString("0#") + ":" + ((int)currentTimer % 60).ToString("0#");
				
			} else {
				GameObject.Find("CurrentTime").GetComponent<UILabel>().text = ((int)currentTimer % 60).ToString("0#");
				
			}
			
			GameObject.Find("CurrentTime2").GetComponent<UILabel>().text = "." + ((int)(currentTimer * 100 % 100)).ToString("0#");
			
		}
	}
	
	public void thumbDown() {
		Debug.Log("THUMB DOWN!");
		thumbsDown++;
		// The count drives the state changes: the second press (both thumbs down) starts the hold
		// timer and the release that brings it to 0 starts the run.
		if(thumbsDown == 2){
			bothThumbsDown();
		}
	}
	
	public void bothThumbsDown() {
		Debug.Log("BOTH THUMBS DOWN!");
		OnTimerStateChange(1);
	}
	
	public void thumbReleased() {
		thumbsDown--;
		// Before state 2, any release cancels the hold by zeroing touchStartTime, and the early
		// return means such a release can never start the run. The count is still decremented.
		if(eggTimerState < 2){
			touchStartTime = 0;
			return;
		}
		
		// The run starts only when the last thumb is lifted after the light turned green.
		if(thumbsDown == 0 && eggTimerState == 2){
			OnTimerStateChange(3);
		}
	}
	
	public void OnIndicatorLight() {
		Debug.Log("LIGHT HIT!");
		// The light stops the timer only while it is running.
		if(eggTimerState == 3){
			OnTimerStateChange(4);
		}
	}
	
	public void OnSaveTopTime() {
		// topTimes keeps the stored list and currentTimes becomes the new one. A missing key reads
		// as 0, which marks an empty slot.
		float[] topTimes = new float[10];
		float[] currentTimes = new float[10];
		
		for(int i = 1; i <= 10; ++i) {
			if(PlayerPrefs.HasKey("TopTime" + i.ToString())){
				topTimes[i-1] = PlayerPrefs.GetFloat("TopTime" + i.ToString());
				currentTimes[i-1] = PlayerPrefs.GetFloat("TopTime" + i.ToString());
			} else {
				topTimes[i-1] = 0;
				currentTimes[i-1] = 0;
			}
		}
		
		// The list is ascending. The first slot that is empty or slower than currentTimer takes
		// the new time, later entries shift down one, and the tenth drops off. Stored 30, 45, 60
		// with a new 50 becomes 30, 45, 50, 60. A tie goes after the equal entry. With ten faster
		// times stored, nothing is written.
		for(int i = 0; i < 10; ++i) {
			if(topTimes[i] != 0){
				if(topTimes[i] > currentTimer){
					int j = i + 1;
					currentTimes[i] = currentTimer;
					for(; j < 10; ++j) {
						currentTimes[j] = topTimes[j-1];
					} 
					SetSaveGameKeys(currentTimes);
					break;
				}
			} else {
				currentTimes[i] = currentTimer;
				SetSaveGameKeys(currentTimes);
				break;
			}
		}
	}
	
	private void SetSaveGameKeys(float[] target){
		for(int i = 1 ; i <= 10 ; ++i) {
			// Zero entries are skipped, so empty slots keep no key, and a time of exactly 0 is
			// never stored.
			if(target[i-1] != 0){
				PlayerPrefs.SetFloat("TopTime" + i.ToString(), target[i-1]);			
			}
		}
	}
	
	public void OnTutorialBlendFinished(){
		// Restarts the "DoubleTap" fade from its beginning.
		TweenAlpha ta = GameObject.Find("DoubleTap").GetComponent(typeof(TweenAlpha)) as TweenAlpha;
		ta.ResetToBeginning();
		ta.Play(true);
	}
}
