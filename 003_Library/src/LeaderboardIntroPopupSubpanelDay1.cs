/// <summary>
/// Subpanel whose Init ignores its arguments and does nothing.
/// </summary>
public class LeaderboardIntroPopupSubpanelDay1 : LeaderboardIntroPopupSubpanel {
    public override void Init(params object[] args) {
        
    }
}
