// The screens of matchmaking and combat, and the arena scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem;
using Shared;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using ValbeLia.UI;
using ValbeLia.UI.Combat;
using static Inventory.Chests;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The arena scene names; RegisterArenas registers each of them with the same builder,
        /// Arena.
        /// </summary>
        static readonly string[] Arenas = { "ForestArena_02", "FireArena", "FrozenArena" };

        /// <summary>
        /// Builds the matchmaking overlay, the loading screen, the combat HUD and the floating
        /// world texts; the fight's controls are built once as an inactive template.
        /// </summary>
        static void Combat()
        {
            // The search hides the menu and a cancel brings it back: the overlay sits beside Menu, its
            // Linker holds OnCancel.
            var menu = MenuLinks.GetComponent<UIState>();
            // The timer screen is parented under Main's transform, while the fight's screens
            // further down go directly under UI.
            var timer = ScreenPrefab<MatchmakingTimer>("MatchmakingTimer", Main.transform);
            Link(LinkerOf(timer), "OnCancel", menu);
            timer.blurImage = Add<Image>(timer.transform, "Blur");
            timer.timerText = Add<Text>(timer.blurImage.transform, "Timer");
            timer.cancelButton = Add<Button>(timer.blurImage.transform, "Cancel");
            // The cancel button is wired persistently to CancelMatchmaking; the return to the menu
            // is the timer Linker's OnCancel entry above.
            EngineHost.AddPersistentListener(timer.cancelButton.onClick, (Action)timer.CancelMatchmaking);
            // The menu's Linker gets a MatchmakingTimer entry that points at the overlay.
            Link(MenuLinks, "MatchmakingTimer", timer);

            // The fight's screens are the main menu's siblings, so they replace it; GameState sits
            // on the root with the links that switch between them.
            UI.gameObject.AddComponent<UIState>();
            // GameState goes on the UI root next to the UIState added just before it, so the root
            // carries both.
            var game = UI.gameObject.AddComponent<GameState>();
            // The loading screen is a ScreenPrefab under UI, a sibling of the main menu.
            var load = LoadScreen();
            var hud = Node("Combat", UI, typeof(UIState));
            // The HUD starts inactive; the load screen's ToCombat link below names it as a target.
            hud.gameObject.SetActive(false);
            // Status builds each panel with names prefixed by side, e.g. PlayerHealth and
            // EnemyHealth.
            game.PlayerStatus = Status(hud, "Player");
            game.TargetStatus = Status(hud, "Enemy");
            // The fight's controls start anew with each fight: their state holds them as its prefab,
            // and the Linker of the results' Lobby.
            var controls = Node("Controls", hud, typeof(UIState), typeof(Linker));
            // Both the controls holder and its Controls child start inactive; the child is the
            // Prefab the holder's UIState keeps, and every control below is built inside it.
            controls.gameObject.SetActive(false);
            var prefab = Node("Controls", controls);
            prefab.gameObject.SetActive(false);
            controls.GetComponent<UIState>().Prefab = prefab.gameObject;
            Abilities(prefab);
            Combos(prefab);
            // The turn timer object carries a Text and a font gradient beside the TurnTimer.
            Add<TurnTimer>(prefab, "TurnTimer", typeof(Text), typeof(UGUI_FontGradient));
            // The time scale slider runs from 0.1 to 3 and starts at 1; show prints its value, 1
            // at the start.
            var slider = Add<Slider>(prefab, "TimeScale");
            slider.minValue = 0.1f;
            slider.maxValue = 3f;
            slider.value = 1f;
            var timeScale = slider.gameObject.AddComponent<TimeScale>();
            // The listener passes the slider itself as the Object argument to OnTimeScale, not the
            // changed float.
            EngineHost.AddPersistentListener(slider.onValueChanged, (Action<UnityEngine.Object>)timeScale.OnTimeScale, slider);
            // The results panels are the last part built inside the template.
            Results(prefab);
            // The root Links gets the LoadScreen entry; the load screen's ToCombat then names two
            // targets, the HUD and the controls holder.
            Link(Links, "LoadScreen", load);
            Link(LinkerOf(load), "ToCombat", hud, controls);
            // Lobby targets the menu's UIState taken at the top of this method.
            Link(controls.GetComponent<Linker>(), "Lobby", menu);

            // Damage floats over the fighters, effect names under the status panels.
            var world = Add<WorldUI>(UI, "WorldUI", typeof(Canvas));
            // The floating text is kept as a reference object under WorldUI, with a Text, a
            // gradient and an Animation; its hide clip, FloatingTextHide, is registered in
            // RegisterArenas at half a second.
            Set(world, "_floatingTextReference", Add<FloatingText>(world.transform, "FloatingText", typeof(Text), typeof(UGUI_FontGradient), typeof(Animation)));
            var effectText = Add<EffectText>(world.transform, "EffectText", typeof(Text), typeof(UGUI_FontGradient));
            // The effect text's Text field is filled from its own component, added on the line
            // above.
            effectText.Text = effectText.GetComponent<Text>();
        }

        /// <summary>
        /// Each fighter's name, level, BR, rating and avatar are Texts and an Image under the
        /// screen's own transform.
        /// </summary>
        static LoadCombatState LoadScreen()
        {
            var load = ScreenPrefab<LoadCombatState>("LoadCombat", UI);
            // An AudioSource goes on the load screen's object itself.
            load.gameObject.AddComponent<AudioSource>();
            load.PlayerNameText = Add<Text>(load.transform, "PlayerName");
            load.PlayerLevelText = Add<Text>(load.transform, "PlayerLevel");
            load.PlayerBRText = Add<Text>(load.transform, "PlayerBR");
            load.PlayerRaiting = Add<Text>(load.transform, "PlayerRating");
            load.PlayerAvatar = Add<Image>(load.transform, "PlayerAvatar");
            load.EnemyNameText = Add<Text>(load.transform, "EnemyName");
            load.EnemyLevelText = Add<Text>(load.transform, "EnemyLevel");
            load.EnemyBRText = Add<Text>(load.transform, "EnemyBR");
            load.EnemyRaiting = Add<Text>(load.transform, "EnemyRating");
            load.EnemyAvatar = Add<Image>(load.transform, "EnemyAvatar");
            // The State text is the one field not tied to a fighter.
            load.StateText = Add<Text>(load.transform, "State");
            return load;
        }

        // A fighter's panel: health and energy bars with the bars trailing them, the persistent
        // effects' slots cloned from a template in their grid, the name.
        static CharacterStatus Status(Transform hud, string side)
        {
            // Names are prefixed by side, so the player's and enemy's panels differ only in
            // prefix, e.g. PlayerHealthBack and EnemyHealthBack.
            var status = Add<CharacterStatus>(hud, side + "Status");
            var panel = status.transform;
            Set(status, "_userNameText", Add<Text>(panel, side + "Name"));
            // Each resource has a main bar, a back bar and a log text: health here, and energy
            // below, which fills the mana fields.
            Set(status, "_healthProgressBar", Bar(panel, side + "Health"));
            Set(status, "_healthBackBar", Bar(panel, side + "HealthBack"));
            Set(status, "_healthLogText", Add<Text>(panel, side + "HealthLog"));
            Set(status, "_manaProgressBar", Bar(panel, side + "Energy"));
            Set(status, "_manaBackBar", Bar(panel, side + "EnergyBack"));
            Set(status, "_manaLogText", Add<Text>(panel, side + "EnergyLog"));
            var scroll = Add<ScrollRect>(panel, side + "Effects");
            Set(status, "_effectsScrollRect", scroll);
            // The arrows node sits inside the scroll view, apart from the grid.
            Set(status, "_effectsScrollArrows", Node(side + "EffectArrows", scroll.transform, typeof(Image)));
            var grid = Add<GridLayoutGroup>(scroll.transform, side + "EffectGrid");
            // This field takes the grid's Transform, not the GridLayoutGroup itself.
            Set(status, "_effectsgGridLayoutGroup", grid.transform);
            // The single EffectSlot is the template; its Icon carries a UISoftMaskX2 with a
            // MaskArea node under it.
            var slot = Add<PersistentEffectSlot>(grid.transform, "EffectSlot");
            slot.EffectImage = Add<Image>(slot.transform, "Icon", typeof(UISoftMaskX2));
            Node("MaskArea", slot.EffectImage.transform);
            Set(status, "_effectSlotReference", slot.gameObject);
            // Both gradients are new default Gradient objects.
            Set(status, "_damageGradient", new Gradient());
            Set(status, "_critGradient", new Gradient());
            Set(status, "_waitForReconnectText", Add<Text>(panel, side + "Reconnect"));
            return status;
        }

        // The move buttons, the potion bar that slides out, the ability toggles cloned from a
        // template and the ability's description.
        static void Abilities(Transform hud)
        {
            // Each button of the ability menu is wired by a persistent listener to a method of the
            // menu itself.
            var menu = Add<AbilityMenu>(hud, "AbilityMenu");
            var potions = Add<Button>(menu.transform, "PotionsButton");
            EngineHost.AddPersistentListener(potions.onClick, (Action)menu.OnPotionMenu);
            var potionsText = Add<Text>(potions.transform, "Potions");
            // The potion count text starts at "0".
            potionsText.text = "0";
            var abilities = Add<Button>(menu.transform, "AbilitiesButton");
            EngineHost.AddPersistentListener(abilities.onClick, (Action)menu.OpenCharacterAbilityMenu);
            var endTurn = Add<Button>(menu.transform, "MoveButton");
            // The end-turn button is named MoveButton and calls MakeMove.
            EngineHost.AddPersistentListener(endTurn.onClick, (Action)menu.MakeMove);
            Set(menu, "_potionsButton", potions);
            Set(menu, "_potionsText", potionsText);
            Set(menu, "_abilitiesButton", abilities);
            Set(menu, "_endTurnButton", endTurn);

            // The potion bar is full, Value 1, and starts hidden; OnPotionMenu is what the potions
            // button calls.
            var bar = Bar(menu.transform, "PotionBar");
            bar.Value = 1;
            bar.gameObject.SetActive(false);
            var energy = Add<Button>(bar.transform, "PotionEnergy");
            // Both potion buttons call OnPotionPress and are told apart by the string argument,
            // which is the same as each button's name.
            EngineHost.AddPersistentListener(energy.onClick, (Action<string>)menu.OnPotionPress, "PotionEnergy");
            var health = Add<Button>(bar.transform, "PotionHealth");
            EngineHost.AddPersistentListener(health.onClick, (Action<string>)menu.OnPotionPress, "PotionHealth");
            Set(menu, "_potionsMenuBar", bar);
            Set(menu, "_energyPotionButton", energy);
            Set(menu, "_healthPotionButton", health);

            // The ability toggles share the ToggleGroup on AbilitySelection; the one toggle built
            // here is the template stored as _abilityButtonReference.
            var selection = Node("AbilitySelection", menu.transform, typeof(ToggleGroup));
            var toggle = Add<Toggle>(selection, "AbilityButton");
            // AbilityButton sits on the toggle's own object, and the toggle's value change calls
            // its OnValueChanged.
            var button = toggle.gameObject.AddComponent<AbilityButton>();
            button.ActionIcon = Add<Image>(toggle.transform, "Icon");
            button.CallDownText = Add<Text>(toggle.transform, "CoolDown");
            EngineHost.AddPersistentListener(toggle.onValueChanged, (Action<bool>)button.OnValueChanged);
            Set(menu, "_abilitySelectionGroup", selection.gameObject);
            Set(menu, "_abilityBackground", Node("AbilityBackground", menu.transform, typeof(Image)).gameObject);
            Set(menu, "_abilityButtonReference", toggle.gameObject);

            var description = Add<AbilityDescription>(menu.transform, "AbilityDescription");
            description.TitleText = Add<Text>(description.transform, "Title");
            description.DescrText = Multiline(description.transform, "Description");
            description.SplitterObj = Node("Splitter", description.transform, typeof(Image)).gameObject;
            var values = Node("Values", description.transform);
            // Energy and damage values each sit in their own row under Values.
            description.EnergyValue = Add<Text>(Node("EnergyRow", values), "EnergyCost", typeof(UGUI_FontGradient));
            description.DamageValue = Add<Text>(Node("DamageRow", values), "Damage", typeof(UGUI_FontGradient));
            var debuff = Node("Debuff", values);
            Add<Image>(debuff, "Icon", typeof(Button));
            Add<Text>(debuff, "Chance", typeof(UGUI_FontGradient));
            // The debuff row starts inactive and is stored as PEEtalon.
            debuff.gameObject.SetActive(false);
            description.PEEtalon = debuff.gameObject;
            description.MeditationText = Add<Text>(description.transform, "Meditation");
            description.UseButton = Add<Button>(description.transform, "UseButton");
            // The description's use button calls the menu's OnUseButtonPress, not a method of the
            // description.
            EngineHost.AddPersistentListener(description.UseButton.onClick, (Action)menu.OnUseButtonPress);
            Set(menu, "_abilityDescriptionPanel", description);

            var close = Add<Button>(menu.transform, "CloseAbilityMenu");
            EngineHost.AddPersistentListener(close.onClick, (Action)menu.CloseMenu);
            // The menu keeps the close button's GameObject, not the Button.
            Set(menu, "_closeAbilityMenuOnTapOutButton", close.gameObject);
        }

        // The player's running combo: one icon per step, cloned from the first item.
        static void Combos(Transform hud)
        {
            // The panel has its own Image; BackImages holds one sprite loaded from Resources at
            // Combo/Back.
            var panel = Add<ComboPanel>(hud, "ComboPanel", typeof(Image));
            panel.BackImages = new[] { Resources.Load<Sprite>("Combo/Back") };
            panel.IconGroup = Add<GridLayoutGroup>(panel.transform, "ComboIcons");
            // The one ComboItem in the icon grid is the first item; its Background is a child
            // Image and its Icon has a UISoftMask with a MaskArea under it.
            var item = Add<ComboItem>(panel.IconGroup.transform, "ComboItem");
            item.Background = Add<Image>(item.transform, "Background");
            item.Icon = Add<Image>(item.transform, "Icon", typeof(UISoftMask));
            item.MaskPosList = new[] { (RectTransform)Node("MaskArea", item.Icon.transform) };
        }

        // The chest won, then the summary: title, rating, gold, experience.
        static void Results(Transform hud)
        {
            // Two panels, both inactive at first: the chest panel, then the results panel, each
            // with its own button wired to OnNextButton or OnOkButton.
            var results = Add<BattleResults>(hud, "BattleResults");
            results.resultsPanel = (RectTransform)Node("ChestPanel", results.transform);
            results.TitleText = Add<Text>(results.resultsPanel, "ChestTitle");
            results.ChestImage = Add<Image>(results.resultsPanel, "Chest");
            results.ChestText = Add<Text>(results.resultsPanel, "ChestName", typeof(UGUI_FontGradient));
            EngineHost.AddPersistentListener(Add<Button>(results.resultsPanel, "NextButton").onClick, (Action)results.OnNextButton);
            results.resultsPanel.gameObject.SetActive(false);
            results.resultsPanel2 = (RectTransform)Node("ResultsPanel", results.transform);
            results.TitleText2 = Add<Text>(results.resultsPanel2, "Title");
            results.RatingText = Add<Text>(results.resultsPanel2, "Rating");
            // The rating label is the one results text given fixed text here.
            results.RatingText.text = "Рейтинг";
            results.RatingValue = Add<Text>(results.resultsPanel2, "RatingValue", typeof(UGUI_FontGradient));
            results.GoldText = Add<Text>(Node("GoldRow", results.resultsPanel2), "Gold");
            results.ExpText = Add<Text>(results.resultsPanel2, "Experience");
            EngineHost.AddPersistentListener(Add<Button>(results.resultsPanel2, "OkButton").onClick, (Action)results.OnOkButton);
            results.resultsPanel2.gameObject.SetActive(false);
            // Every chest type, None included with an empty label, gets a label and a sprite
            // loaded from Chests/ plus the type's name, e.g. Chests/Wooden.
            var labels = new Dictionary<ChestTypes, string>
            {
                { ChestTypes.None, "" }, { ChestTypes.Wooden, "Деревянный сундук" }, { ChestTypes.Iron, "Железный сундук" },
                { ChestTypes.Silver, "Серебряный сундук" }, { ChestTypes.Golden, "Золотой сундук" }
            };
            results.ChestList = labels.Select(l => new BattleResults.ChestInfo { Type = l.Key, Label = l.Value, Icon = Resources.Load<Sprite>("Chests/" + l.Key) }).ToList();
        }

        // Each arena holds the camera that follows the fighters, CombatSceneManager with the two
        // spots and a character per type, and the placeholder clips of the abilities.
        static void RegisterArenas()
        {
            // All three arena names register the same Arena builder, so each arena scene is built
            // alike.
            foreach (var name in Arenas)
                EngineHost.RegisterScene(name, Arena);
            // Each ability gets a clip whose length is its CastDuration divided by 1000, e.g. 1500
            // gives 1.5 seconds, followed by the same four strings for every ability.
            foreach (var ability in Ability.AbilityNameToAbility)
                EngineHost.RegisterClip(ability.Key, ability.Value.CastDuration / 1000f, "ShowSkillCost", "BarsUpdate(1)", "PersistentEffectsUpdate", "EndAction");
            // FloatingTextHide lasts 0.5 seconds and has no strings.
            EngineHost.RegisterClip("FloatingTextHide", 0.5f);
        }

        static void Arena()
        {
            // The camera sits at (0, 3, -8), three units up and eight back from the origin between
            // the two spots.
            var camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioSource>();
            camera.AddComponent<Animator>();
            camera.AddComponent<CameraFollower>();
            camera.transform.position = new Vector3(0, 3, -8);

            var manager = new GameObject("CombatSceneManager").AddComponent<CombatSceneManager>();
            manager.PlayerSpot = new GameObject("PlayerSpot").transform;
            // The spots lie at x -3 and x 3, turned 90 and -90 degrees about Y, so each faces the
            // other across the origin.
            manager.PlayerSpot.position = new Vector3(-3, 0, 0);
            manager.PlayerSpot.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
            manager.EnemySpot = new GameObject("EnemySpot").transform;
            manager.EnemySpot.position = new Vector3(3, 0, 0);
            manager.EnemySpot.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
            var characters = new GameObject("Characters");
            // The Characters holder is made inactive before any character is added, so the
            // characters under it stay inactive in the hierarchy and serve as the manager's
            // prefabs.
            characters.SetActive(false);
            // One character per Playable type, in the same order.
            manager.CharacterPrefabs = Playable.Select(t => Character(t, characters.transform)).ToList();
        }

        // A fighter: the root's Animator plays the ability clips, the visual part's the body's.
        static PlayerCharacter Character(CharacterTypes type, Transform parent)
        {
            var go = new GameObject(type + "Character");
            go.transform.SetParent(parent, false);
            // The root's Animator is separate from the one on the Visual child assigned below.
            go.AddComponent<Animator>();
            go.AddComponent<AudioSource>();
            var character = go.AddComponent<PlayerCharacter>();
            character.CharacterType = type;
            var visual = new GameObject("Visual");
            visual.transform.SetParent(go.transform, false);
            character.VisualPartAnimator = visual.AddComponent<Animator>();
            var origin = new GameObject("FloatingTextOrigin");
            origin.transform.SetParent(go.transform, false);
            // The floating text origin sits two units above the character's root.
            origin.transform.localPosition = new Vector3(0, 2, 0);
            character._floatingTextOrigin = origin.transform;
            // avatarLinks holds one entry, the Root part, pointing at the root's own transform.
            Set(character, "avatarLinks", new List<PlayerCharacter.AvatarPartLink> { new PlayerCharacter.AvatarPartLink { type = AvatarPartTypes.Root, partTrans = go.transform } });
            Set(character, "_audioList", new List<AudioClip>());
            // The audio and effect lists start empty.
            character.effects = new List<FxDataList>();
            return character;
        }
    }
}
