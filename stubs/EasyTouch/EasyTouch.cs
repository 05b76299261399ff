// Stand-in for EasyTouch (EasyTouch plug-in, not served by any registry): its static gesture events; nothing here raises them (the host's taps and drags go through Input's mouse).
using UnityEngine;

/// <summary>What a gesture handler is told.</summary>
public class Gesture
{
    public int fingerIndex;
    public Vector2 position;
    public EasyTouch.SwipeDirection swipe;
}

public class EasyTouch : MonoBehaviour
{
    public enum SwipeDirection { None, Left, Right, Up, Down, UpLeft, UpRight, DownLeft, DownRight, Other }

    public delegate void SwipeStartHandler(Gesture gesture);
    public delegate void SwipeHandler(Gesture gesture);
    public delegate void SwipeEndHandler(Gesture gesture);
    public delegate void SimpleTapHandler(Gesture gesture);
    public delegate void EasyTouchIsReadyHandler();

    public static event SwipeStartHandler On_SwipeStart;
    public static event SwipeHandler On_Swipe;
    public static event SwipeEndHandler On_SwipeEnd;
    public static event SimpleTapHandler On_SimpleTap2Fingers;
    public static event EasyTouchIsReadyHandler On_EasyTouchIsReady;

    /// <summary>The EasyTouch component in the scene, once it has woken.</summary>
    public static EasyTouch instance;

    /// <summary>Whether mouse input stands in for touches (set by the game; the host raises gestures directly).</summary>
    public bool enableSimulation;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        On_EasyTouchIsReady?.Invoke();
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
