/*
 * Runs the chest-slot panel of the inventory. It keeps the player's chest data in the static
 * PlayerChests, requests that data from the server when it is missing, and rebuilds the slot icons
 * and timer labels from it. Server responses arrive through the static OnChestsMessage. When the
 * panel is active, a reward plays a delayed unboxing before the new data is applied; otherwise the
 * data is only cached for the next UpdateUI. OnChestButton decides which of the start, crystal,
 * video or open actions to show for a slot, and those actions send Open or TimerReward messages.
 */
using UnityEngine;
using System.Collections;
using static Networking.Message;
using Inventory;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace ValbeLia.UI.Inventory
{
	public class ChestsState : MonoBehaviour, ISelectionGrid
	{
		/// <summary>
		/// Assigned in Awake; the static handlers reach the panel only through this field and test
		/// it before use.
		/// </summary>
		public static ChestsState instance;

		/// <summary>
		/// Static so the data outlives a disabled panel; OnEnable requests it only while this is
		/// null.
		/// </summary>
		public static Chests PlayerChests = null;

		private static string _NotificationTemplate = "Открыт {0}!";

		private static Dictionary<Chests.ChestTypes, string> ChestType2Name = new Dictionary<Chests.ChestTypes, string> {
			{ Chests.ChestTypes.None, "Случайный сундук" },
			{ Chests.ChestTypes.Wooden, "Маленький сундук" },
			{ Chests.ChestTypes.Iron, "Средний сундук" },
			{ Chests.ChestTypes.Silver, "Большой сундук" },
			{ Chests.ChestTypes.Golden, "Легендарный сундук" }
		};
		
		/// <summary>
		/// Index into ChestCells and PlayerChests.ChestList; -1 means no slot is selected.
		/// </summary>
		private int _selectedChestId;
		/// <summary>
		/// Crystal price last computed by UpdateCristalButton; OnCristallButton checks the player's
		/// balance against it, so it must have been refreshed for the current slot first.
		/// </summary>
		private double _openCritalsCount;

		public InventoryState ParentInventory;
		public Button OpenButton;
		public Button CristallButton;
		public ChestInfoPanel InfoPanel;
		public List<Sprite> ChestIcons;
		public List<ChestCell> ChestCells;
		public ChestUnboxing ChestUnboxing;

		[System.Serializable]
		public class ChestInfoPanel
		{
			public GameObject GameObject;
			public CustomMultilineText NameText;
			public GameObject CoinObject;
			public GameObject CristalObject;
			public GameObject FirstSphereObject;
			public GameObject SecondSphereObject;
			public GameObject CombatPotionObject;
			public GameObject PotionObject;
			public List<GameObject> RuneObjects;
		};

		void Awake()
		{
			instance = this;

			_selectedChestId = -1;
			GetComponent<UIState>().ActivateEvent += OnActivate;
			GetComponent<UIState>().DeactivateEvent += OnDeactivate;
		}

		void Start()
		{
			OpenButton.gameObject.SetActive(false);
			if (PlayerChests != null)
			{
				UpdateUI();
			}
		}

		void OnEnable()
		{
			// Removing before adding keeps a single subscription even if OnEnable runs again.
			Networking.Connection.Client.EventSystem.ChestsEvent -= OnChestsMessage;
			Networking.Connection.Client.EventSystem.ChestsEvent += OnChestsMessage;
			if (PlayerChests == null)
			{
				RequestChests();
			}
		}
		
		void OnDisable()
		{
			Networking.Connection.Client.EventSystem.ChestsEvent -= OnChestsMessage;
		}

		void OnActivate()
		{
			UpdateSelection(false);
			UpdateUI();
		}
		void OnDeactivate()
		{
			ClearSelection(false);
		}

		public void ClearSelection(bool isAnimated)
		{
			_selectedChestId = -1;
			InventoryInfoPanel.instance.Clear();
			InfoPanel.GameObject.SetActive(false);
			OpenButton.gameObject.SetActive(false);
			CristallButton.gameObject.SetActive(false);
			UpdateSelection(isAnimated);
		}
		
		void UpdateSelection(bool isAnimated)
		{
			foreach(var chestObject in ChestCells)
			{
				chestObject.UpdateSelection(false, isAnimated);
			}
			// Every cell is unhighlighted first, then only the selected one is highlighted again.
			if (_selectedChestId >= 0)
			{
				ChestCells[_selectedChestId].UpdateSelection(true, isAnimated);
			}
		}

		public static void RequestChests()
		{
			if (instance)
			{
				// Only the component is disabled; UpdateChests re-enables it when a response is
				// applied.
				instance.OpenButton.enabled = false;
			}
			var requestMsg = new ChestsMsg()
			{
				OpCode = ChestsMsg.OperationCodes.Request
			};
			Networking.Connection.Client.Send(requestMsg, true);
		}

		public static void OnChestsMessage(ChestsMsg message)
		{
			if (message.OpCode == ChestsMsg.OperationCodes.Response)
			{
				OnResponceMessage(message);
			}
		}

		private static void OnResponceMessage(ChestsMsg message)
		{
			// The incoming value is turned into an absolute start tick by subtracting it from now,
			// e.g. 36,000,000,000 ticks (one hour) gives a start one hour ago. When no chest is
			// opening, the start is simply now.
			message.OpenTimeSpan = DateTime.UtcNow.Ticks - message.OpenTimeSpan;
			if (!Chests.GetFromData(message.ChestsData).IsOpening)
			{
				message.OpenTimeSpan = DateTime.UtcNow.Ticks;
			}
			// Unity's bool conversion also treats a destroyed panel as absent.
			if (instance && instance.isActiveAndEnabled)
			{
				if (message.Reward != null)
				{
					MainState.Instance.AddFunds(message.Reward.Gold, message.Reward.Cristals);
					// Funds are added at once, but the chest data is replaced only in the unboxing
					// callback, so the grid keeps its old state during the animation.
					instance.StartCoroutine(instance.UnboxDelayed(ChestUnboxing.UnboxDelay, message));
				}
				else
				{
					instance.UpdateChests(message);
				}
			} 
			else 
			{
				// With the panel hidden, the data is only cached; Start or OnActivate renders it
				// later.
				PlayerChests = Chests.GetFromData(message.ChestsData);
				PlayerChests.StartOpenTime = new DateTime(message.OpenTimeSpan);
			}
        }

		void UpdateChests(ChestsMsg message)
		{
			PlayerChests = Chests.GetFromData(message.ChestsData);
			PlayerChests.StartOpenTime = new DateTime(message.OpenTimeSpan);
			instance.UpdateUI();
			instance.OpenButton.enabled = true;
			instance.CristallButton.enabled = true;
			if (instance._selectedChestId >= 0)
			{
				// The selection is dropped if the slot is now empty, already opened, or is the
				// opening slot with its timer run out. Otherwise OnChestButton is re-run to
				// rebuild the panels for the new data.
				if (PlayerChests.ChestList[instance._selectedChestId] == Chests.ChestTypes.None
					||	PlayerChests.IsOpened[instance._selectedChestId]
					||	(PlayerChests.IsOpening
					&&	instance._selectedChestId == PlayerChests.OpenId
					&&	PlayerChests.TimeToOpen.Ticks < 0))
				{
					instance.ClearSelection(false);
				}
				else
				{
					instance.OnChestButton(instance._selectedChestId);
				}					
			}
		}

		IEnumerator UnboxDelayed(float delay, ChestsMsg message)
		{
			yield return new WaitForSeconds(delay);
			// Here ChestUID is read as a chest type, whereas outgoing Open messages put the slot
			// index in it.
			ChestUnboxing.Show((Chests.ChestTypes)message.ChestUID, message.Reward, () => { UpdateChests(message); });
		}

		void UpdateUI()
		{
			InventoryInfoPanel.instance.Clear();
			InfoPanel.GameObject.SetActive(false);
			// Stopping by name works only because UpdateTimer is always started by its string
			// name.
			StopCoroutine("UpdateTimer");
			if (PlayerChests != null)
			{
				// ChestCells needs at least Chests.ChestsCount entries.
				for(int i = 0; i < Chests.ChestsCount; i++)
				{
					var chestType = PlayerChests.ChestList[i];
					// ChestIcons is indexed by the enum's integer value, so it needs an entry for
					// each ChestTypes value.
					ChestCells[i].IconImage.sprite = ChestIcons[(int)chestType];
					var text = ChestCells[i].TimerText;
					if (chestType == Chests.ChestTypes.None)
					{
						text.text = " ";
						if (_selectedChestId == i)
						{
							ClearSelection(false);
						}
						ChestCells[i].Button.interactable = false;
					}
					else
					{
						ChestCells[i].Button.interactable = true;
						var time = Chests.OpenTime[chestType];
						if (PlayerChests.OpenId == i && PlayerChests.IsOpening)
						{
							time = PlayerChests.TimeToOpen;
							// A negative remaining time marks the slot as opened locally, and it
							// then shows the open label.
							if (time.Ticks < 0)
							{
								text.text = "Открыть";
								PlayerChests.IsOpened[i] = true;
							} 
							else 
							{
								text.text = ADHelper.GetTimerString(time);
								StartCoroutine("UpdateTimer");
							}
						}
						else
						{
							// Idle slots show the full duration rounded to whole hours, e.g. 3 h
							// 40 min gives "4ч.".
							text.text = Math.Round(time.TotalHours).ToString("0") + "ч.";
						}

						if (PlayerChests.IsOpened[i])
						{
							text.text = "Открыть";
						}
					}
				}
			}
		}

		IEnumerator UpdateTimer()
		{
			var text = ChestCells[PlayerChests.OpenId].TimerText;
			var time = PlayerChests.TimeToOpen;
			// Polls every 0.25 s until the remaining time reaches zero. If it is already zero or
			// less, the label and selection are reset at once.
			while (time.Ticks > 0)
			{
				yield return new WaitForSeconds(0.25f);
				time = PlayerChests.TimeToOpen;
				text.text = ADHelper.GetTimerString(time);
				if (PlayerChests.OpenId == _selectedChestId)
				{
					UpdateCristalButton(PlayerChests.TimeToOpen);
				}
			}				
			text.text = "Открыть";
			InventoryInfoPanel.instance.Clear();
			ClearSelection(true);
		}

		public void OnChestButton(int chestId)
		{
			AudioManager.Play(AudioManager.SoundType.Click);
			if (ParentInventory != null)
			{
				ParentInventory.ClearSelection(true);
			}
			if (_selectedChestId >= 0)
			{
				ChestCells[_selectedChestId].UpdateSelection(false, true);
			}
			_selectedChestId = chestId;
			Debug.Log("OnChestButton, id: " + _selectedChestId);

			InventoryInfoPanel.instance.Clear();
			InfoPanel.GameObject.SetActive(false);
			OpenButton.gameObject.SetActive(false);
			CristallButton.gameObject.SetActive(false);
			
			// All panels and buttons are hidden first; each branch below shows only what it needs.
			if (PlayerChests.ChestList[chestId] == Chests.ChestTypes.None)
				return;
			
			if (PlayerChests.IsOpened[chestId])
			{
				OpenChest();
				return;
			}
			
			// The start offer appears when nothing is opening, or when the running chest is
			// finished and a different slot is picked.
			if (!PlayerChests.IsOpening || (PlayerChests.TimeToOpen.Ticks < 0 && chestId != PlayerChests.OpenId))
			{
				OpenButton.GetComponentInChildren<Text>().text = "Взломать";
				OpenButton.gameObject.SetActive(true);
				ShowInfoPanel();
				ChestCells[_selectedChestId].UpdateSelection(true, true);
				return;
			}
			
			// For the opening slot, a finished timer opens the chest and a running one shows the
			// video offer with the crystal price for the remaining time. Any other slot is priced
			// at its full duration.
			if (chestId == PlayerChests.OpenId)
			{
				if (PlayerChests.TimeToOpen.Ticks < 0)
				{
					OpenChest();
					return;
				}

				ShowADPanel();
				UpdateCristalButton(PlayerChests.TimeToOpen);
				CristallButton.gameObject.SetActive(true);

			} 
			else
			{
				UpdateCristalButton(Chests.OpenTime[PlayerChests.ChestList[chestId]]);
				CristallButton.gameObject.SetActive(true);
				ShowInfoPanel();
			}
			ChestCells[_selectedChestId].UpdateSelection(true, true);
			OpenButton.gameObject.SetActive(false);
		}

		void ShowInfoPanel()
		{
			Chests.ChestTypes chestType = PlayerChests.ChestList[_selectedChestId];
			Chests.ChestSettings rewardSettings = Chests.RewardSettings[chestType];
			InfoPanel.NameText.text = ChestType2Name[chestType];
			InfoPanel.CoinObject.GetComponentInChildren<Text>().text = rewardSettings.MinGold + "-" + rewardSettings.MaxGold;
			if (rewardSettings.CristalsChance > 0)
			{
				InfoPanel.CristalObject.GetComponentInChildren<Text>().text = $"{rewardSettings.MinCristals}-{rewardSettings.MaxCristals}"
					+ (rewardSettings.CristalsChance < 1 ? String.Format("<size=18>({0}%)</size>", rewardSettings.CristalsChance * 100) : String.Empty);
				InfoPanel.CristalObject.SetActive(true);
			}
			else
			{
				InfoPanel.CristalObject.SetActive(false);
			}

			// More than two rune entries selects the first sphere object, otherwise the second;
			// both show the same min-max range.
			if (rewardSettings.RuneChances.Count > 2)
			{
				InfoPanel.FirstSphereObject.GetComponentInChildren<Text>().text = rewardSettings.MinSpheres + "-" + rewardSettings.MaxSpheres;
				InfoPanel.FirstSphereObject.SetActive(true);
				InfoPanel.SecondSphereObject.SetActive(false);
			}
			else
			{
				InfoPanel.SecondSphereObject.GetComponentInChildren<Text>().text = rewardSettings.MinSpheres + "-" + rewardSettings.MaxSpheres;
				InfoPanel.FirstSphereObject.SetActive(false);
				InfoPanel.SecondSphereObject.SetActive(true);
			}

			InfoPanel.CombatPotionObject.GetComponentInChildren<Text>().text = rewardSettings.MinCombatPotions + "-" + rewardSettings.MaxCombatPotions;
			// A single number is shown when min equals max, e.g. 1 and 1 gives "1", while 1 and 3
			// gives "1-3".
			InfoPanel.PotionObject.GetComponentInChildren<Text>().text = rewardSettings.MinBuffPotions + (rewardSettings.MinBuffPotions == rewardSettings.MaxBuffPotions ? String.Empty : "-" + rewardSettings.MaxBuffPotions)
				+ (rewardSettings.ChanceBuffPotions < 1 ? String.Format("<size=18>({0}%)</size>", rewardSettings.ChanceBuffPotions * 100) : String.Empty);

			var lastIndex = rewardSettings.RuneChances.Count -1;
			// Rows beyond the number of rune entries are hidden.
			for(int i = rewardSettings.RuneChances.Count; i < InfoPanel.RuneObjects.Count; i++)
			{
				InfoPanel.RuneObjects[i].SetActive(false);
			}

			// The rune entries are shown in reverse order. With three entries, entry 2 goes to row
			// 0 and entry 0 to row 2. RuneObjects needs at least as many rows as there are
			// entries.
			for(int i = lastIndex; i >= 0; i--)
			{
				InfoPanel.RuneObjects[lastIndex-i].SetActive(true);
				InfoPanel.RuneObjects[lastIndex-i].GetComponentInChildren<Text>().text = String.Format("{0}<size=18>({1}%)</size>", rewardSettings.RuneChances.Keys[i], rewardSettings.RuneChances.Values[i] * 100f);
			}
			
			InfoPanel.GameObject.SetActive(true);
		}

		void ShowADPanel()
		{
			// Three callbacks are passed. The first sends TimerReward, or first clears the
			// selection if the timer has already run out. The second moves StartOpenTime earlier
			// by ADTimerReward. The third moves it back and marks the chest as opening again.
			InventoryInfoPanel.instance.ShowVideoPanel("Посмотрев видеоролик, время ожидания сокращается на 30 минут",
				() =>
				{
					if (PlayerChests.TimeToOpen.Ticks <= 0)
						ClearSelection(true);
					var msg = new ChestsMsg()
					{
						OpCode = ChestsMsg.OperationCodes.TimerReward
					};
					Networking.Connection.Client.Send(msg, true);
				}, 
				() => 
				{
					PlayerChests.StartOpenTime -= ADHelper.ADTimerReward;
					if (PlayerChests.TimeToOpen.Ticks > 0)
					{
						UpdateCristalButton();
						// All chest notifications share the "ChestOpened" key, so Update replaces
						// the pending one; its time uses local DateTime.Now plus the remaining
						// time.
						ValbeLia.Utility.NotificationSheduler.Update("ChestOpened", String.Format(_NotificationTemplate, ChestType2Name[PlayerChests.ChestList[PlayerChests.OpenId]].ToLower()), DateTime.Now + PlayerChests.TimeToOpen);
					} 
					else 
					{
						UpdateUI();
                        ValbeLia.Utility.NotificationSheduler.Remove("ChestOpened");
                    }
                },
				() => 
				{
					PlayerChests.StartOpenTime += ADHelper.ADTimerReward;
					PlayerChests.IsOpening = true;
					UpdateCristalButton();
					// When less than one reward's worth of time remains, the opened flag is
					// cleared, the grid is redrawn and the video offer is shown again.
					if (PlayerChests.TimeToOpen < ADHelper.ADTimerReward)
					{
						PlayerChests.IsOpened[PlayerChests.OpenId] = false;
						UpdateUI();
						ShowADPanel();
                        ValbeLia.Utility.NotificationSheduler.Update("ChestOpened", String.Format(_NotificationTemplate, ChestType2Name[PlayerChests.ChestList[PlayerChests.OpenId]].ToLower()), DateTime.Now + PlayerChests.TimeToOpen);
                    }
				}
			);
		}

		public void UpdateCristalButton()
		{
			UpdateCristalButton(PlayerChests.TimeToOpen);
		}

		void UpdateCristalButton(TimeSpan timeToOpen)
		{
			CristallButton.GetComponentInChildren<Text>().text = "Открыть";
			_openCritalsCount = ADHelper.ConvertToCristals(timeToOpen);
			// The price goes into the second Text under the button, so the button needs at least
			// two Text components.
			CristallButton.GetComponentsInChildren<Text>()[1].text = _openCritalsCount.ToString("0");
		}

		public void OnOpenButton()
		{
			AudioManager.Play(AudioManager.SoundType.Click);
			OpenButton.enabled = false;
			HideOpenButton();

			// Local state is set before the server replies. The start is placed one second in the
			// past so the countdown is already running when UpdateUI starts UpdateTimer.
			PlayerChests.IsOpening = true;
			PlayerChests.StartOpenTime = DateTime.UtcNow - new TimeSpan(0,0,1);
			PlayerChests.OpenId = _selectedChestId;
            ValbeLia.Utility.NotificationSheduler.Update("ChestOpened", String.Format(_NotificationTemplate, ChestType2Name[PlayerChests.ChestList[PlayerChests.OpenId]].ToLower()), DateTime.Now + PlayerChests.TimeToOpen);

			var msg = new ChestsMsg()
			{
				OpCode = ChestsMsg.OperationCodes.Open,
				ChestUID = _selectedChestId
			};
			Networking.Connection.Client.Send(msg, true);				

			// ClearSelection runs before UpdateUI, which then sees IsOpening and OpenId and starts
			// the countdown coroutine.
			ClearSelection(false);
			UpdateUI();
		}

		void HideOpenButton()
		{
			OpenButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Sends the same Open opcode with the slot index as the crystal path; the reply carrying a
		/// reward then runs the unboxing.
		/// </summary>
		public void OpenChest()
		{
			OpenButton.enabled = false;
			StopCoroutine("UpdateTimer");
			ChestUnboxing.StartBlur();
			var msg = new ChestsMsg()
			{
				OpCode = ChestsMsg.OperationCodes.Open,
				ChestUID = _selectedChestId
			};
			Networking.Connection.Client.Send(msg, true);
		}

		public void OnCristallButton()
		{
			AudioManager.Play(AudioManager.SoundType.Click);
			int cristalls = MainState.Instance.GetCristals();
			// The (int) cast drops the fraction, e.g. a price of 12.6 requires 12 crystals, and a
			// shortfall opens the purchase dialog for the difference.
			if (cristalls < (int)_openCritalsCount)
			{
				BuyResourcesMessage.Show(BuyResourcesMessage.CurrencyType.Cristalls, (int)_openCritalsCount - cristalls);
			}
			else 
			{
				CristallButton.enabled = false;
				StopCoroutine("UpdateTimer");
				ChestUnboxing.StartBlur();
				var msg = new ChestsMsg()
				{
					OpCode = ChestsMsg.OperationCodes.Open,
					ChestUID = _selectedChestId
				};
				Networking.Connection.Client.Send(msg, true);

				ValbeLia.Utility.NotificationSheduler.Remove("ChestOpened");
            }
		}
	}
}
