/*
 * Abstract base for quest-center card UI behaviours. Setup stores the parsed quest data and the
 * owning screen, then calls the subclass's Refresh. RefreshInteractable turns the card's Button on
 * only when onClickMaps has an entry for the card's quest type, and routes clicks to that entry's
 * event.
 */
using System;
using System.Collections.Generic;
using static Quests;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Events;

public abstract class QuestCenterCard : MonoBehaviour
{
	[Serializable]
	public struct QuestClickMap { public QuestCenterQuestType questType; public UnityEvent attachedEvent; }

	[Serializable]
	public struct QuestIconMap { public QuestCenterQuestType questType; public Sprite questIconSprite; }
	
	[SerializeField]
	protected QuestCenterParsedQuestData CardData;

	[SerializeField]
	protected List<QuestClickMap> onClickMaps;
	
	protected QuestCenterScreen Parent;

	public abstract void Refresh();

	public abstract void RefreshRewards();

	public abstract void RefreshProgress();

	/// <summary>
	/// Null setupData is ignored, so the card keeps its previous data and parent and is not
	/// refreshed.
	/// </summary>
	public void Setup(QuestCenterParsedQuestData setupData,QuestCenterScreen parent)
	{
		if (setupData != null)
		{
			CardData = setupData;
			Parent = parent;
			Refresh();
		}
	}

	public void RefreshInteractable()
	{
		Button _btn = gameObject.GetComponent<Button>();
		if (_btn != null)
		{
			// Disabled first, so a card whose quest type has no matching entry stays unclickable.
			_btn.enabled = false;
			for (int i = 0; i < onClickMaps.Count; i++)
			{
				if (onClickMaps[i].questType == CardData.QcQuestType)
				{
					//Reset RayCast Target (make ui elements clickable)
					Image _image = gameObject.GetComponent<Image>();
					if (_image != null)
					{
						_image.raycastTarget = true;
					}
					_btn.enabled = true;
					//Remove All Previously Attached Events
					_btn.onClick.RemoveAllListeners();
					//link new events
					_btn.onClick.AddListener(() => onClickMaps[i].attachedEvent?.Invoke());
					break;
				}
			}
		}	
	}
	
}
