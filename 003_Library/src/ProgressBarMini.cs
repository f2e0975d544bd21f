/*
 * Drives a slider and three checkpoint goals, where child 1 of each goal is its in-progress marker
 * and child 2 its finished marker. init fills the bar from a checkpoint count, and
 * intiProgressBarForQuests fills it from WeeklyQuests state; SetProgress then switches each goal's
 * markers.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ProgressBarMini : MonoBehaviour {

	const int NO_OF_CHECKPOINTS=3;

	[Space(10)]
	[Header("PUBLIC GAMEOBJECT REFERENCES")]

	public Slider fillProgressBar;
	/// <summary>
	/// Both init methods fill these arrays from goals, so one of them must run before SetProgress.
	/// goals needs at least three entries, each with three or more children.
	/// </summary>
	GameObject[] inProgressCheckPoints = new GameObject [NO_OF_CHECKPOINTS];
	GameObject[] finishedCheckPoints = new GameObject [NO_OF_CHECKPOINTS];
	public GameObject[] goals;
	public GameObject mysterybox;


	public void init(int progress) 
{
	for (int i = 0; i < NO_OF_CHECKPOINTS; i++)
		{
		inProgressCheckPoints [i] = goals [i].transform.GetChild (1).gameObject;
		finishedCheckPoints [i] = goals [i].transform.GetChild (2).gameObject;
		}

	// For example, progress 2 gives 2/3, about 0.667.
	fillProgressBar.value= progress/(float)NO_OF_CHECKPOINTS;

	SetProgress (progress);
}

	public void intiProgressBarForQuests(float currProgress, float target, bool fromQuestPanel=false)
 {
		for (int i = 0; i < NO_OF_CHECKPOINTS; i++)
		{
			inProgressCheckPoints [i] = goals [i].transform.GetChild (1).gameObject;
			finishedCheckPoints [i] = goals [i].transform.GetChild (2).gameObject;
		}

		float totalQuestLenght = WeeklyQuests.CurrentQuest.Quests.Count;
		fillProgressBar.value = currProgress / target / totalQuestLenght;

		if(WeeklyQuests.CurrentQuest.QuestCompleted)
		{
			fillProgressBar.value = 1;
			mysterybox.SetActive (false);
			int l = goals.Length;

			for (int i = 0; i < l; i++)
			{
				if(i<l)
				{
					inProgressCheckPoints [i].SetActive (false);
				}
				finishedCheckPoints [i].SetActive (true);
			}
		}
		else
		{
			// Finished sub-quests plus the fraction of the current one. For example, sub-quest 1
			// of 3 quests with progress 5 of 10 gives 1/3 + 5/30 = 0.5.
			fillProgressBar.value = (float) Game.CurrentQuestSubId / totalQuestLenght + currProgress / (target * totalQuestLenght);
			bool isBeginnerQuest = false;
			if (WeeklyQuests.CurrentQuest.Id == 0) {
				mysterybox.SetActive (false);
				isBeginnerQuest = true;
			} else
				mysterybox.SetActive (true);

			int checkPointValue= Game.CurrentQuestSubId;
			SetProgress (checkPointValue, WeeklyQuests.CurrentQuest.Quests.Count, isBeginnerQuest);
		}


}

	private void SetProgress(int checkPointValue, int maxNoOfIterations=-1, bool isBeginnerQuest = false)
	{
		for(int i=0;i<NO_OF_CHECKPOINTS;i++)
		{
			if(i >= checkPointValue)
			{
				inProgressCheckPoints[i].SetActive (true);
				finishedCheckPoints[i].SetActive (false);
			}

			if(i < checkPointValue)
			{
				inProgressCheckPoints[i].SetActive (false);
				finishedCheckPoints[i].SetActive (true);
			}
		}
		// On a completed, non-beginner quest, the last goal is hidden and the mystery box is shown
		// in its place.
		if (WeeklyQuests.CurrentQuest != null && WeeklyQuests.CurrentQuest.QuestCompleted && !isBeginnerQuest) {
			mysterybox.SetActive (true);
			goals [NO_OF_CHECKPOINTS - 1].SetActive (false);
		}
	}

}
