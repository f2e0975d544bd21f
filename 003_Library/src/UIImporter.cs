/*
 * Unity component whose only content is a serialized reference to a UIStyle asset.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UIImporter : MonoBehaviour
{
    public UIStyle uIStyle;
}
