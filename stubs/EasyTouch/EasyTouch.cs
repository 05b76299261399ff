// Stand-in for EasyTouch (EasyTouch plug-in, not served by any registry): its static gesture events, raised by the host's touch and swipe input through RaiseSwipe/RaiseTap2Fingers.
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

    /// <summary>
    /// Host hook: one finger swipes from one screen position (pixels, origin bottom left) to another:
    /// On_SwipeStart at from, On_Swipe and On_SwipeEnd at to, with the direction of the move.
    /// </summary>
    public static void RaiseSwipe(Vector2 from, Vector2 to)
    {
        On_SwipeStart?.Invoke(new Gesture { fingerIndex = 0, position = from, swipe = SwipeDirection.None });
        var direction = DirectionOf(to - from);
        On_Swipe?.Invoke(new Gesture { fingerIndex = 0, position = to, swipe = direction });
        On_SwipeEnd?.Invoke(new Gesture { fingerIndex = 0, position = to, swipe = direction });
    }

    /// <summary>Host hook: a tap with two fingers at a screen position (pixels).</summary>
    public static void RaiseTap2Fingers(Vector2 position)
    {
        On_SimpleTap2Fingers?.Invoke(new Gesture { fingerIndex = 0, position = position, swipe = SwipeDirection.None });
    }

    /// <summary>The nearest of the eight directions (45 degree sectors); None for no move.</summary>
    private static SwipeDirection DirectionOf(Vector2 delta)
    {
        if (delta.x == 0f && delta.y == 0f)
        {
            return SwipeDirection.None;
        }
        var angle = System.MathF.Atan2(delta.y, delta.x) * 180f / System.MathF.PI; // -180..180, 0 = right, 90 = up
        var sector = (int)System.MathF.Round(angle / 45f);
        switch (sector)
        {
            case 0: return SwipeDirection.Right;
            case 1: return SwipeDirection.UpRight;
            case 2: return SwipeDirection.Up;
            case 3: return SwipeDirection.UpLeft;
            case -1: return SwipeDirection.DownRight;
            case -2: return SwipeDirection.Down;
            case -3: return SwipeDirection.DownLeft;
            default: return SwipeDirection.Left; // 4 or -4
        }
    }
}
