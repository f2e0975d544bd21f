/*
 * Awake caches the scaler and camera from the shared camera object and builds the background and
 * slots; each enable reruns the base setup, then turns scaling on.
 */
using UnityEngine;

public class ClassicGameboard : BaseGameboard
{
    void Awake()
    {
        cameraScale = GameController.data.cameraScale.GetComponent<CameraScale>();
        gameboardCamera = GameController.data.cameraScale.GetComponent<Camera>();
        SetGameBoardBg();
        SetBoardSlots();
    }

    void OnEnable()
    {
        Setup();
    }

    protected override void Setup()
    {
        base.Setup();
        cameraScale.enabled = true;
    }
}
