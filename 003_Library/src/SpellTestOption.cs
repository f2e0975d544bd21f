/*
 * Drives one answer button of the spell test. Setup shows its text and clears both animator flags
 * so that a reused button starts neutral. The answer callbacks set the matching animator flag and
 * play the valid or invalid sound.
 */
using System;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class SpellTestOption : MonoBehaviour {
    [SerializeField] private WELRERENText label;
    [SerializeField] private Animator animator;
    [SerializeField] private AudioClip validWordSfx;
    [SerializeField] private AudioClip invalidWordSfx;
    private static readonly int Correct = Animator.StringToHash("correct");
    private static readonly int Wrong = Animator.StringToHash("wrong");
    
    private string _text;
    public void Setup(String txt) {
        _text = txt;
        label.text = txt;
        ResetAnimatorState();
    }

    private void ResetAnimatorState() {
        animator.SetBool(Correct, false);
        animator.SetBool(Wrong, false);
    }

    public void OnCorrectAnswer() {
        animator.SetBool(Correct, true);
        SoundController.data.playAudioClip(validWordSfx);
    }

    public void OnWrongAnswer() {
        animator.SetBool(Wrong, true);
        SoundController.data.playAudioClip(invalidWordSfx);
    }
}
