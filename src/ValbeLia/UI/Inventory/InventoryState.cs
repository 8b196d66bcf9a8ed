/*
 * Runs the character inventory window: it draws the player's equipment slots and rune slots,
 * switches between tabs by button or swipe, and drives slot upgrades through server messages.
 * OnEnable subscribes to inventory, spheres and rune events and asks for the inventory when none
 * is cached. Start fades in the tab markers and builds the slots, and each response then redraws
 * them from the static PlayerOutfit. The selected slot index is shared by the selection, upgrade,
 * crystal and ad handlers. The last Runes.MaxUseCount entries of ItemSlotList are rune slots and
 * the rest are equipment slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Inventory;
using ValbeLia.Utility;
using Message = Networking.Message;
using static Networking.Connection;
using static Networking.Message;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace ValbeLia.UI.Inventory
{
	/// <summary>
	/// The static handlers reach the window through _Instance, which Awake sets, so they act on
	/// whichever instance woke last.
	/// </summary>
	public class InventoryState : BluredWindow, ISelectionGrid, UnityEngine.EventSystems.IEndDragHandler, UnityEngine.EventSystems.IDragHandler
	{
		/// <summary>
		/// Set to true once ShowCharacterUI has built the slots, and cleared on close or when
		/// leaving for attributes. UpdateCharacterUI does nothing while it is false, and Start
		/// skips the fade-in when it was set in advance through SetVisibleState.
		/// </summary>
		private static bool _IsVisibleState = false;
		/// <summary>
		/// Alpha given to the markers on each side of the active tab in SelectInventoryTab.
		/// </summary>
		private static float _MarkerNeighborAlpha = 0.15f;
		private static InventoryState _Instance = null;
		/// <summary>
		/// Format template that takes a slot name from OutfitSlot2SlotName; it is used for the
		/// scheduled upgrade notifications.
		/// </summary>
		private static string _UpgradePushNoteTemplate = "{0} улучшено до следующей ступени!";

		/// <summary>
		/// Used through the indexer, so a slot type missing from this table throws
		/// KeyNotFoundException when a notification is built.
		/// </summary>
		public static Dictionary<Outfit.SlotType, string> OutfitSlot2SlotName = new Dictionary<Outfit.SlotType, string>{
			{Outfit.SlotType.None, "Мастерство неоределенности"},
			{Outfit.SlotType.Hands, "Мастерство духа"},
			{Outfit.SlotType.Head, "Мастерство разума"},
			{Outfit.SlotType.Legs, "Мастерство проворства"},
			{Outfit.SlotType.Torso, "Мастерство стойкости"},
			{Outfit.SlotType.Weapon, "Мастерство владения оружием"},
		};

		/// <summary>
		/// Static, so it outlives the window; OnEnable only requests the inventory while this is
		/// still null.
		/// </summary>
		public static Outfit PlayerOutfit;

		[Serializable]
		public class ItemSlot
		{
			/// <summary>
			/// Overwritten in ShowCharacterUI with the entry's index in ItemSlotList, so Id and
			/// list position always match.
			/// </summary>
			public int Id;
			/// <summary>
			/// When no icon is set, the slot is made transparent and its level box and toner are
			/// hidden.
			/// </summary>
			public Sprite Icon;
			public Outfit.SlotType Type;
			/// <summary>
			/// Null until ShowCharacterUI instantiates the template for this entry.
			/// </summary>
			[HideInInspector] public InventorySlot Slot;			
		}

		[Serializable]
		public class ClassColor
		{
			public Outfit.ClassType Class;
			public Color Color;
		}

		private CharacterTypes _characterType;
		public Transform AvatarTrans;
		public List<ItemSlot> ItemSlotList;
		public List<ClassColor> ClassColors;
		public Sprite RuneSelectionGlow;

		[Space(10)]
		public RectTransform TabPanel;
		public Image DecorImage;
		public RectTransform MarkerPanel;
		public RectTransform SwipeArea;

		[Space(10)]
		public OutfitSlotInfo SlotInfoPanel;


		/// <summary>
		/// -1 means nothing is selected. Indices at or above ItemSlotList.Count - Runes.MaxUseCount
		/// are rune slots.
		/// </summary>
		private int _selectedSlotId = -1;
		public int CraftTabId = 2;
		public int RuneTabId = 3;

		/// <summary>
		/// Starts at 0, and SelectInventoryTab reads it as the tab it is leaving before it
		/// overwrites it.
		/// </summary>
		private int _activeTabId;

		public static void SetVisibleState(bool value)
		{
			_IsVisibleState = value;
		}

		void Awake()
		{
			_Instance = this;
		}

		void Start()
		{
			// Read before ShowCharacterUI, which uses it to choose the avatar layout group.
			_characterType = MainState.CharacterInfo.CharacterType;			

			// Disable all marks
			foreach (Transform mark in MarkerPanel) 
			{
				// Child 1 of each marker is its mask. Its alpha is zeroed on the renderer before
				// activation, so later CrossFadeAlpha calls fade up from 0.
				Graphic mask = mark.GetChild (1).GetComponent<Graphic> ();
				mask.canvasRenderer.SetAlpha (0f);
				mark.GetChild (1).gameObject.SetActive (true);
			}

			// A zero delay gives a zero fade time, and the tab is activated after
			// WaitForSeconds(0).
			StartCoroutine(SelectInventoryTab(0, 0f));

			if (!_IsVisibleState)
			{
				StartCoroutine(ShowSlowly(ShowCharacterUI));
			}
			else
			{
				ShowCharacterUI();
			}
		}

		void OnEnable ()
		{
			// Each subscription is removed in OnDisable, so a disabled window gets no network
			// callbacks.
			Client.EventSystem.InventoryEvent += OnInventoryMessage;
			Client.EventSystem.SpheresEvent += OnSpheresMessage;
			Client.EventSystem.RunesEvent += OnRunesMessage;

			if (PlayerOutfit == null) 
			{
				RequestInventory ();
			}
		}

		void OnDisable () 
		{
			Client.EventSystem.InventoryEvent -= OnInventoryMessage;
			Client.EventSystem.SpheresEvent -= OnSpheresMessage;
			Client.EventSystem.RunesEvent -= OnRunesMessage;
		}

		void OnInventoryMessage(Networking.Message.Inventory message)
		{
			// Only Response messages that carry an outfit are applied; other messages are ignored.
			if (message.OpCode == Networking.Message.Inventory.OperationCodes.Response) 
			{
				if (message.Outfit != null) 
				{
					PlayerOutfit = message.Outfit;

					Debug.Log("Correct upgrade time, timeSpan: " + (DateTime.UtcNow - message.ServerTime));

					// Passes the client clock minus the server time; for example, a client 5 s
					// ahead gives +00:00:05.
					PlayerOutfit.TimerCorrection (DateTime.UtcNow - message.ServerTime);
					UpdateCharacterUI ();

					// Re-enables the Use button that OnUpgradeButton disables while it waits for
					// this response.
					InventoryInfoPanel.instance.UseButton.interactable = true;

					// Это больше работает только в том случае если панель с обновленным слотом включена
					if (_IsVisibleState && (_selectedSlotId >= 0)) 
					{
						UpdateSelection (false);
					}

					// OnUpgradeButton sets this before sending. If the server reports no running
					// upgrade for that slot, the spheres are requested again so the local
					// deduction is replaced by server values.
					if (_upgradeRequested != Outfit.SlotType.None) {
						print ("OnInventoryMessage -> UpdateRequested.");
						DateTime dt;
						bool isUpgradeStarted = PlayerOutfit.CheckUpgradeStarted (_upgradeRequested, out dt);	
						if (!isUpgradeStarted) 
						{
							// Если улучшение уже не запущенно - обновим сферы
							SpheresState.RequestSpheres ();
						}

						_upgradeRequested = Outfit.SlotType.None;
					}
				}
			}
		}

		/// <summary>
		/// Instance wrapper so OnTimerEnded can schedule the static request through Invoke by
		/// method name.
		/// </summary>
		void NonStaticRequesInventory()
		{
			RequestInventory ();
		}

		public static void RequestInventory()
		{
			Client.Send(new Networking.Message.Inventory{ OpCode = Networking.Message.Inventory.OperationCodes.Request}, true);
		}

		/// <summary>
		/// None means no upgrade is pending. A spheres response also clears it, so if that response
		/// arrives first, the check in OnInventoryMessage is skipped.
		/// </summary>
		Outfit.SlotType _upgradeRequested = Outfit.SlotType.None;

		void OnSpheresMessage(SpheresMsg message)
		{
			if (message.OpCode == SpheresMsg.OperationCodes.Response)
			{
				_upgradeRequested = Outfit.SlotType.None;
			}
		}

		/// <summary>
		/// Static, so it dereferences _Instance.
		/// </summary>
		public static void OnRunesMessage(RunesMsg message)
		{
			if (message.OpCode == RunesMsg.OperationCodes.Response) 
			{
				if (message.Runes != null) 
				{
					_Instance.UpdateRuneSlots (message.Runes);
				}				
			}
		}

		/// <summary>
		/// Activates only the avatar layout group whose name contains the character type, hides
		/// that group's first child, and clones it once per ItemSlotList entry. Each run adds new
		/// clones, so it is meant to run once per Start.
		/// </summary>
		void ShowCharacterUI()
		{
			_IsVisibleState = true;

			// Найдем группу аватара по классу
			var layoutGroups = AvatarTrans.GetComponentsInChildren<AbilityLayoutGroup>().ToList();
			// GetComponentsInChildren skips inactive objects by default, so only groups active now
			// are found. At least one group is required, and the first is the fallback when no
			// name matches.
			var avatarLayout = layoutGroups[0];
			var iSlot = avatarLayout.transform.GetChild(0).
				GetComponent<InventorySlot>();
			foreach (var lGroup in layoutGroups) 
			{
				if (lGroup.name.Contains(_characterType.ToString())) 
				{
					lGroup.gameObject.SetActive(true);
					avatarLayout = lGroup;
					iSlot = lGroup.transform.GetChild(0).GetComponent<InventorySlot>();
				} 
				else
				{
					lGroup.gameObject.SetActive(false);
				}				
			}

			// The template stays hidden, so only the clones show.
			iSlot.gameObject.SetActive(false);

			int currentId = 0;
			foreach (var itemSlot in ItemSlotList)
			{
				// Clones go under the template's parent, so they sit in the same layout group.
				itemSlot.Slot = Instantiate(iSlot, iSlot.transform.parent);
				itemSlot.Slot.gameObject.SetActive(true);
				itemSlot.Slot.HideTimer();
				itemSlot.Slot.HideGlow(false);
				// The click and timer lambdas capture this entry and read Id only when they fire.
				itemSlot.Id = currentId;
				itemSlot.Slot.Button.onClick.AddListener(() => {OnSlotButton(itemSlot.Id);});
				itemSlot.Slot.OnTimerEneded = () => { OnTimerEnded(itemSlot.Id); };

				// Меняем иконку на ту что есть
				if (itemSlot.Icon) 
				{
					itemSlot.Slot.Icon.sprite = itemSlot.Icon;
				} 
				else
				{
					itemSlot.Slot.Icon.color = new Color(1, 1, 1, 0);
					itemSlot.Slot.LevelBox.gameObject.SetActive(false);
					itemSlot.Slot.Toner.gameObject.SetActive(false);
				}

				currentId++;
			}
			
			UpdateCharacterUI();

			if (RunesState.PlayerRunes != null) 
			{
				UpdateRuneSlots (RunesState.PlayerRunes);
			}
		}

		/// <summary>
		/// Rewrites each slot's level text, glow colour and timer from PlayerOutfit; for the
		/// selected slot it also rebuilds the info panel buttons.
		/// </summary>
		void UpdateCharacterUI()
		{
			// The slots exist once ShowCharacterUI has run, which calls this again.
			if (PlayerOutfit == null || !_IsVisibleState) 
			{
				return;
			}

			foreach (var itemSlot in ItemSlotList)
			{
				// The class value serves as the level text and as the key for the glow colour.
				var outfitClass = PlayerOutfit.GetClass(itemSlot.Type);				

				itemSlot.Slot.ItemLevel.text = outfitClass.ToString();

				itemSlot.Slot.Glow.color = (from c in ClassColors
					where c.Class == outfitClass
					select c.Color).First();
				
				var isUpgradeStarted = PlayerOutfit.CheckUpgradeStarted(
					itemSlot.Type, out var endUpgradeTime);						
				if (isUpgradeStarted)
				{
					print("----- Upgrade started for " + itemSlot.Type);
					itemSlot.Slot.ShowTimer(endUpgradeTime);

					// Update ADPanel only if it is active
					if (itemSlot.Id == _selectedSlotId)
					{
						ShowADPanel();
						ShowCristalButton(endUpgradeTime);
						SlotInfoPanel.gameObject.SetActive(false);
					}
				} 
				else
				{
					itemSlot.Slot.HideTimer();
					// When the selected slot is not upgrading, the panel is cleared, and the
					// upgrade button shows only if CanBeUpgraded allows it.
					if (itemSlot.Id == _selectedSlotId)
					{
						InventoryInfoPanel.instance.Clear();
						if (PlayerOutfit.CanBeUpgraded(itemSlot.Type))
							ShowUpgradeButton();
					}		
				}
			}
		}

		public void UpdateRuneSlots(Runes playerRunes)
		{
			print ("Update inventory rune slots");
			// Rune slots sit after the equipment slots. For example, 8 entries and a MaxUseCount
			// of 3 give an offset of 5, so UsedPos 0 maps to index 5.
			var slotOffset = ItemSlotList.Count - Runes.MaxUseCount;

			int runeId = 0;
			foreach (var rune in playerRunes.Stock) 
			{
				if (rune.Used)
				{
					print ("Rune class " + rune.Class + " at " + rune.UsedPos);
					var slot = ItemSlotList [rune.UsedPos + slotOffset].Slot;
					slot.ShowRune (rune);
					slot.Glow.sprite = RuneSelectionGlow;
					// Stores the rune's index in Stock, which ShowCraftUI passes to
					// RunesState.SelectCell.
					slot.RuneId = runeId;
				}

				runeId++;
			}

			for (int i = 0; i < playerRunes.UsedMap.Count; i++) 
			{
				// For each false entry in UsedMap, the rune image is hidden and RuneId is set to
				// -1, which UpdateSelection and ShowCraftUI treat as an empty rune slot.
				if (!playerRunes.UsedMap [i]) 
				{
					print ("Empty rune slot at: " + (slotOffset + i));
					ItemSlotList [slotOffset + i].Slot.RuneImage.gameObject.SetActive (false);
					ItemSlotList [slotOffset + i].Slot.RuneId = -1;
				}
			}
		}

		/// <summary>
		/// Part of ISelectionGrid; tab switches and the other grids call it to drop this window's
		/// selection.
		/// </summary>
		public void ClearSelection(bool isAnimated)
		{
			Debug.Log("Inventory ClearSelection");
			_selectedSlotId = -1;
			InventoryInfoPanel.instance.Clear();
			UpdateSelection(isAnimated);
		}

		/// <summary>
		/// Hides every glow, then shows the selected one. A rune slot glows only when occupied. An
		/// equipment slot shows either the ad and crystal controls with experience-only info, or
		/// full info with the upgrade button.
		/// </summary>
		public void UpdateSelection(bool isAnimated)
		{
			// Clear all selections
			foreach (var i in ItemSlotList)
			{
				i.Slot.HideGlow(isAnimated);
			}

			// Select one slot
			if (_selectedSlotId >= 0)
			{				
				if (_selectedSlotId >= ItemSlotList.Count - Runes.MaxUseCount) {
					print ("Rune was pressed.");

					var slot = ItemSlotList [_selectedSlotId].Slot;

					if (slot.RuneId >= 0) {
						// Это руна... things are different
						slot.ShowGlow (isAnimated);
					}									
				} else {
					ItemSlotList [_selectedSlotId].Slot.ShowGlow (isAnimated);

					var slotType = ItemSlotList [_selectedSlotId].Type;			

					var isUpgradeStarted = PlayerOutfit.CheckUpgradeStarted (slotType, out var endUpgradeTime);
					if (isUpgradeStarted)
					{
						ShowADPanel();
						ShowCristalButton(endUpgradeTime);
						SlotInfoPanel.ShowExpOnly(new Outfit.Slot { Type = slotType, Level = (byte)PlayerOutfit.GetLevel(slotType) });
						SlotInfoPanel.gameObject.SetActive(true);
					} else {
						InventoryInfoPanel.instance.VideoButton.gameObject.SetActive (false);
						InventoryInfoPanel.instance.Text.text = string.Empty;

						SlotInfoPanel.UpdateInfo (new Outfit.Slot { Type = slotType, Level = (byte)PlayerOutfit.GetLevel (slotType) });
						SlotInfoPanel.gameObject.SetActive (true);
						ShowUpgradeButton ();
					}
				}			
			} 
			else
			{
				SlotInfoPanel.gameObject.SetActive(false);
			}
		}

		public static void ShowRuneSelection(int UsedId)
		{
			// UsedId is a position among the rune slots, mapped with the same offset as
			// UpdateRuneSlots.
			_Instance._selectedSlotId = _Instance.ItemSlotList.Count - Runes.MaxUseCount + UsedId;
			_Instance.UpdateSelection (true);
		}

		public static void HideRuneSelection(bool isAnimated = true)
		{
			_Instance._selectedSlotId = -1;
			_Instance.UpdateSelection (isAnimated);
		}

		void ShowADPanel()
		{
			// Do not use local variables here directly, solt id could be changed! Create a copy...
			int selectedSlot = _selectedSlotId;

			InventoryInfoPanel.instance.ShowVideoPanel("Посмотрев видеоролик, время ожидания сокращается на 30 минут", () =>
				{					
					// Request tinmer reward!
					Client.Send(new Networking.Message.Inventory {SlotType = ItemSlotList[selectedSlot].Type, OpCode = Networking.Message.Inventory.OperationCodes.TimerReward}, true);

					var isUpgradeStarted = PlayerOutfit.CheckUpgradeStarted(ItemSlotList[selectedSlot].Type, out var endUpgradeTime);					
					if (isUpgradeStarted) 
					{
						Debug.Log("EndUpgradeTime: " + endUpgradeTime + " время ожидания: " + (endUpgradeTime -  DateTime.UtcNow));

						// При просмотре рекламы время уменьшить на указанный период. Скрыть таймер если прошло уже достаточно времени
						if((endUpgradeTime - ADHelper.ADTimerReward) < DateTime.UtcNow)
						{							
							ItemSlotList[selectedSlot].Slot.HideTimer();
							ClearSelection(false);
						}
					}
				},
				() => // Press skip reward
				{
					var isUpgradeStarted = 
						PlayerOutfit.CheckUpgradeStarted (ItemSlotList [selectedSlot].Type, out var endUpgradeTimeInitial);
					if (isUpgradeStarted) 
					{	
						// Shows the shortened time before any server answer and reschedules the
						// notification. When the shortened time is already past, it hides the
						// timer and cost button and removes the notification instead.
						var endUpgradeTime = endUpgradeTimeInitial - ADHelper.ADTimerReward;
						var itemSlot = ItemSlotList [selectedSlot];
						if (endUpgradeTime > DateTime.UtcNow) 
						{
							// Покажем что слот ждет улучшения и отобразим оставшееся время до его окончания
							// А также покажем таймер!!! Обновим только если время больше
							itemSlot.Slot.ShowTimer (endUpgradeTime);

							ShowCristalButton (endUpgradeTime);

							ValbeLia.Utility.NotificationSheduler.Update(
								"Upgrade" + itemSlot.Type, 
								string.Format(_UpgradePushNoteTemplate, OutfitSlot2SlotName[itemSlot.Type]),
								endUpgradeTime); 
						}						
						else
						{							
							itemSlot.Slot.HideTimer();
							InventoryInfoPanel.instance.CostButton.gameObject.SetActive (false);;

							ValbeLia.Utility.NotificationSheduler.Remove("Upgrade" + itemSlot.Type);
						}
					}
					// Both buttons stay disabled until the cancel callback re-enables them.
					InventoryInfoPanel.instance.CostButton.interactable = false;
					InventoryInfoPanel.instance.VideoButton.interactable = false;
				},
				() => // On skip reward cancelled
				{
					// Cancel restores the unshortened end time, timer and notification.
					var isUpgradeStarted = PlayerOutfit.CheckUpgradeStarted (ItemSlotList [selectedSlot].Type, out var endUpgradeTime);
					if (isUpgradeStarted) {
						Debug.Log ("Revert item slot, endUpgradeTime: " + endUpgradeTime);

						var itemSlot = ItemSlotList [selectedSlot];
						itemSlot.Slot.ShowTimer (endUpgradeTime);
						ShowCristalButton (endUpgradeTime);

						ValbeLia.Utility.NotificationSheduler.Update(
							"Upgrade" + itemSlot.Type, 
							string.Format(_UpgradePushNoteTemplate, OutfitSlot2SlotName[itemSlot.Type]),
							endUpgradeTime); 
					}
					InventoryInfoPanel.instance.CostButton.interactable = true;
					InventoryInfoPanel.instance.VideoButton.interactable = true;
				}
			);
		}

		void ShowCristalButton(DateTime endUpgradeTime)
		{			
			InventoryInfoPanel.instance.UseButton.gameObject.SetActive(false);
			// The crystal cost comes from the time left when the panel is shown; OnCristalsButton
			// works it out again on click.
			InventoryInfoPanel.instance.ShowCostButton("Завершить", ADHelper.ConvertToCristals(endUpgradeTime - DateTime.UtcNow), OnCristalsButton);			
		}

		/// <summary>
		/// Checks again that the upgrade is still running and prices it at the current time left.
		/// If crystals are short, it opens the buy dialog with the shortfall (cost 10, balance 4
		/// gives 6). Otherwise it sends UseCristals, completes the upgrade locally, removes the
		/// notification and redraws.
		/// </summary>
		void OnCristalsButton()
		{
			AudioManager.Play(AudioManager.SoundType.Click);
			var isUpgradeStarted = PlayerOutfit.CheckUpgradeStarted (
				ItemSlotList [_selectedSlotId].Type, out var endUpgradeTime);

			var slotType = ItemSlotList [_selectedSlotId].Type;

			var isCanInstantUpgrade = false;
			if (isUpgradeStarted) {
				// Проверим, возможно достаточно кристалов для завершения
				var completionCost = ADHelper.ConvertToCristals (endUpgradeTime - DateTime.UtcNow);
				if (MainState.Instance.GetCristals () < completionCost) {
					BuyResourcesMessage.Show (BuyResourcesMessage.CurrencyType.Cristalls, completionCost - MainState.Instance.GetCristals ());
					isCanInstantUpgrade = false;
				} else {
					isCanInstantUpgrade = true;
				}
			} else {
				MessageBox.Show("Не требуется завершение улучшения для выбранного слота.");
				UpdateSelection (true);
				return;
			}

			if (isCanInstantUpgrade) 
			{				
				// Ответим на событие кристальной применение
				Client.Send (new Networking.Message.Inventory 
					{ 
						SlotType = ItemSlotList [_selectedSlotId].Type, 
						OpCode = Networking.Message.Inventory.OperationCodes.UseCristals
					}, true);

				InventoryInfoPanel.instance.Clear ();

				// Завершим улучшение и обновим интерфейс
				PlayerOutfit.CompleteUpgrade (slotType);

				ValbeLia.Utility.NotificationSheduler.Remove("Upgrade" + slotType);

				UpdateCharacterUI ();

				// Рекомендовано требовать обноления пользовательского инентаря
				ClearSelection (false);
			}
		}

		void OnSlotButton(int slotId)
		{
			AudioManager.Play(AudioManager.SoundType.Click);
			StartCoroutine(ShowCraftUI(slotId));
		}

		/// <summary>
		/// Switches to the rune or craft tab first and waits for that coroutine. An occupied rune
		/// slot is handed to RunesState; any other slot becomes the selection after every grid is
		/// cleared.
		/// </summary>
		IEnumerator ShowCraftUI(int slotId) 
		{
			if (slotId >= ItemSlotList.Count - Runes.MaxUseCount) {
				// Меняем таб!
				print ("Show rune UI");

				if (_activeTabId != RuneTabId) {
					// Yielding the IEnumerator runs the tab switch as a nested coroutine and
					// resumes after it ends, so its ClearSelection happens before the new
					// selection is set.
					yield return SelectInventoryTab (RuneTabId, 0f);
				}

				var slot = ItemSlotList [slotId].Slot;

				if (slot.RuneId >= 0) {
					// Это руна... things are different
					RunesState.Instance.SelectCell (slot.RuneId, true);
					yield break;
				}
			} else {
				print ("Show craft UI");

				if (_activeTabId != CraftTabId) {
					yield return SelectInventoryTab (CraftTabId, 0f);
				}
			}

			// Это слот вещи... сброссим все остальные выделения
			var selections = GetComponentsInChildren<ISelectionGrid> ();
			foreach (var selection in selections)
			{
				selection.ClearSelection (true);
			}		

			_selectedSlotId = slotId;

			UpdateSelection(true);
		}

		void ShowUpgradeButton()
		{
			InventoryInfoPanel.instance.UseButton.GetComponentInChildren<Text>().text = "Улучшить";
			InventoryInfoPanel.instance.UseButton.gameObject.SetActive (true);
			// Listeners are removed first because this runs on every refresh, and without that,
			// clicks would stack upgrade calls.
			InventoryInfoPanel.instance.UseButton.onClick.RemoveAllListeners ();
			InventoryInfoPanel.instance.UseButton.onClick.AddListener (OnUpgradeButton);			
			InventoryInfoPanel.instance.UseButton.interactable = true;
		}

		/// <summary>
		/// Completes the upgrade locally and redraws. The inventory is then requested at once if
		/// the end time has passed, or after the remaining seconds through Invoke.
		/// </summary>
		void OnTimerEnded (int slotId)
		{
			// Выполним улучшение эту вещь (или отобразим соответствующее окно)
			var itemSlot = ItemSlotList [slotId];

			var isUpgradeStarted = PlayerOutfit.CheckUpgradeStarted (itemSlot.Type, out var endUpgradeTime);
			if (isUpgradeStarted)
			{
				PlayerOutfit.CompleteUpgrade (itemSlot.Type);
			}

			// !!! Обновим пользовательский интерфейс !!!
			UpdateCharacterUI ();

			if (_selectedSlotId == slotId)			
				ClearSelection (true);			

			if (endUpgradeTime < DateTime.UtcNow) {							
				RequestInventory ();
			} else {
				// Зачем бомбардировать сервер? Неэээ, запросим позже (т.к. данные не прояснись/не сгенерились в БД)
				Invoke("NonStaticRequesInventory", (float)(endUpgradeTime - DateTime.UtcNow).TotalSeconds);
			}
		}

		/// <summary>
		/// Compares local gold and sphere amounts with the cost; any single sphere type short
		/// blocks the upgrade. Then it disables Use until the inventory response, sends the
		/// request, applies upgradeInfo.ToReward() to the local spheres, and starts the timer and
		/// notification.
		/// </summary>
		public void OnUpgradeButton()
		{
			AudioManager.Play(AudioManager.SoundType.Click);

			Outfit.SlotType slotType = ItemSlotList [_selectedSlotId].Type;

			// Проверим сферы слота. Вычитание произойдет на серверной стороне...
			var upgradeInfo = Outfit.Slot.GetUpgradeCost(slotType, PlayerOutfit.GetLevel(slotType));

			var goldLack = MainState.Instance.GetGold() < upgradeInfo.Gold;
			var spheresLack = upgradeInfo.Spheres.Any(sc => 
				sc.Value > SpheresState.PlayerSpheres.GetValue(sc.Key));

			if (goldLack || spheresLack)
			{
				MessageBox.Show("Для улучшение данного мастерства требуется больше ресурсов.\nВам необходимо добыть их!");
				return;
			}

			InventoryInfoPanel.instance.UseButton.interactable = false;

			// Запомним что делаем улучшение. При следующем апдейте сфер... отправим запрос на пердачу обновленного инвентаря
			_upgradeRequested = slotType;

			// Сообщим серверу что мы хотим улучшить слот (отправим свой запрос)
			Client.Send(new Networking.Message.Inventory { OpCode = Networking.Message.Inventory.OperationCodes.Upgrade, SlotType = slotType}, true);

			// Обновим сферы
			SpheresState.PlayerSpheres.Add(upgradeInfo.ToReward());
			SpheresState.Instance.UpdateUI();

			// The slot is captured here because ClearSelection resets _selectedSlotId to -1.
			InventorySlot slot = ItemSlotList[_selectedSlotId].Slot;

			ClearSelection(false);

			// Local estimate of the end time: now plus UpgradeTime minus StartDeltaTime.
			DateTime upgradeCompletionTime = DateTime.UtcNow + upgradeInfo.UpgradeTime - Outfit.Slot.StartDeltaTime;
			slot.ShowTimer(upgradeCompletionTime);

			ValbeLia.Utility.NotificationSheduler.Push(
				upgradeCompletionTime.ToLocalTime(), 
				string.Format(_UpgradePushNoteTemplate, OutfitSlot2SlotName[slotType]), 
				"Upgrade" + slotType); 
		}

		public void OnCloseButton()
		{
			AudioManager.Play(AudioManager.SoundType.Close);
			// Stops any running tab switch or fade before the hide starts.
			StopAllCoroutines();
			
			StartCoroutine(HideSlowly(() => 
			{ 
				_IsVisibleState = false;
				transform.parent.GetComponent<Linker>().ActivateLink("OnClose");
			}));
		}

		public void OnAttributesButton()
		{
			AudioManager.Play(AudioManager.SoundType.Click);

			StopAllCoroutines();

			StartCoroutine(DelayedAction(ButtonDelay, () => 
			{ 
				// Обязательно оглушим окно... оно включится снова при посещении 
				_IsVisibleState = false;
				AttributesState.SetVisibleState(true);
				transform.parent.GetComponent<Linker>().ActivateLink("OnAttributes");
			}));
		}

		public void OnBackgroundButton()
		{
			var selections = GetComponentsInChildren<ISelectionGrid> ();
			foreach (var selection in selections)
			{
				selection.ClearSelection (true);
			}
		}

		public static void SetDecorVisibility(bool isVisible)
		{
			_Instance.DecorImage.enabled = isVisible;
		}

		/// <summary>
		/// fadeTime is four times the delay; for example, 0.25 s gives a 1 s fade, and the tab
		/// activates after 0.25 s. The old tab and its neighbours fade to 0, then the new tab fades
		/// to 1 and its neighbours to _MarkerNeighborAlpha. A marker shared by both sets gets the
		/// later call.
		/// </summary>
		IEnumerator SelectInventoryTab(int newTabIndex, float switchDelay)
		{
			float fadeTime = switchDelay * 4f;
			int total = MarkerPanel.childCount;

			// Hide prev
			int curr = _activeTabId;
			Graphic currMask = MarkerPanel.GetChild (curr).GetChild (1).GetComponent<Graphic> ();
			currMask.CrossFadeAlpha (0f, fadeTime, false);
			if (curr < total - 1) MarkerPanel.GetChild (curr + 1).GetChild (1).GetComponent<Graphic> ().CrossFadeAlpha (0f, fadeTime, false);
			if (curr > 0) MarkerPanel.GetChild (curr - 1).GetChild (1).GetComponent<Graphic> ().CrossFadeAlpha (0f, fadeTime, false);

			// Show current
			curr = (_activeTabId = newTabIndex);

			Graphic mask = MarkerPanel.GetChild (curr).GetChild (1).GetComponent<Graphic> ();
			mask.CrossFadeAlpha (1f, fadeTime, false);
			if (curr < total - 1) MarkerPanel.GetChild (curr + 1).GetChild (1).GetComponent<Graphic> ().CrossFadeAlpha (_MarkerNeighborAlpha, fadeTime, false);
			if (curr > 0) MarkerPanel.GetChild (curr - 1).GetChild (1).GetComponent<Graphic> ().CrossFadeAlpha (_MarkerNeighborAlpha, fadeTime, false);

			// Wait and show tab
			yield return new WaitForSeconds(switchDelay);

			Debug.Log("Activate tab: " + curr);
			// Once the wait ends, the selection is dropped, the decor is shown and the tab's
			// UIState is activated.
			ClearSelection(true);
			SetDecorVisibility(true);
			TabPanel.GetChild(curr).GetComponent<UIState>().Activate(false);
		}

		void NextTab()
		{
			int total = MarkerPanel.childCount;
			// Moves only while a marker exists to the right; PrevTab likewise stops at 0.
			if (_activeTabId < total - 1) {
				AudioManager.Play(AudioManager.SoundType.Flipping);
				StartCoroutine (SelectInventoryTab (_activeTabId + 1, ButtonDelay));
			}
		}

		void PrevTab()
		{
			int total = MarkerPanel.childCount;
			if (_activeTabId > 0) {
				AudioManager.Play(AudioManager.SoundType.Flipping);
				StartCoroutine (SelectInventoryTab (_activeTabId - 1, ButtonDelay));
			}
		}

		/// <summary>
		/// Pixels of horizontal drag per tab step.
		/// </summary>
		const int MinSwipe = 50;

		void UnityEngine.EventSystems.IEndDragHandler.OnEndDrag (UnityEngine.EventSystems.PointerEventData eventData)
		{			
			_swipeDir += eventData.delta;

			// The cast happens before the division, so -120 gives -2 and moves to the next tab,
			// while 30 gives 0 and does nothing. The sum is then reset for the next drag.
			var shift = (int)_swipeDir.x / MinSwipe;

			if (shift < 0) 
			{
				NextTab();
			} 
			else if (shift > 0) 
			{
				PrevTab();
			}
			_swipeDir = Vector2.zero;
		}

		Vector2 _swipeDir;

		void UnityEngine.EventSystems.IDragHandler.OnDrag (UnityEngine.EventSystems.PointerEventData eventData)
		{				
			Vector2 localPos = Vector2.zero;
			// The test uses the press position, so a drag counts in full only when it started
			// inside SwipeArea.
			RectTransformUtility.ScreenPointToLocalPointInRectangle (SwipeArea, eventData.pressPosition, eventData.pressEventCamera, out localPos);
			if (SwipeArea.rect.Contains(localPos)) {		
				_swipeDir += eventData.delta;
			}
		}
	}
}
