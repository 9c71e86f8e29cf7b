/*
 * Draws a two-point line between two positions, each end pulled 1.31 units inward toward the
 * other, and labels its midpoint with the raw distance. The first SetPositions call grows the far
 * end over 0.2 seconds, ignoring time scale. Hide clears the line and kills the tween, so the next
 * call animates again.
 */
using UnityEngine;
using DG.Tweening;

public class ConnectionLine : MonoBehaviour {
	public LineRenderer lineRenderer;
	public TextMesh text;

	float positionFactor;
	Tween positionTween;
	Vector3 position1;
	Vector3 position2;
	bool shown;
	bool showCompleted;

	void Start () {
		lineRenderer.positionCount = 0;
		var color = Profile.currentSkin.selectionColor;
		lineRenderer.startColor = color;
		lineRenderer.endColor = color;
	}

	void OnDestroy () {
		if (positionTween != null) {
			positionTween.Kill ();
		}
	}

	public void SetPositions (Vector3 pos1, Vector3 pos2) {
		text.text = Vector3.Distance(pos1, pos2).ToString();
		text.transform.localPosition = Vector3.Lerp(pos1, pos2, 0.5f);
		var distance = 1.31f;
		var angle = Mathf.Atan2(pos2.y - pos1.y, pos2.x - pos1.x);
		// The angle points from pos1 toward pos2. For example, pos1 (0,0) and pos2 (5,0) give
		// position1 (1.31,0) and position2 (3.69,0).
		position1 = new Vector3(pos1.x + distance * Mathf.Cos(angle), pos1.y + distance * Mathf.Sin(angle));
		angle = Mathf.Atan2(pos1.y - pos2.y, pos1.x - pos2.x);
		position2 = new Vector3(pos2.x + distance * Mathf.Cos(angle), pos2.y + distance * Mathf.Sin(angle));
		lineRenderer.positionCount = 2;
		lineRenderer.SetPosition(0, position1);
		// While the grow tween runs, OnUpdate already lerps toward the updated position2, so the
		// end is only set directly once it has finished.
		if (showCompleted) {
			lineRenderer.SetPosition(1, position2);
		}
		Show ();
	}

	void Show () {
		if (shown) {
			return;
		}
		shown = true;
		if (positionTween != null) {
			positionTween.Kill ();
		}
		// The line starts collapsed at position1, so it visibly grows out from that end.
		lineRenderer.SetPosition(1, position1);
		positionFactor = 0f;
		positionTween = DOTween.To(() => positionFactor, x => positionFactor = x, 1f, 0.2f)
		                       .SetUpdate(true)
		                       .SetEase(Ease.OutQuad)
		                       .OnUpdate (() => {
			var pos = Vector3.Lerp(position1, position2, positionFactor);
			lineRenderer.SetPosition(1, pos);
		})
		                       .OnComplete (() => {
			showCompleted = true;
		});
	}

	public void Hide () {
		if (!shown) {
			return;
		}
		shown = false;
		showCompleted = false;
		if (positionTween != null) {
			positionTween.Kill ();
		}
		lineRenderer.positionCount = 0;
	}
}
