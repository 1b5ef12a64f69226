using UnityEngine;

// Shows and hides the renderers below it, once each period, while it is enabled; shows them whole when disabled.
public class BlinkingRenderer : MonoBehaviour
{
    public float period;

    void Update()
    {
        SetVisible(transform, Time.time % period < period / 2);
    }

    void OnDisable()
    {
        SetVisible(transform, true);
    }

    private static void SetVisible(Transform target, bool visible)
    {
        if (target.renderer != null)
        {
            target.renderer.enabled = visible;
        }
        foreach (Transform child in target)
        {
            SetVisible(child, visible);
        }
    }
}
