/*
 * Sets up a small gameboard view. Awake reads camera components from shared game data and builds
 * the background and slots. Each enable then moves the camera to a fixed spot with scaling turned
 * off and sizes it by screen aspect ratio.
 */
using UnityEngine;
using DG.Tweening;

public class MiniGameboard : BaseGameboard
{
    private void Awake()
    {
        if (GameController.data != null)
        {
            cameraScale = GameController.data.cameraScale.GetComponent<CameraScale>();
            gameboardCamera = GameController.data.cameraScale.GetComponent<Camera>();
            SetGameBoardBg();
            SetBoardSlots();
        }
    }
    void OnEnable()
    {
        // Runs on every enable, so the camera is reset each time the board is shown.
        Setup();
    }

    protected override void Setup()
    {
        base.Setup();
        cameraScale.enabled = false;
        // Camera sits at the origin, while the board below is placed two units lower.
        cameraScale.transform.position = new Vector3(0f, 0f, -10f);
        SetOrthographicSize();
        transform.position = new Vector3(0f, -2f, 0f);

    }

    void SetOrthographicSize()
    {
        float aspectRatio = PSUtil.GetAspectRatio();
        // Example: 0.5 falls in the 0.48–0.58 band and gets size 10. Ratios from 0.77 up to
        // exactly 1 match no band and fall to the final 9.5.
        if (aspectRatio > 1)
        {
            gameboardCamera.orthographicSize = 9.5f;
        }
        else if (aspectRatio >= 0.64 && aspectRatio < 0.77)
        {
            gameboardCamera.orthographicSize = 10.5f;
        }
        else if (aspectRatio >= 0.58 && aspectRatio < 0.64)
        {
            gameboardCamera.orthographicSize = 10;
        }
        else if (aspectRatio >= 0.48 && aspectRatio < 0.58)
        {
            gameboardCamera.orthographicSize = 10;
        }
        else if (aspectRatio >= 0.46 && aspectRatio < 0.48)
        {
            gameboardCamera.orthographicSize = 10.5f;
        }
        else
        {
            gameboardCamera.orthographicSize = 9.5f;
        }

    }
}
