/*
 * Timed power-up effects live as components on a game object, and the attach helpers keep at most
 * one per kind. Attaching a kind that is already active restarts its timer instead of adding a
 * second component. Each frame the component checks its time; once expired it raises OnEnd and
 * removes itself. Durations per upgrade level come from DurationArray and are saved in
 * PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Linq;

public class PowerUp : MonoBehaviour {
	
	/// <summary>
	/// Rows follow PowerUpType order, columns are upgrade levels 0 to 5; None has no row.
	/// </summary>
	static readonly float[,] DurationArray = { 
		{ 5f, 10f, 15f, 25f, 30f, 35f },	// GoldenStaff
		{ 7f, 15f, 25f, 30f, 40f, 50f },	// WormHole
		{ 5f, 10f, 15f, 25f, 30f, 35f },	// WineBooster
		{ 5f, 10f, 15f, 25f, 30f, 35f },	// TigerClaw	
	};
	
	static readonly string PowerUpDurationPrefix = "PowerUpDurationTime";
	
	public enum PowerUpType {
		GoldenStaff,
		WormHole,
		WineBooster,
		TigerClaw,
		None
	}
	
	public PowerUpType powerUpType;
	
	public delegate void PowerUpEventsHandler();
	public event PowerUpEventsHandler OnEnd;
	
	public float duration;
	float startTime;
	
	void Start() {
		startTime = Time.time;
	}
	
	void Update() {
		if (IsEnded) {
			End();
		}
	}
	
	void End() {
		if (OnEnd != null) OnEnd();
		Destroy(this);
	}
	
	bool IsEnded {
		get { return Time.time > startTime + duration; }
	}
	
	/// <summary>
	/// Fraction of the duration used: 4 s into a 10 s power-up gives 0.4.
	/// </summary>
	public float Progress {
		get { return (Time.time - startTime) / duration; }
	}
	
	static PowerUp GetPowerUp(GameObject gObj, PowerUpType type) {
		var powerUps = gObj.GetComponents<PowerUp>();
		return powerUps.FirstOrDefault(powerUp => powerUp.powerUpType == type);
	}
	
	public static bool IsPowerUpAttached(GameObject gObj, PowerUpType type) {
		if (GetPowerUp(gObj, type) != null) return true;
		return false;
	}
	
	/// <summary>
	/// Stored duration times the current time scale, so 10 s at scale 1.5 gives 15; any earlier
	/// OnEnd handler is replaced.
	/// </summary>
	public static float AttachPowerUp(GameObject gObj, PowerUpType type, PowerUpEventsHandler onEnd) {
		var powerUp = AttachPowerUp(gObj, type, GetPowerUpDurationTimeForPowerUpType(type) * Time.timeScale);
		powerUp.OnEnd = onEnd;
		return GetPowerUpDurationTimeForPowerUpType(type) * Time.timeScale;
	}
	
	static PowerUp AttachPowerUp(GameObject gObj, PowerUpType type, float duration) {
		var powerUp = GetPowerUp(gObj, type);
		if (powerUp != null) {
			// A restart keeps the existing handler, while a new component gets its start time in
			// Start.
			powerUp.startTime = Time.time;
		}
		else {
			powerUp = gObj.AddComponent<PowerUp>();
			powerUp.powerUpType = type;
		}
		powerUp.duration = duration;
		return powerUp;
	}
	
	public static void UnattachPowerUp(GameObject gObj, PowerUpType type) {
		var powerUp = GetPowerUp(gObj, type);
		Destroy(powerUp);
	}
	
	public static void UnattachPowerUps(GameObject gObj) {
		var powerUps = gObj.GetComponents<PowerUp>();
		foreach (var powerUp in powerUps) {
			Destroy(powerUp);
		}
	}
	
	public static float GetPowerUpDurationTimeForPowerUpType(PowerUpType type) {
		// The key is the enum name plus the suffix, such as WormHolePowerUpDurationTime; with no
		// saved value the level-0 duration is used.
		return PlayerPrefs.GetFloat(type + PowerUpDurationPrefix, DurationArray[(int)type, 0]);
	}
	
	public static void SetPowerUpDurationTimeForPowerUpType(PowerUpType type, int level) {
		if (level <= StoreMenuController.MaxPowerUpLevel) {
			PlayerPrefs.SetFloat(type + PowerUpDurationPrefix, DurationArray[(int)type, level]);
		}
	}
}
