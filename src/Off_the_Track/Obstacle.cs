/*
 * Describes a piece placed on a track segment: its kind, lane, height, footprint and spawn
 * settings, plus static helpers that sort game objects by the kind on their Obstacle component.
 * The helpers split kinds into blocking obstacles and power-ups, with Alcohol, Bonus and PortalEnd
 * in neither group. InitObstacle expects Stripe and Height to be set first. It places the object
 * inside its parent using lane width and altitudes read from PersonController.Instance, then
 * applies per-kind setup such as hiding an arc wall or aiming a sideways dragon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Obstacle : MonoBehaviour {

	public enum ObstacleType {
		Obstacle, 
		Arc, 
		Dragon, 
		DragonRight, 
		DragonLeft, 
		Portal,
		Alcohol,
		Claw, 
		Bonus, 
		Bridge, 
		WineBooster,
		GoldenStaff,
		ArcLanterns,
		DragonsFire,
		PortalEnd,
		ArcLeft,
		ArcMiddle,
		ArcRight
	}
	
	public enum ObstaclePosition {
		OnGround,
		CharacterLevel
	}
	
	public enum ObstacleWidth {
		OneStripe,
		AllStripes
	}

	public enum ObstacleAvoidWay {
		Aside, 
		Up,
		Down,
		UpDown,
		None
	}
	
	public int IndexNumber {
		get {
			var tpart = transform.parent.GetComponent<TerrainPart>();
			if(tpart != null) {
				return tpart.IndexNumber;
			}
			return -1;
		}
	}
	
	public static bool IsObstacleRecursively(GameObject gObj) {
		return ObstacleRecursively(gObj) != null;
	}
	
	/// <summary>
	/// Walks up the parent chain and returns the first Obstacle whose kind counts as blocking;
	/// Obstacle components of other kinds are passed over. The no-parent check runs first, so the
	/// search stops with null at the root without testing it.
	/// </summary>
	public static Obstacle ObstacleRecursively(GameObject gObj) {
		if (gObj.transform.parent == null) return null;
		if (IsObstacle(gObj)) {
			return gObj.GetComponent<Obstacle>();
		}
		return ObstacleRecursively(gObj.transform.parent.gameObject);
	}
	
	/// <summary>
	/// Eleven kinds block: the plain Obstacle, Bridge, and every kind whose name starts with Arc or
	/// Dragon, including ArcLanterns and DragonsFire.
	/// </summary>
	public static bool IsObstacleType(ObstacleType type) {
		return type == ObstacleType.Obstacle || type == ObstacleType.Arc || type == ObstacleType.ArcLeft || type == ObstacleType.ArcRight || type == ObstacleType.ArcMiddle || type == ObstacleType.Dragon || type == ObstacleType.DragonRight || type == ObstacleType.DragonLeft || type == ObstacleType.Bridge || type == ObstacleType.ArcLanterns || type == ObstacleType.DragonsFire;
	}
	
	public static bool IsObstacle(GameObject gObj) {
		var obst = gObj.GetComponent<Obstacle>();
		if(obst == null) return false;
		return IsObstacleType(obst.Type);
	}
	
	
	/// <summary>
	/// Four kinds count as power-ups; Portal is one of them, while PortalEnd is not.
	/// </summary>
	public static bool IsPowerUpType(ObstacleType type) {
		return type == ObstacleType.Claw || type == ObstacleType.Portal || type == ObstacleType.WineBooster || type == ObstacleType.GoldenStaff;
	}
	
	public static bool IsPowerUp(GameObject gObj) {
		var type = gObj.GetComponent<Obstacle>().Type;
		return IsPowerUpType(type);
	}
	
	static bool IsObstacleType(GameObject gObj, ObstacleType type) {
		var obst = gObj.GetComponent<Obstacle>();
		if(obst == null) return false;
		return obst.Type == type;
	}
	
	public static bool IsAlcohol(GameObject gObj) {
		return IsObstacleType(gObj, ObstacleType.Alcohol);
	}
	
	public static bool IsPortal(GameObject gObj) {
		return IsObstacleType(gObj, ObstacleType.Portal);
	}
	
	public static bool IsWineBooster(GameObject gObj) {
		return IsObstacleType(gObj, ObstacleType.WineBooster);
	}

	public static bool IsGoldenStaff(GameObject gObj) {
		return IsObstacleType(gObj, ObstacleType.GoldenStaff);
	}
	
	public static bool IsClaw(GameObject gObj) {
		return IsObstacleType(gObj, ObstacleType.Claw);
	}
	
	public ObstacleType Type;
	public ObstaclePosition Position;
	public ObstacleWidth Width;
	public ObstacleAvoidWay AvoidWay;

	public float lenght = 0f; // длина земли, которую необходимо установить
	public float Frequency = 0f; // вероятность появления препятствия

	public List<BuildingsController.Environment.EnvironmentType> environmentTypes;

	/// <summary>
	/// Stripe is a lane index multiplied by the lane width in InitObstacle; the sign of Height
	/// picks the up or down altitude there.
	/// </summary>
	public float Stripe { get; set; }
	public float Height { get; set; }

	public List<int> FreeStripes { get; set; }


	/// <summary>
	/// Base sideways speed, proportional to the minimum forward speed: 20 when that speed is 40,
	/// and 40 when it is 80.
	/// </summary>
	float DragonAsideDefaultMovingSpeed {
		get {
			return 20f * (PersonController.Instance.forwardMinMovingSpeed / 40f);
		}
	}
	
	void Start () {
	}

	void Update () {
	}
	
	public void InitObstacle(object initObject) {



		float posX = Stripe * PersonController.Instance.stripeWidth;
		// Height scales the absolute altitude, so Height 1 with up altitude 3 gives 3, and Height
		// -1 with down altitude -2 gives -2; Alcohol during a worm hole is pinned to 0.
		float posY = (PersonController.Instance.IsWormHole && Type == ObstacleType.Alcohol ? 0f : Height) * Mathf.Abs(Height > 0f ? PersonController.Instance.movingUpAltitude : PersonController.Instance.movingDownAltitude);


		float current = 0f;
		if (Position == ObstaclePosition.OnGround) {
			current = 0;
		}
		else {
			// Converts the character's stationary world position into the parent's space, so the
			// obstacle's y matches the character's height there.
			var target = transform.parent.InverseTransformPoint(PersonController.Instance.StationaryPosition);
			current = target.y;
		}


		// Set before the switch because the sideways dragons keep this y and z and replace only x.
		transform.localPosition = new Vector3(posX, posY + current, 0f);
		transform.localRotation = Quaternion.identity;
		
		switch (Type) {
		case ObstacleType.Arc:
			if(AvoidWay == ObstacleAvoidWay.Aside) {
				// Lane -1, 0 or 1 maps to child names numbered 1, 2 or 3, so FreeStripes must be
				// non-empty and ModelHolder must hold both the box and the plane piece for that
				// number.
				var idx = this.FreeStripes[0];

				var wall = this.transform.FindChild("ModelHolder").FindChild(string.Format("box{0}", idx + 2)).gameObject;
				wall.active = false;
                var wall1 = this.transform.FindChild("ModelHolder").FindChild(string.Format("plane0{0}", idx + 2)).gameObject;
                wall1.active = false;

			}
			break;

		case ObstacleType.Dragon:
			var dObst = GetComponent<DragonController>();
			dObst.stripe = Mathf.RoundToInt(Stripe);
			
			// Every lane but the dragon's stays free: Stripe 0.6 rounds to 1, leaving {-1, 0}; a
			// rounded lane outside -1..1 removes nothing.
			FreeStripes = new List<int>() { -1, 0, 1 };
			FreeStripes.Remove(Mathf.RoundToInt(Stripe));
			break;

		case ObstacleType.DragonsFire:
			var dFire = GetComponent<DragonsFireController>();
			if (dFire != null) {
				dFire.SetRoadHeight(BuildingsController.IsMountains ? 2.35f : 0.5f);
			}
			break;

		case ObstacleType.DragonRight:
			var drObst = GetComponent<DragonController>();
			// Starts at the controller's across-start x, with motion left disabled; the vector is
			// scaled by current over minimum forward speed, so base 20 at speeds 60 and 40 gives
			// -30 here and +30 for DragonLeft.
			transform.localPosition = new Vector3(drObst.acrossStartX, transform.localPosition.y, transform.localPosition.z);
			GetComponent<ConstantMotion>().enabled = false;
			GetComponent<ConstantMotion>().position = new Vector3(-DragonAsideDefaultMovingSpeed, 0, 0) * PersonController.Instance.ForwardMovingSpeed / PersonController.Instance.forwardMinMovingSpeed;
			break;
			
		case ObstacleType.DragonLeft:
			var dlObst = GetComponent<DragonController>();
			transform.localPosition = new Vector3(dlObst.acrossStartX, transform.localPosition.y, transform.localPosition.z);
			
			GetComponent<ConstantMotion>().enabled = false;
			GetComponent<ConstantMotion>().position = new Vector3(DragonAsideDefaultMovingSpeed, 0, 0) * PersonController.Instance.ForwardMovingSpeed / PersonController.Instance.forwardMinMovingSpeed;
			break;
			
		case ObstacleType.Portal:
			break;
			
		case ObstacleType.Alcohol:
			break;
			
		case ObstacleType.Claw:
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Null picks a random lane; Random.Range with int bounds excludes the upper one, giving -1, 0
	/// or 1. Any other value must be a boxed int, or the cast throws. Lane 1 gives x = 9.5.
	/// </summary>
	int InitPositionByStripe(object indexObj) {
		int index;
		if (indexObj == null) {
			index = UnityEngine.Random.Range(-1, 2);
			
		} else {
			index = (int)indexObj;
		}
		
		transform.localPosition = new Vector3(index * 9.5f, transform.localPosition.y, transform.localPosition.z);
		return index;
	}
}
