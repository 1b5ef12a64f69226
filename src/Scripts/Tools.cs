using UnityEngine;

public static class Tools
{
	// The menus are laid out on a 320 x 480 screen and scaled to the real one.
	const float LayoutWidth = 320f;
	const float LayoutHeight = 480f;

	public struct BoolVector2
	{
		public bool x;
		public bool y;
	}

	public static float ScreenHeightCoefficient
	{
		get { return Screen.height / LayoutHeight; }
	}

	public static float ScaleScalar(float value)
	{
		return value * ScreenHeightCoefficient;
	}

	// fromCenterX: x is the rect's middle, measured from the middle of the screen; else its left edge.
	// fromCenterY: the same for y; else its top edge. byWidth: scaled by the screen's width rather than its height.
	public static Rect ScaledRect(float x, float y, float width, float height, bool fromCenterX = true, bool fromCenterY = false, bool byWidth = false)
	{
		float k = byWidth ? Screen.width / LayoutWidth : ScreenHeightCoefficient;
		float w = width * k;
		float h = height * k;
		float left = fromCenterX ? Screen.width / 2f + x * k - w / 2 : x * k;
		float top = fromCenterY ? Screen.height / 2f + y * k - h / 2 : y * k;
		return new Rect(left, top, w, h);
	}

	public static Rect ScaleRect(Rect rect, bool fromCenterX = true, bool fromCenterY = false)
	{
		return ScaledRect(rect.x, rect.y, rect.width, rect.height, fromCenterX, fromCenterY);
	}

	public static Rect ScaleRect(Rect rect, BoolVector2 fromCenter)
	{
		return ScaleRect(rect, fromCenter.x, fromCenter.y);
	}

	// Touches count from the bottom of the screen, GUI rects from its top.
	public static bool IsInsideRect(Vector2 touchPosition, Rect rect)
	{
		return rect.Contains(new Vector2(touchPosition.x, Screen.height - touchPosition.y));
	}

	public static int IntFromProbabilities(float[] probabilities)
	{
		float sum = 0;
		foreach (float p in probabilities)
		{
			sum += p;
		}
		float r = Random.value * sum;
		for (int i = 0; i < probabilities.Length; i++)
		{
			r -= probabilities[i];
			if (r < 0)
			{
				return i;
			}
		}
		return sum > 0 ? probabilities.Length - 1 : Random.Range(0, probabilities.Length);
	}

	public static bool RandomBool
	{
		get { return Random.value < 0.5f; }
	}

	// A value between min and max, the more often near max the greater the exponent.
	public static float RandomExp(float exponent, float min, float max)
	{
		return min + (max - min) * Mathf.Pow(Random.value, 1f / exponent);
	}

	public static float Distance2D(Vector3 a, Vector3 b)
	{
		return Mathf.Sqrt(Mathf.Pow(a.x - b.x, 2) + Mathf.Pow(a.z - b.z, 2));
	}

	public static void SetAnimationDuration(Animation animation, string clip, float duration)
	{
		AnimationState state = animation[clip];
		if (state != null)
		{
			state.speed = state.length / duration;
		}
	}

	public static Vector3 GetScaledMeshSize(GameObject obj)
	{
		return Vector3.Scale(obj.GetComponent<MeshFilter>().mesh.bounds.size, obj.transform.lossyScale);
	}
}
