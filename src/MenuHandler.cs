/*
 * Turns a vertical drag beyond 15 units into one stick manoeuvre per press: 4 for upward offset, 5
 * for downward. canDrag is cleared after firing and set again only by the next press.
 */
using UnityEngine;

public class MenuHandler : MonoBehaviour {
	
	private bool canDrag;

	public void OnPress(bool state)
	{
		if(state){
			Debug.Log("I WAS CLICKED!");
			canDrag = true;
		} else {
			Debug.Log("I WAS RELEASED!");
			canDrag = false;
		}
	}
	
	public void OnDrag(Vector2 offset)
	{
		float thresh = 15.0f;
		
		if(Mathf.Abs(offset.y) > thresh && canDrag){
			Debug.Log("I WAS DRAGGED!");
			canDrag = false;
			if(offset.y > 0){
				GameObject.Find("Stick").GetComponent<StickControl>().OnManuever(4);
			} else {
				GameObject.Find("Stick").GetComponent<StickControl>().OnManuever(5);
			}
		}
	}
}
