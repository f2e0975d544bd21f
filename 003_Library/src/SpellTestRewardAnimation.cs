/*
 * A popup that hides itself as soon as its intro animation begins.
 */
using WellaLor;
using UnityEngine;

public class SpellTestRewardAnimation : PopupScreen {

    public override void IntroAnimation() {
        CheckHide();
    }
}
