using UnityEngine;

public class DragonsFireController : MonoBehaviour {

	// The fire burns on the road, whose height differs between environments.
	public void SetRoadHeight(float height) {
		transform.localPosition = new Vector3(transform.localPosition.x, height, transform.localPosition.z);
	}
}
