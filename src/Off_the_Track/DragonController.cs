using UnityEngine;

public class DragonController : MonoBehaviour {

	public int stripe;
	public float acrossStartX;

	void Update () {
		var obstacle = GetComponent<Obstacle>();
		var motion = GetComponent<ConstantMotion>();

		if (obstacle.Type == Obstacle.ObstacleType.Dragon) {
			FollowRoad();
		}
		else if (!motion.enabled && Mathf.Abs(motion.position.x) > 0f) {
			// The dragon takes off so as to cross the road as the runner comes there.
			float runnerTime = Vector3.Distance(transform.position, PersonController.PlayerPosition) / PersonController.Instance.ForwardMovingSpeed;
			if (runnerTime <= Mathf.Abs(acrossStartX / motion.position.x)) {
				motion.enabled = true;
			}
		}
	}

	// The dragon flies along the curving road and keeps to its stripe.
	void FollowRoad () {
		var part = TerrainController.GetCurrentTerrainPart(transform, Vector3.up * 10f);
		if (part != null && part.transform != transform.parent) {
			transform.parent = part.transform;
			transform.localRotation = Quaternion.identity;
		}
		transform.localPosition = new Vector3(stripe * PersonController.Instance.stripeWidth, transform.localPosition.y, transform.localPosition.z);
	}
}
