/*
 * Plays frame animations from a sprite sheet by pointing a renderer's texture offset and scale at
 * one cell of a grid. AnimationData describes the grid and playback. AnimatedSprite shows
 * defaultCell or starts playing at Start, then advances frames from elapsed time on each play-mode
 * Update. In the editor it keeps showing defaultCell.
 */
using UnityEngine;

[System.Serializable]
public class AnimationData
{
	public int rowNumber;
	public int colNumber;
	public int colCount = 4;
	public int rowCount = 4;
	
	public int totalCells = 4;
	public int fps = 10;
	public int defaultCell;
	public bool loop;
	public bool playOnAwake;
}

[ExecuteInEditMode]
public class AnimatedSprite : MonoBehaviour
{
	public AnimationData data;
	public Vector2 textureOffset;
	
	private Vector2 offset;
	private bool animate;
	private bool hideAfterStop;
	private bool reversed;
	private float animationStartTime;
	private bool stopAnimation;
	
	public bool IsPlaying{ get {return animate;}}

	void Start ()
	{
		if (data.playOnAwake)
		{
			Play();
		}
		else
		{
			SetAnimationSprite(data.defaultCell);
		}
	}

	void Update ()
	{
		if (Application.isPlaying)
		{
			UpdateAnimation();
		}
		else if (Application.isEditor)
		{
			SetAnimationSprite(data.defaultCell);
		}
	}
	
	public void Play()
	{
		Play(data.loop, false, false);
	}
	
	public void Play(bool loop, bool reversed, bool hideAfterStop)
	{
		renderer.enabled = true;
		
		if (reversed)
			SetAnimationSprite(data.totalCells-1);

		this.data.loop = loop;
		
		// A second Play while running changes only the loop flag; the start time, direction and
		// hide setting stay as they were.
		if (animate)
			return;
		
		animate = true;
		animationStartTime = Time.time;
		this.hideAfterStop = hideAfterStop;
		this.reversed = reversed;
	}
	
	public void SetAnimationTexture(Texture2D texture)
	{
		renderer.material.mainTexture = texture;
		SetAnimationSprite(data.defaultCell);
	}

	void UpdateAnimation()
	{
		if (!animate)
			return;

		// The frame comes from elapsed time, not from a frame count: at fps 10, 0.35 s gives frame
		// 3, then it wraps by totalCells.
		var curFrame = Mathf.FloorToInt((Time.time - animationStartTime) * data.fps);
		curFrame = (curFrame + data.totalCells) % data.totalCells;
		if (reversed)
		{
			curFrame = data.totalCells-curFrame-1;
		}

		// A non-looping run stops at the first frame 0 after its last frame was shown, without
		// drawing that frame 0.
		if (curFrame == 0 && stopAnimation)
		{
			animate = false;
			stopAnimation = false;
			if (hideAfterStop)
			{
				renderer.enabled = false;
			}
			return;
		}

		SetAnimationSprite(curFrame);

		if (!data.loop)
		{
			if (curFrame == data.totalCells-1 && !reversed || curFrame == 0 && reversed)
			{
				stopAnimation = true;
			}
		}
	}

	private void SetAnimationSprite(int index)
	{
		// Cells count left to right, then top to bottom, starting from colNumber and rowNumber. In
		// a 4×4 grid, index 5 is column 1, row 1, at offset (0.25, 0.5), because V grows upward.
		var size = 1f / data.colCount;
		var sizevec = new Vector2(size, 1f / data.rowCount);
				
		int col = index % data.colCount;
		int row = index / data.colCount;
		
		var x = (col+data.colNumber)*sizevec.x;
		var y = 1-sizevec.y-(row+data.rowNumber)*sizevec.y;

		var vec = new Vector2(x, y);
		
		
		// Edit mode writes sharedMaterial, since renderer.material would create a material
		// instance.
		if (Application.isPlaying)
		{
			renderer.material.mainTextureOffset = vec+textureOffset;
			renderer.material.mainTextureScale = sizevec;
		}
		else if (Application.isEditor)
		{
			renderer.sharedMaterial.mainTextureOffset = vec+textureOffset;
			renderer.sharedMaterial.mainTextureScale = sizevec;		
		}
	}
}
