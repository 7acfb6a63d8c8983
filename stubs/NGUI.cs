// A plain stand-in for NGUI: only the widgets, panels and tweens the game's scripts use. It is not NGUI.
using UnityEngine;

public class UIRect : MonoBehaviour {
	public float alpha = 1;
}

public class UIPanel : UIRect {}

public class UIWidget : UIRect {}

public class UILabel : UIWidget {
	public string text = "";
}

public class UISprite : UIWidget {
	public string spriteName = "";
}

public static class NGUITools {
	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}

public class UICamera : MonoBehaviour {
	public static GameObject fallThrough;
}

/// <summary>Moves a factor from 0 to 1 (or back) over duration seconds; at the end it sends callWhenFinished to eventReceiver.</summary>
public abstract class UITweener : MonoBehaviour {
	public float duration = 1;
	public GameObject eventReceiver;
	public string callWhenFinished;
	protected float factor;
	int direction = 1;
	bool playing;

	protected abstract void Sample(float f);

	public void ResetToBeginning() {
		factor = direction > 0 ? 0 : 1;
		Sample(factor);
	}

	public void Play(bool forward) {
		direction = forward ? 1 : -1;
		playing = true;
	}

	void Update() {
		if (!playing) return;
		factor += direction * Time.deltaTime / duration;
		bool ended = factor >= 1 || factor <= 0;
		if (ended) factor = factor >= 1 ? 1 : 0;
		Sample(factor);
		if (!ended) return;
		playing = false;
		if (eventReceiver && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished);
	}
}

public class TweenAlpha : UITweener {
	public float from = 1, to = 1;
	protected override void Sample(float f) { GetComponent<UIRect>().alpha = Mathf.Lerp(from, to, f); }
}

public class TweenPosition : UITweener {
	public Vector3 from, to;
	protected override void Sample(float f) { transform.localPosition = from + (to - from) * f; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) {
		TweenPosition tween = go.GetComponent<TweenPosition>() ?? go.AddComponent<TweenPosition>();
		tween.from = go.transform.localPosition;
		tween.to = pos;
		tween.duration = duration;
		tween.factor = 0;
		tween.Play(true);
		return tween;
	}
}
