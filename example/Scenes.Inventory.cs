// The screens of the inventory: outfit, potions, runes, chests and spheres. The inventory is a child of
// the main menu beside Menu and Attributes; its form sits under the blur image: the avatar with the
// outfit and rune slots, the tab markers, the tabs (chests, potions, spheres where the outfit is
// upgraded, runes), the info panel the tabs share, and the chest unboxing. Every tab is active in the
// scene, so each has run Awake before the inventory picks its first tab.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ValbeLia.UI;
using ValbeLia.UI.Inventory;
using Chests = global::Inventory.Chests;
using Outfit = global::Inventory.Outfit;
using Potions = global::Inventory.Potions;
using Runes = global::Inventory.Runes;
using Spheres = global::Inventory.Spheres;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The five outfit slots in the order the avatar shows them; ItemSlotList places these
        /// first, so entries 0 to 4 of that list are outfit slots.
        /// </summary>
        static readonly Outfit.SlotType[] OutfitSlots = { Outfit.SlotType.Head, Outfit.SlotType.Torso, Outfit.SlotType.Hands, Outfit.SlotType.Legs, Outfit.SlotType.Weapon };
        /// <summary>
        /// The rune slots come after the outfit slots in ItemSlotList: with five outfit slots, rune
        /// slots take entries 5, 6 and 7.
        /// </summary>
        const int RuneSlots = 3;
        /// <summary>
        /// One rune cell per place in the rune stock, so the Runes tab has exactly as many cells as
        /// Runes.MaxStockSize allows.
        /// </summary>
        const int RuneCells = Runes.MaxStockSize;

        /// <summary>
        /// Every sphere type except None, in the order Enum.GetValues returns (by underlying
        /// value). The sphere cells and OutfitSlotInfo's sphere icons are both built from this one
        /// array, so their order matches.
        /// </summary>
        static readonly Spheres.SphereType[] SphereTypes = Enum.GetValues(typeof(Spheres.SphereType)).Cast<Spheres.SphereType>().Where(t => t != Spheres.SphereType.None).ToArray();

        static void Inventory()
        {
            // The inventory and Attributes link to each other, so either screen can switch to the
            // other; closing the inventory goes back to MenuLinks.
            var inventory = ScreenPrefab<InventoryState>("Inventory", Main.transform);
            Link(LinkerOf(Attributes), "OnInventory", inventory);
            Link(LinkerOf(inventory), "OnAttributes", Attributes);
            Link(LinkerOf(inventory), "OnClose", MenuLinks);
            // The blur image's transform is the parent of the whole form, so hiding or showing the
            // blur image hides or shows every part added below it.
            inventory.blurImage = Add<Image>(inventory.transform, "Blur");
            var form = inventory.blurImage.transform;

            // One slot group per character, named after its type; each holds the slot template the
            // inventory clones once per outfit and rune slot.
            inventory.AvatarTrans = Node("Avatar", form);
            foreach (var type in Playable)
                InventorySlotTemplate(Add<AbilityLayoutGroup>(inventory.AvatarTrans, type.ToString()).transform);
            // Outfit entries carry their slot type and an icon loaded from "Inventory/" plus the
            // type name, for example "Inventory/Head". Rune entries are left at default values,
            // with no type or icon. Five outfit entries plus three rune entries give eight
            // entries.
            inventory.ItemSlotList = OutfitSlots.Select(t => new InventoryState.ItemSlot { Type = t, Icon = InventoryArt("Inventory/" + t) })
                .Concat(Enumerable.Range(0, RuneSlots).Select(i => new InventoryState.ItemSlot())).ToList();
            // Every class starts out white; its real colour has to be set elsewhere before classes
            // can be told apart by colour.
            inventory.ClassColors = Enum.GetValues(typeof(Outfit.ClassType)).Cast<Outfit.ClassType>()
                .Select(c => new InventoryState.ClassColor { Class = c, Color = Color.white }).ToList();

            // A marker per tab, its second child lit for the tab shown.
            var markers = Node("Markers", form);
            // The cast requires Node to return a RectTransform; any other Transform would throw an
            // InvalidCastException here.
            inventory.MarkerPanel = (RectTransform)markers;
            var tabs = Node("Tabs", form);
            inventory.TabPanel = (RectTransform)tabs;
            inventory.DecorImage = Add<Image>(form, "Decor");
            inventory.SwipeArea = (RectTransform)Node("SwipeArea", form);
            // The info panel is added after the tab, decor and swipe nodes, so as a later sibling
            // it is drawn over them.
            SharedInfoPanel(form);

            // The order in which the tabs are created sets their child index under Tabs: chests 0,
            // potions 1, spheres 2, runes 3. CraftTabId and RuneTabId below depend on this order,
            // so reordering these four lines means changing those ids too.
            var chests = Screen<ChestsState>("Chests", true, tabs);
            var potions = Screen<PotionsState>("Potions", true, tabs);
            var spheres = Screen<SpheresState>("Spheres", true, tabs);
            var runes = Screen<RunesState>("Runes", true, tabs);
            // 2 is the index of the spheres tab, where the outfit is upgraded; 3 is the index of
            // the runes tab.
            inventory.CraftTabId = 2;
            inventory.RuneTabId = 3;
            // This loop runs after all four tabs exist, so it makes one marker per tab, in tab
            // order and with the tab's name. "Off" is added before "On" so that "On" is the second
            // child, the one lit for the tab shown.
            foreach (Transform tab in tabs)
            {
                var marker = Node(tab.name, markers);
                Add<Image>(marker, "Off");
                Add<Image>(marker, "On");
            }

            // The order matters here. The slot info panel needs the spheres tab's transform.
            // RunesTab needs the spheres state for the split reward. Unboxing needs the potions,
            // spheres and runes states for its templates.
            ChestsTab(chests, inventory);
            PotionsTab(potions, inventory);
            SpheresTab(spheres, inventory);
            // Added under the spheres tab after its cells and Info node, so the slot info panel is
            // drawn over them.
            inventory.SlotInfoPanel = OutfitSlotInfoPanel(spheres.transform);
            RunesTab(runes, spheres);
            // The unboxing is added to the form last, so it is drawn over the tabs and the info
            // panel.
            chests.ChestUnboxing = Unboxing(form, potions, spheres, runes);
        }

        static Sprite InventoryArt(string name)
        {
            // Resources.Load returns null when no sprite exists at the path, and that null is
            // stored as the icon without any error.
            return Resources.Load<Sprite>(name);
        }

        // A button with the handler the inspector wired to it and its caption, and a price after the
        // caption when it has one.
        static Button InventoryButton(Transform parent, string name, UnityEngine.Events.UnityAction handler, string caption = null, bool priced = false)
        {
            // The Image component gives the button a graphic to draw and to receive clicks.
            var button = Add<Button>(parent, name, typeof(Image));
            // A null caption adds no Caption child. An empty string adds an empty Caption whose
            // text is filled in later.
            if (caption != null)
                Add<Text>(button.transform, "Caption").text = caption;
            if (priced)
                Add<Text>(button.transform, "Price");
            // With a null handler the button gets no listener here; callers such as ChestsTab add
            // their own, for example one that passes an index.
            if (handler != null)
                EngineHost.AddPersistentListener(button.onClick, handler);
            return button;
        }

        static void InventorySlotTemplate(Transform group)
        {
            // The Image and Button live on the slot's own object, so the Button is taken from it
            // rather than added as a child.
            var slot = Add<InventorySlot>(group, "Slot", typeof(Image), typeof(Button));
            slot.Button = slot.GetComponent<Button>();
            slot.Icon = Add<Image>(slot.transform, "Icon");
            slot.Glow = Add<Image>(slot.transform, "Glow");
            slot.LevelBox = Add<Image>(slot.transform, "LevelBox");
            slot.ItemLevel = Add<Text>(slot.LevelBox.transform, "ItemLevel");
            slot.Toner = Add<Image>(slot.transform, "Toner");
            slot.Timer = Add<Text>(slot.Toner.transform, "Timer");
            slot.RuneImage = Add<Image>(slot.transform, "Rune");
            // The rune image starts hidden; only the slots that show a rune need it.
            slot.RuneImage.gameObject.SetActive(false);
        }

        // The panel every tab shares: a message, the action button, the crystal price button and the
        // rewarded video button.
        static void SharedInfoPanel(Transform form)
        {
            var info = Add<InventoryInfoPanel>(form, "InfoPanel");
            info.Text = Multiline(info.transform, "Message");
            info.SeparatorLine = Add<Image>(info.transform, "Separator");
            // These three buttons get no handler here. Their listeners and captions have to be set
            // at run time.
            info.UseButton = InventoryButton(info.transform, "Action", null, "");
            info.UseButton2 = InventoryButton(info.transform, "Action2", null, "");
            info.CostButton = InventoryButton(info.transform, "Cost", null, "", true);
            info.VideoButton = InventoryButton(info.transform, "Video", info.OnVideoButton, "");
            info.VideoIcon = Add<Image>(info.VideoButton.transform, "Icon");
            // Everything but the message starts hidden; which buttons appear is left to the
            // panel's users.
            foreach (var hidden in new Component[] { info.SeparatorLine, info.UseButton, info.UseButton2, info.CostButton, info.VideoButton })
                hidden.gameObject.SetActive(false);
        }

        static void ChestsTab(ChestsState chests, InventoryState inventory)
        {
            var tab = chests.transform;
            chests.ParentInventory = inventory;
            // One icon per chest type, loaded from "Chests/" plus the type name. The list follows
            // Enum.GetValues order, so it can be indexed by the type's position in the enum.
            chests.ChestIcons = Enum.GetValues(typeof(Chests.ChestTypes)).Cast<Chests.ChestTypes>().Select(t => InventoryArt("Chests/" + t)).ToList();
            chests.ChestCells = new List<ChestCell>();
            // Cells are named from 1, but each button passes its 0-based index: "Cell3" calls
            // OnChestButton(2).
            for (int i = 0; i < Chests.ChestsCount; i++)
            {
                var cell = Add<ChestCell>(tab, "Cell" + (i + 1), typeof(Image));
                cell.Button = InventoryButton(cell.transform, "Button", null);
                // The index i is passed as an argument value when the listener is added, not
                // captured by a lambda, so each cell keeps its own number.
                EngineHost.AddPersistentListener(cell.Button.onClick, (Action<int>)chests.OnChestButton, i);
                cell.IconImage = Add<Image>(cell.transform, "Icon");
                cell.TimerText = Add<Text>(cell.transform, "Chest" + (i + 1));
                cell.SelectImage = Add<Image>(cell.transform, "Select");
                chests.ChestCells.Add(cell);
            }
            chests.OpenButton = InventoryButton(tab, "Open", chests.OnOpenButton, "");
            chests.CristallButton = InventoryButton(tab, "Cristall", chests.OnCristallButton, "", true);
            // The crystal button starts hidden, and the open button is left visible.
            chests.CristallButton.gameObject.SetActive(false);

            // What the chest may hold: a count text under each kind.
            var panel = Node("Info", tab);
            // Each row object is the parent node of its text, which is reached through
            // transform.parent. Hiding the object hides the row's node together with its text.
            // Both sphere rows name their text "SpheresRange", and the two rune rows are "Rune1"
            // and "Rune2".
            chests.InfoPanel = new ChestsState.ChestInfoPanel
            {
                GameObject = panel.gameObject,
                NameText = Multiline(panel, "Name"),
                CoinObject = Add<Text>(Node("Coin", panel), "GoldRange").transform.parent.gameObject,
                CristalObject = Add<Text>(Node("Cristal", panel), "CrystalsRange").transform.parent.gameObject,
                FirstSphereObject = Add<Text>(Node("Sphere1", panel), "SpheresRange").transform.parent.gameObject,
                SecondSphereObject = Add<Text>(Node("Sphere2", panel), "SpheresRange").transform.parent.gameObject,
                CombatPotionObject = Add<Text>(Node("CombatPotion", panel), "CombatPotionsRange").transform.parent.gameObject,
                PotionObject = Add<Text>(Node("Potion", panel), "PotionsRange").transform.parent.gameObject,
                RuneObjects = Enumerable.Range(1, 2).Select(i => Add<Text>(Node("Rune" + i, panel), "RuneChance").transform.parent.gameObject).ToList()
            };
            panel.gameObject.SetActive(false);
        }

        static void PotionsTab(PotionsState potions, InventoryState inventory)
        {
            var tab = potions.transform;
            potions.ParentInventory = inventory;
            potions.CellLinks = new List<PotionCell>();
            // One cell per potion type in PotionList except None. Each cell is named after its
            // type, and its count text has the same name, so the type name identifies both.
            foreach (var type in Potions.PotionList.Keys.Where(t => t != Potions.PotionType.None))
            {
                var cell = Add<PotionCell>(tab, type.ToString(), typeof(Image), typeof(Button));
                cell.PotionType = type;
                // The cell's Button comes from its own object, and no click listener is added to
                // it here.
                cell.Button = cell.GetComponent<Button>();
                cell.Icon = Add<Image>(cell.transform, "Icon");
                cell.Toner = Add<Image>(cell.transform, "Toner");
                cell.CountFrame = Add<Image>(cell.transform, "CountFrame");
                cell.CountText = Add<Text>(cell.CountFrame.transform, type.ToString());
                cell.TimerText = Add<Text>(cell.transform, type + "Timer");
                cell.SelectImage = Add<Image>(cell.transform, "Select");
                potions.CellLinks.Add(cell);
            }
            var panel = Node("Info", tab);
            potions.InfoPanel = panel.gameObject;
            potions.NameText = Multiline(panel, "Name");
            potions.DescrText = Multiline(panel, "Description");
            potions.UseButton = InventoryButton(panel, "Use", potions.OnUseButton, "Выпить");
            // The potion info panel starts hidden, so nothing is described until a potion is
            // chosen.
            panel.gameObject.SetActive(false);
        }

        static void SpheresTab(SpheresState spheres, InventoryState inventory)
        {
            var tab = spheres.transform;
            spheres.ParentInventory = inventory;
            spheres.CellLinks = new List<SphereCell>();
            foreach (var type in SphereTypes)
            {
                string name = type.ToString();
                var cell = Add<SphereCell>(tab, name, typeof(Image), typeof(Button));
                cell.SphereType = type;
                // The handler gets the cell's name, which is the sphere type's name, so it can
                // find the cell or type from that string.
                EngineHost.AddPersistentListener(cell.GetComponent<Button>().onClick, (Action<string>)spheres.OnCellButton, name);
                cell.Icon = Add<Image>(cell.transform, "Icon");
                cell.Toner = Add<Image>(cell.transform, "Toner");
                cell.SelectionLight = Add<Image>(cell.transform, "Light");
                cell.CountFrame = Add<Image>(cell.transform, "CountFrame");
                cell.CountText = Add<Text>(cell.CountFrame.transform, name);
                cell.TimerText = Add<Text>(cell.transform, name + "Timer");
                // Small, medium and large counts.
                cell.CountPositions = new[] { new Vector2(40, 30), new Vector2(55, 30), new Vector2(70, 30) };
                // The sprites load from "Spheres/Light0" to "Spheres/Light2", and the frames below
                // from "Spheres/Frame0" to "Spheres/Frame2".
                cell.LightSprites = Enumerable.Range(0, 3).Select(i => InventoryArt("Spheres/Light" + i)).ToArray();
                cell.FrameSprites = Enumerable.Range(0, 3).Select(i => InventoryArt("Spheres/Frame" + i)).ToArray();
                spheres.CellLinks.Add(cell);
            }
            var panel = Node("Info", tab);
            spheres.InfoPanel = panel.gameObject;
            spheres.NameText = Multiline(panel, "Name");
            spheres.DescriptionText = Multiline(panel, "Description");
            // The sphere info panel starts hidden, so nothing is described until a sphere is
            // chosen.
            panel.gameObject.SetActive(false);
        }

        // The selected outfit slot: its class and progress, its two bonuses, what the next level adds,
        // and the upgrade's price (up to four kinds of spheres, then gold) and time.
        static OutfitSlotInfo OutfitSlotInfoPanel(Transform tab)
        {
            var slotInfo = Add<OutfitSlotInfo>(tab, "SlotInfo");
            var root = slotInfo.transform;
            // The fields are named by string here, so these strings must match the field names in
            // OutfitSlotInfo; renaming a field there means changing the string here.
            Set(slotInfo, "_headerText", Add<Text>(root, "Header"));
            Set(slotInfo, "_classText", Add<Text>(root, "Class"));
            Set(slotInfo, "_expBar", Bar(root, "Progress"));
            Set(slotInfo, "_nextClassText", Add<Text>(root, "NextClass"));
            var panel = Node("Info", root);
            Set(slotInfo, "_infoPanel", panel.gameObject);
            Set(slotInfo, "_firstBonusText", Add<Text>(panel, "Bonus1"));
            Set(slotInfo, "_firstBonusUpgradeText", Add<Text>(panel, "Bonus1Upgrade"));
            Set(slotInfo, "_secondBonusText", Add<Text>(panel, "Bonus2"));
            Set(slotInfo, "_secondBonusUpgradeText", Add<Text>(panel, "Bonus2Upgrade"));
            var cost = Node("Cost", panel);
            Set(slotInfo, "_upgradeCostFrame", (RectTransform)cost);
            // Both arrays below are built from these five names, so entry k of _resourceIcons
            // pairs with entry k of _resourceCounts. Entries 0 to 3 are spheres and entry 4 is
            // gold. An icon's name is the count's name plus "Icon", for example
            // "SpheresCost1Icon".
            var names = new[] { "SpheresCost1", "SpheresCost2", "SpheresCost3", "SpheresCost4", "GoldCost" };
            Set(slotInfo, "_resourceIcons", names.Select(n => Add<Image>(cost, n + "Icon")).ToArray());
            Set(slotInfo, "_resourceCounts", names.Select(n => Add<Text>(cost, n)).ToArray());
            // One icon per sphere type, in SphereTypes order, loaded from "Spheres/" plus the type
            // name.
            Set(slotInfo, "_sphereIcons", SphereTypes.Select(t => new OutfitSlotInfo.SphereIcon { Type = t, Icon = InventoryArt("Spheres/" + t) }).ToArray());
            Set(slotInfo, "_upgradeTimeText", Multiline(panel, "UpgradeTime"));
            slotInfo.gameObject.SetActive(false);
            return slotInfo;
        }

        static void RunesTab(RunesState runes, SpheresState spheres)
        {
            var tab = runes.transform;
            runes._cells = new List<RuneCell>();
            // Cells are named "Cell1" up to "Cell" plus RuneCells, and _cells keeps them in that
            // order.
            for (int i = 0; i < RuneCells; i++)
            {
                var cell = Add<RuneCell>(tab, "Cell" + (i + 1), typeof(Image));
                // No click listener is added to the cell buttons here.
                cell.Button = InventoryButton(cell.transform, "Button", null);
                cell.RuneIcon = Add<Image>(cell.transform, "Icon");
                cell.SelectionLight = Add<Image>(cell.transform, "Light");
                cell.UsedImage = Add<Image>(cell.transform, "Used");
                runes._cells.Add(cell);
            }
            // A sprite per class for each rune type; None's first sprite marks an empty open cell.
            runes._sprites = Enum.GetValues(typeof(Runes.RuneType)).Cast<Runes.RuneType>()
                .Select(t => new RunesState.RuneSprites { Type = t, ClassList = Enum.GetNames(typeof(Runes.Classes)).Select(c => InventoryArt("Runes/" + t + c)).ToList() }).ToList();

            // The actions on the selected cell, shown one set at a time.
            var buttons = Node("Buttons", tab);
            runes.UseButton = InventoryButton(buttons, "Use", runes.OnUseButton, "Надеть");
            runes.PullOffButton = InventoryButton(buttons, "PullOff", runes.OnPullOffButton, "Снять");
            // Split and SplitBig call the same handler; they are two forms of the same action.
            runes.SplitButton = InventoryButton(buttons, "Split", runes.OnSplitButton, "Расщепить");
            runes.SplitButtonBig = InventoryButton(buttons, "SplitBig", runes.OnSplitButton, "Расщепить");
            // Only the expand button's GameObject is kept. It is priced, so it has a Price child
            // beside its caption.
            runes.FirstExpandButton = InventoryButton(buttons, "Expand", runes.OnBuyExpand, "", true).gameObject;
            // All action buttons start hidden until a cell is selected.
            buttons.SetChildActivity(false);

            runes.RuneInfo = Add<RuneInfoPanel>(tab, "RuneInfo");
            runes.RuneInfo.NameText = Multiline(runes.RuneInfo.transform, "Name");
            // Four bonus texts, "Bonus1" to "Bonus4", so a rune can show up to four bonuses.
            runes.RuneInfo.BonusTextList = Enumerable.Range(1, 4).Select(i => Add<Text>(runes.RuneInfo.transform, "Bonus" + i)).ToList();
            runes.RuneInfo.gameObject.SetActive(false);

            // Asks before a split, with the range of spheres it gives.
            var confirm = runes.SplitConfirm = Add<RuneSplitConfirmation>(tab, "SplitConfirmation");
            confirm.blurImage = Add<Image>(confirm.transform, "Blur");
            confirm.rewardText = Add<Text>(confirm.blurImage.transform, "Reward");
            InventoryButton(confirm.blurImage.transform, "Cancel", confirm.OnCancelButton, "Отмена");
            InventoryButton(confirm.blurImage.transform, "Confirm", confirm.OnSplitButton, "Расщепить");
            // The confirmation starts hidden; its Confirm button calls OnSplitButton, and Cancel
            // calls OnCancelButton.
            confirm.gameObject.SetActive(false);

            // The spheres a split gave, a row per kind.
            var reward = runes.SplitReward = Add<RuneSplitReward>(tab, "SplitReward");
            reward.blurImage = Add<Image>(reward.transform, "Blur");
            var rows = Node("Rewards", reward.blurImage.transform);
            // Two rows, "Reward1" and "Reward2", each holding its own object, count text and
            // sphere image, so a split can show at most two kinds of spheres.
            reward.Rewards = Enumerable.Range(1, 2).Select(i =>
            {
                var row = Node("Reward" + i, rows);
                return new RuneSplitReward.RewarPair { GameObject = row.gameObject, CountText = Add<Text>(row, "SpheresReward"), SphereImage = Add<Image>(row, "Sphere") };
            }).ToList();
            // The reward window holds the spheres state, which it needs to show the spheres a
            // split gave.
            Set(reward, "_spheres", spheres);
            InventoryButton(reward.blurImage.transform, "Ok", reward.OnOkButton, "Ок");
            reward.gameObject.SetActive(false);
        }

        // The opened chest's reward, item by item: cells cloned from the templates (kept under an
        // inactive node) into two lines.
        static ChestUnboxing Unboxing(Transform form, PotionsState potions, SpheresState spheres, RunesState runes)
        {
            var unboxing = Add<ChestUnboxing>(form, "Unboxing");
            unboxing.blurImage = Add<Image>(unboxing.transform, "Blur");
            var window = unboxing.blurImage.transform;
            Set(unboxing, "_chestImage", Add<Image>(window, "Chest"));
            Set(unboxing, "_firstLine", (RectTransform)Node("FirstLine", window));
            Set(unboxing, "_secondLine", (RectTransform)Node("SecondLine", window));
            var ok = InventoryButton(window, "Ok", unboxing.ButtonOk, "Ок");
            Set(unboxing, "_okButton", ok);
            // The window's children start hidden; the chest image, lines and OK button are shown
            // later.
            window.SetChildActivity(false);
            // One opened-chest sprite per chest type, loaded from "Chests/Open" plus the type
            // name, in the same enum order as ChestIcons.
            unboxing.ChestSprites = Enum.GetValues(typeof(Chests.ChestTypes)).Cast<Chests.ChestTypes>().Select(t => InventoryArt("Chests/Open" + t)).ToList();

            var templates = Node("Templates", unboxing.transform);
            // The templates sit under an inactive node, so they never show on screen themselves.
            templates.gameObject.SetActive(false);
            // Gold and crystals use the plain cell. Potions, spheres and runes use subclasses that
            // also hold their tab's state.
            Set(unboxing, "_coinEtalon", UnboxTemplate<UnboxCell>(templates, "GoldReward"));
            Set(unboxing, "_cristallEtalon", UnboxTemplate<UnboxCell>(templates, "CrystalsReward"));
            var potion = UnboxTemplate<UnboxPotionCell>(templates, "PotionsReward");
            Set(potion, "_potions", potions);
            Set(unboxing, "_potionEtalon", potion);
            var sphere = UnboxTemplate<UnboxSphereCell>(templates, "SpheresReward");
            Set(sphere, "_spheres", spheres);
            Set(unboxing, "_sphereEtalon", sphere);
            var rune = UnboxTemplate<UnboxRuneCell>(templates, "RuneReward");
            Set(rune, "_runes", runes);
            Set(unboxing, "_runeEtalon", rune);
            return unboxing;
        }

        // An unboxed item: its icon, the smoke it comes out of, and its count named after what it is.
        static T UnboxTemplate<T>(Transform templates, string what) where T : UnboxCell
        {
            // Each cell gets an Animation component. Its count text is named after the item, for
            // example "GoldReward".
            var cell = Add<T>(templates, what, typeof(Animation));
            cell.IconImage = Add<Image>(cell.transform, "Icon");
            cell.SmokeImage = Add<Image>(cell.transform, "Smoke");
            cell.CountText = Add<Text>(cell.transform, what);
            return cell;
        }
    }
}
