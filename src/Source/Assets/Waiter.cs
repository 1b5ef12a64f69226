/*
 * Calls OnEnd once WaitingTime seconds of game time have passed since Start, then removes itself;
 * WaitingTime is read every frame, so changing it moves the deadline.
 */
using UnityEngine;

public class Waiter : MonoBehaviour
{
    public delegate void WaiterEventHandler();
    public event WaiterEventHandler OnEnd;

    public float WaitingTime;
    private float startTime;

    void Start()
    {
        startTime = Time.time;
    }

    void Update()
    {
        if (Time.time - startTime >= WaitingTime)
        {
            if (OnEnd != null)
            {
                OnEnd();
            }
            Destroy(this);
        }
    }
}
