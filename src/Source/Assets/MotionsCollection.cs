/*
 * Groups motions and raises OnMotionsEnd once the number of OnEnd calls reaches the number of
 * motions added.
 */
using System.Collections.Generic;

public class MotionsCollection
{
    private readonly List<Motion> motions = new List<Motion>();
    private int motionsEnded;

    public event Motion.MotionEventHandler OnMotionsEnd;

    public Motion this[int index]
    {
        get { return motions[index]; }
    }

    public void AddMotion(Motion motion)
    {
        motions.Add(motion);
        motion.OnEnd += () =>
        {
            // This counts endings, not distinct motions; a motion cancelled by RemoveMotions never
            // adds to it.
            motionsEnded++;
            if (motionsEnded == motions.Count && OnMotionsEnd != null)
            {
                OnMotionsEnd();
            }
        };
    }
}
