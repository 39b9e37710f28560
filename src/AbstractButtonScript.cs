/*
 * Base for buttons that InputHandler drives: subclasses override ButtonDown and ButtonUp, while
 * selection shrinks scalingTransform toward minSize and unselection grows it back toward maxSize
 * over scalingDuration. Each direction first stops the other's tween by its stored ID, and neither
 * does anything when isClickable is false or scalingTransform is null.
 */
using UnityEngine;

public abstract class AbstractButtonScript: MonoBehaviour {

	protected Color baseColor;
	protected Color selectedColor;

	public bool unselectOnSlide = false;

	public bool isClickable = true;
	public bool ignoreScroll = true;

	public Vector3 maxSize;
	public Vector3 minSize;

	public float scalingDuration;
	public Transform scalingTransform;

	/// <summary>
	/// Handles returned by the tween calls, kept so the opposite direction can stop a tween that is
	/// still running.
	/// </summary>
	private int scalingUpID;
	private int scalingDownID;
	
	protected void Awake(){
	}

	public virtual void ButtonDown() {}

	public virtual void ButtonUp() {}

	public virtual void SetSelected() {
		if (isClickable)
	          if (scalingTransform != null) {
			      bTween.instance.Stop (scalingUpID);
			      scalingDownID = bTween.instance.ScaleTo (scalingTransform, minSize, scalingDuration, bTween.eLoopType.None, Ease.Linear, true);
	          }
	}

	public virtual void SetUnselected() {
		if (isClickable)
	          if (scalingTransform != null) {
			      bTween.instance.Stop (scalingDownID);
			      scalingUpID = bTween.instance.ScaleTo (scalingTransform, maxSize, scalingDuration, bTween.eLoopType.None, Ease.Linear, true);
	          }
	}
}
