/*
 * Options screen: Start loads the tutorial and camera flags from PlayerPrefs and the volumes from
 * AudioController into fields. OnGUI edits those fields with two sliders and two toggle buttons,
 * and only the Back button writes them back and returns to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionsController : MonoBehaviour {
	public GUISkin menuSkin;
	public GUISkin optionsMenuSkin;
	
	public Vector2 optionsPos;
	public Vector2 optionsPadding;
	public float sliderThumbSize;
	
	public Rect backButtonRect;
	
	float audioVolume;
	float musicVolume;
	bool tutorial;
	bool firstPersonCamera;
	
	void Start () {
		// When the keys are absent, the tutorial defaults to on and the camera to third person;
		// both are stored as 1 or 0.
		tutorial = PlayerPrefs.GetInt("Tutorial", 1) == 1;
		firstPersonCamera = PlayerPrefs.GetInt("Camera", 0) == 1;
		
		AudioController.LoadVolumes();
		audioVolume = AudioController.SoundVolume;
		musicVolume = AudioController.MusicVolume;
		
	}
	
	void Update () {
	}
	
	void OnGUI(){
		GUI.skin = menuSkin;
		
		// Until Back is pressed, the edits exist only in this component's fields.
		if(AudioController.ButtonSound(Tools.ScaleRect(backButtonRect), "Back")){
			PlayerPrefs.SetInt("Tutorial", tutorial?1:0);
			PlayerPrefs.SetInt("Camera", firstPersonCamera?1:0);
			AudioController.SoundVolume = audioVolume;
            AudioController.MusicVolume = musicVolume;
			AudioController.SaveVolumes();
			
			 SelectModeSceneController.Instance.SetUiType(SelectModeSceneController.UIType.MainMenu);

            var elements = new Dictionary<string, string>();
            elements.Add("Tutorial", tutorial ? "On" : "Off");
            elements.Add("Camera", firstPersonCamera ? "1stPerson" : "3rdPerson");
            elements.Add("SoundVolume", audioVolume.ToString());
            elements.Add("MusicVolume", musicVolume.ToString());
        }
		
		DisplayContent();
	}
	
	void DisplayContent(){
		GUI.skin = menuSkin;
		
		var labelStyle = new GUIStyle();
		labelStyle.font = menuSkin.font;
		labelStyle.alignment = TextAnchor.UpperRight;
		labelStyle.normal.textColor = new Color(255/255f, 235/255f, 26/255f);
		
		var optionStyle = new GUIStyle();
		optionStyle.font = menuSkin.font;
		optionStyle.alignment = TextAnchor.UpperLeft;
		optionStyle.normal.textColor = new Color(1f, 1f, 1f);
		
		// The thumb is sized by Tools.ScaleScalar, two units wider than it is tall, and the slider
		// gets a negative top padding of a fifth of the thumb size, rounded up.
		GUI.skin.horizontalSliderThumb.fixedWidth = Tools.ScaleScalar(sliderThumbSize + 2);
		
		GUI.skin.horizontalSliderThumb.fixedHeight = Tools.ScaleScalar(sliderThumbSize);
		
		GUI.skin.horizontalSlider.padding = new RectOffset(0,0,-Mathf.CeilToInt(Tools.ScaleScalar(sliderThumbSize/5)),0);
		
		
		// Rows step down by optionsPadding.y; labels are right-aligned ending optionsPadding.x
		// left of optionsPos.x, and their controls start optionsPadding.x to its right.
		float y = 0f;
		
		GUI.Label(Tools.ScaledRect(optionsPos.x - optionsPadding.x, optionsPos.y+y, 200f, 50f), "Music", labelStyle);
		// Both volumes are kept in the 0 to 1 range by the slider bounds.
		musicVolume = GUI.HorizontalSlider(Tools.ScaledRect(optionsPos.x+optionsPadding.x, optionsPos.y+y+2, 135f, 12f), musicVolume, 0f, 1f);
		y += optionsPadding.y;
		
		
		GUI.Label(Tools.ScaledRect(optionsPos.x - optionsPadding.x, optionsPos.y+y, 200f, 50f), "Sound", labelStyle);
		audioVolume = GUI.HorizontalSlider(Tools.ScaledRect(optionsPos.x+optionsPadding.x, optionsPos.y+y+2, 135f, 12f), audioVolume, 0f, 1f);
		y += optionsPadding.y;
		
		
		GUI.Label(Tools.ScaledRect(optionsPos.x - optionsPadding.x, optionsPos.y+y, 200f, 50f), "Tutorial", labelStyle);
		// The toggle buttons use optionsMenuSkin, shifted 35 left and 10 up from the slider
		// column, and the skin is switched back to menuSkin before the next label.
		GUI.skin = optionsMenuSkin;
		if(AudioController.ButtonSound(Tools.ScaledRect(optionsPos.x+optionsPadding.x - 35f, optionsPos.y+y-10, 60f, 35f),tutorial?"On":"Off")){
			tutorial = !tutorial;
		}
		y += optionsPadding.y;
		
		GUI.skin = menuSkin;
		GUI.Label(Tools.ScaledRect(optionsPos.x - optionsPadding.x, optionsPos.y+y, 200f, 50f), "Camera", labelStyle);
		GUI.skin = optionsMenuSkin;
		if(AudioController.ButtonSound(Tools.ScaledRect(optionsPos.x+optionsPadding.x - 35f, optionsPos.y+y-10, 60f, 35f),firstPersonCamera?"1st":"3rd")){
			firstPersonCamera = !firstPersonCamera;
		}
		y += optionsPadding.y;
	}
}
