/*
 * Unity component that stores a single serialized flag and has no behavior.
 */
using UnityEngine;
using TMPro;

using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class TextToTextMeshPro : MonoBehaviour
{
    public bool KeepExtraSettings;
}
