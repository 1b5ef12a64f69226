/*
 * Tweens a vector from a start value to an end value over a set time, after an optional delay, as
 * a component added to the target object. AddMotion fills in every setting and records the start
 * time. Each Update then maps the elapsed fraction through the chosen easing curve, writes
 * AbstractVector and, for Position motions, the chosen axes of the transform. When time is up it
 * raises OnEnd and removes itself. RemoveMotions cancels every motion on an object without raising
 * OnEnd.
 */
using UnityEngine;

public class Motion : MonoBehaviour
{
    public enum MotionType
    {
        Abstract,   // only AbstractVector changes
        Position
    }

    public enum BehaviourType
    {
        FromTo,     // from the first vector to the second
        To          // from where it stands to the first vector
    }

    public enum FunctionType
    {
        Linear,
        SquareRoot,
        Smooth
    }

    public delegate void MotionEventHandler();
    public event MotionEventHandler OnEnd;

    private MotionType motionType;
    private FunctionType functionType;
    private float duration;
    private float delay;
    private Vector3 from;
    private Vector3 to;
    private bool moveX;
    private bool moveY;
    private bool moveZ;
    private bool local;
    private bool realTime;
    private float startTime;
    private bool ended;

    public Vector3 AbstractVector { get; private set; }

    private float Now
    {
        get { return realTime ? Time.realtimeSinceStartup : Time.time; }
    }

    private Vector3 Position
    {
        get { return local ? transform.localPosition : transform.position; }
        set
        {
            // Axes switched off by moveX, moveY or moveZ keep the transform's current value, so
            // two motions on one object can drive different axes.
            Vector3 current = Position;
            Vector3 result = new Vector3(moveX ? value.x : current.x, moveY ? value.y : current.y, moveZ ? value.z : current.z);
            if (local)
            {
                transform.localPosition = result;
            }
            else
            {
                transform.position = result;
            }
        }
    }

    // realTime: the motion goes on while the game's time is stopped.
    public static Motion AddMotion(GameObject target, MotionType motionType, BehaviourType behaviourType,
        FunctionType functionType, float duration, float delay, Vector3 first, Vector3 second,
        bool moveX = true, bool moveY = true, bool moveZ = true, bool local = false, bool realTime = true)
    {
        Motion motion = target.AddComponent<Motion>();
        motion.motionType = motionType;
        motion.functionType = functionType;
        motion.duration = duration;
        motion.delay = delay;
        motion.moveX = moveX;
        motion.moveY = moveY;
        motion.moveZ = moveZ;
        motion.local = local;
        motion.realTime = realTime;
        // The delay is counted from this call, on the same clock that Now reads in Update.
        motion.startTime = motion.Now;
        if (behaviourType == BehaviourType.To)
        {
            // A To motion of the Abstract type has no position to read, so it starts from zero.
            motion.from = motionType == MotionType.Position ? motion.Position : Vector3.zero;
            motion.to = first;
        }
        else
        {
            motion.from = first;
            motion.to = second;
        }
        motion.AbstractVector = motion.from;
        return motion;
    }

    public static void RemoveMotions(GameObject target)
    {
        foreach (Motion motion in target.GetComponents<Motion>())
        {
            // Setting ended first stops an Update already due this frame, since Destroy takes
            // effect only at the frame's end; OnEnd is not raised.
            motion.ended = true;
            Destroy(motion);
        }
    }

    private float Function(float t)
    {
        switch (functionType)
        {
            case FunctionType.SquareRoot:
                return Mathf.Sqrt(t);
            case FunctionType.Smooth:
                // Smoothstep has zero slope at both ends; for example, t = 0.25 gives 0.0625 × 2.5
                // = 0.15625.
                return t * t * (3 - 2 * t);
            default:
                return t;
        }
    }

    void Update()
    {
        if (ended)
        {
            return;
        }

        // A zero or negative duration gives t = 1, so the motion jumps to its end on the first
        // Update and skips the delay. For example, duration 2 and delay 1, checked 2 s after the
        // start, give (2 − 1) / 2 = 0.5.
        float t = duration > 0 ? (Now - startTime - delay) / duration : 1;
        if (t < 0)
        {
            return;
        }

        // t is capped at 1, so a late frame lands exactly on the end value instead of overshooting
        // it.
        AbstractVector = from + (to - from) * Function(Mathf.Min(t, 1));
        if (motionType == MotionType.Position)
        {
            Position = AbstractVector;
        }

        if (t >= 1)
        {
            ended = true;
            if (OnEnd != null)
            {
                OnEnd();
            }
            // The component is removed only after OnEnd, so handlers can still read
            // AbstractVector, which holds the final value.
            Destroy(this);
        }
    }
}
