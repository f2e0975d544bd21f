/*
 * Moves the board camera between a default view and a zoomed view around a point. OnEnable snaps
 * it back to the default position and size. ZoomIn tweens the position to the focus over ZOOM_TIME
 * and changes the orthographic size at once; ZoomOut reverses both. The zoomed flag makes each
 * call act only once in turn, and each call also notifies PowerupManager when one exists.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using WELREREN;

/// <summary>
/// The board camera: zooms in on a cell and back out to its default view.
/// </summary>
public class CameraScale : MonoBehaviour
{
    public static CameraScale instance;
    public static readonly Dictionary<WELRERENThemes, Color32> CAMERA_THEMED_COLOR = new Dictionary<WELRERENThemes, Color32>
    {
        { WELRERENThemes.ThemeWWCurrent, new Color32(37, 40, 80, 255) },
        { WELRERENThemes.VintageTheme, new Color32(94, 72, 54, 255) },
        { WELRERENThemes.ChristmasTheme, new Color32(22, 66, 50, 255) },
    };

    private const float ZOOM_FACTOR = 0.6f;
    private const float ZOOM_TIME = 0.25f;

    public Camera _camera;
    public bool zoomed;
    public float defaultSize = 9.38f;
    private Vector3 defaultPosition = new Vector3(0f, -1.21f, -10f);

    void Awake()
    {
        instance = this;
        if (_camera == null)
            _camera = GetComponent<Camera>();
    }

    void OnEnable()
    {
        zoomed = false;
        transform.position = defaultPosition;
        if (_camera != null)
            _camera.orthographicSize = defaultSize;
    }

    public bool IsZoomedIn()
    {
        return zoomed;
    }

    public void ZoomIn(Vector3 focus)
    {
        if (zoomed || !enabled || _camera == null)
            return;
        zoomed = true;
        // The camera keeps the default z of -10, so only x and y follow the focus.
        transform.DOMove(new Vector3(focus.x, focus.y, defaultPosition.z), ZOOM_TIME);
        // Example: 9.38 × 0.6 gives a size of 5.628, so the view shows 60% of its default height;
        // the size jumps while the position animates over 0.25 s.
        _camera.orthographicSize = defaultSize * ZOOM_FACTOR;
        if (PowerupManager.instance != null)
            PowerupManager.instance.ZoomIn();
    }

    public void ZoomOut()
    {
        // Unlike ZoomIn, this does not check enabled, so a disabled component can still zoom out.
        if (!zoomed || _camera == null)
            return;
        zoomed = false;
        transform.DOMove(defaultPosition, ZOOM_TIME);
        _camera.orthographicSize = defaultSize;
        if (PowerupManager.instance != null)
            PowerupManager.instance.ZoomOut();
    }
}
