// The scenes of the game, built in code as Unity's scene files held them: the GameObjects with the
// game's components, the child hierarchy their GetChild/GetComponentInChildren calls expect, the
// Linker links, the Loader's commands and the references between them. Every other serialized
// reference gets a blank placeholder (Fill).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Networking;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValbeLia.Loading;
using ValbeLia.UI;
using ValbeLia.UI.Login;

namespace Example
{
    public static partial class Scenes
    {
        // The root of the UI, kept across scene loads; its children are the screens.
        public static Transform UI;
        // The main menu keeps its funds on top of the screens opened from it: they are its children,
        // beside Menu, each with the Linker of its own links.
        public static MainState Main;
        public static Linker MenuLinks, Links;
        public static AttributesState Attributes;
        public static BuyResourcesMessage BuyResources;

        // The characters offered on SelectCharacter: the types that have abilities, in the order of
        // their descriptions.
        public static readonly List<CharacterTypes> Playable = new List<CharacterTypes>
        {
            CharacterTypes.Fire, CharacterTypes.Stone, CharacterTypes.Forest, CharacterTypes.Air, CharacterTypes.Water, CharacterTypes.Lightning
        };

        // The scripts test these for null: in the scenes they are left empty.
        static readonly string[] LeftEmpty = { "LastLineWithButton" };

        static Transform _placeholders;

        public static void Register()
        {
            EngineHost.RegisterScene("Login", Login);
            EngineHost.RegisterScene("Menu", Menu);
            RegisterArenas();
        }

        static void Login()
        {
            MainCamera();
            _placeholders = new GameObject("Placeholders").transform;
            _placeholders.gameObject.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(_placeholders);

            var ui = Node("UI", null, typeof(Canvas), typeof(ApplicationManager), typeof(AudioSource), typeof(AudioManager),
                typeof(SceneManager), typeof(LoginState)).gameObject;
            UI = ui.transform;

            // LoadingState finds the progress panel in its parent's first child.
            var loading = Node("Loading", UI, typeof(UIState));
            var progress = Node("Progress", loading);
            Add<Text>(progress, "LoadingText");
            Bar(progress, "ProgressBar");
            var loader = Add<Loader>(loading, "Loader", typeof(LoadingState));
            var shaders = ScriptableObject.CreateInstance<LoadShaderVariants>();
            shaders.ShaderVCItems = new[] { new LoadShaderVariants.ShaderVCItem { ShaderVC = new ShaderVariantCollection() } };
            var menu = ScriptableObject.CreateInstance<LoadScene>();
            menu.Scene = SceneManager.Scenes.Menu;
            loader.Commands = new List<LoaderCommandBase> { ScriptableObject.CreateInstance<LoadPolicy>(), shaders, menu };

            // One marker per character, its second child lit for the one shown.
            var select = Screen<SelectCharacter>("SelectCharacter", false);
            var markers = Node("Markers", select.transform);
            foreach (var type in Playable)
            {
                var marker = Node(type.ToString(), markers);
                Add<Image>(marker, "Off");
                Add<Image>(marker, "On");
            }
            var selectButton = Add<Button>(select.transform, "SelectButton");
            Set(select, "_avaliableCharacters", Playable);
            Set(select, "_markerPanel", markers);
            Set(select, "_selectButton", selectButton);
            Set(select, "_selectButtonText", Add<Text>(selectButton.transform, "Select"));
            Set(select, "_descriptionText", Multiline(select.transform, "Description"));

            var main = Main = Screen<MainState>("MainMenu", false);
            main.nameText = Add<Text>(main.transform, "Name");
            main.levelTextGroup = Group(main.transform, "Level");
            main.expText = Add<Text>(main.transform, "Experience");
            main.expBar = Bar(main.transform, "ExperienceBar");
            main.energyText = Add<Text>(main.transform, "Energy");
            main.goldTextGroup = Group(main.transform, "Gold");
            main.cristalsTestGroup = Group(main.transform, "Crystals");
            Link(main.gameObject.AddComponent<Linker>(), "OnCharacterRequest", select);
            var menuState = Screen<MenuState>("Menu", true, main.transform);
            MenuLinks = menuState.gameObject.AddComponent<Linker>();

            // The character's attributes: the form sits under the blur image.
            Attributes = ScreenPrefab<AttributesState>("Attributes", main.transform);
            Link(MenuLinks, "Attributes", Attributes);
            Link(LinkerOf(Attributes), "OnClose", menuState);
            Attributes.blurImage = Add<Image>(Attributes.transform, "Blur");
            var form = Attributes.blurImage.transform;
            Attributes.AvatarImage = Add<Image>(form, "Avatar");
            Attributes.ExpText = Add<Text>(form, "Experience");
            Attributes.ExpProgressBar = Bar(form, "ExperienceBar");
            Attributes.HealthText = Add<Text>(form, "Health");
            Attributes.EnergyText = Add<Text>(form, "Energy");
            Attributes.StaminaText = Add<Text>(form, "Stamina");
            Attributes.StrengthText = Add<Text>(form, "Strength");
            Attributes.IntellectText = Add<Text>(form, "Intellect");
            Attributes.AgilityText = Add<Text>(form, "Agility");
            Attributes.DefenceText = Add<Text>(form, "Defence");
            Attributes.AttackText = Add<Text>(form, "Attack");
            Attributes.BRText = Add<Text>(form, "BR");

            var description = Screen<CharacterCreationDescriptionState>("CharacterDescription", false);
            Set(description, "_titleText", Add<Text>(description.transform, "Title"));
            Set(description, "_descriptionText", Add<Text>(description.transform, "Description"));
            Set(description, "_nextState", main.GetComponent<UIState>());

            var links = Links = ui.AddComponent<Linker>();
            Link(links, "SelectCharacter", select);
            Link(links, "OnAutoSelectCharacter", main);
            Link(links, "OnSelect", main);

            // The template of every message box: its form sits under the blur image.
            var box = Add<MessageBox>(UI, "MessageBox", typeof(Image));
            box.blurImage = Add<Image>(box.transform, "Blur");
            box.MessageText = Multiline(box.blurImage.transform, "Message");

            // Asks for the missing currency: its form under the blur image is hidden until Show;
            // a sprite per currency leads to that currency's shop.
            BuyResources = Add<BuyResourcesMessage>(UI, "BuyResourcesMessage", typeof(Linker));
            BuyResources.blurImage = Add<Image>(BuyResources.transform, "Blur");
            var buyForm = BuyResources.blurImage.transform;
            BuyResources.AmountText = Add<Text>(buyForm, "Amount");
            BuyResources.ResourceImage = Add<Image>(buyForm, "Resource");
            BuyResources.SpriteList = new List<BuyResourcesMessage.ResourceSprite>
            {
                new BuyResourcesMessage.ResourceSprite { Name = "Cristalls", Image = Add<Image>(buyForm, "Cristalls"), LinkName = "ShowCristallShop" },
                new BuyResourcesMessage.ResourceSprite { Name = "Gold", Image = Add<Image>(buyForm, "Gold"), LinkName = "ShowGoldShop" }
            };
            BuyResources.transform.SetChildActivity(false);

            Characters();
            Inventory();
            Shops();
            Rating();
            Combat();

            Add<Text>(Node("Tooltip", UI, typeof(Tooltip)), "Text");
            var connection = Add<Connection>(UI, "Connection");
            connection.ConnectionUI = Overlay("ConnectionUI");
            connection.WaitForResponseUI = Overlay("WaitForResponseUI");
            loader.OnCompleated = new UnityEvent();
            loader.OnCompleated.AddListener(() => connection.gameObject.SetActive(true));
            Node("ScreenFader", UI, typeof(RawImage), typeof(ScreenFader));
            Fill(UI);
        }

        static void Menu()
        {
            MainCamera();
        }

        // The main camera: the settings switch its music and effects.
        static void MainCamera()
        {
            var camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioSource>();
        }

        static Transform Node(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            foreach (var type in components)
                go.AddComponent(type);
            return go.transform;
        }

        static T Add<T>(Transform parent, string name, params Type[] components) where T : Component
        {
            return Node(name, parent, components).gameObject.AddComponent<T>();
        }

        // A screen: a UIState with its script.
        static T Screen<T>(string name, bool active, Transform parent = null) where T : Component
        {
            var screen = Add<T>(parent ?? UI, name, typeof(UIState));
            screen.gameObject.SetActive(active);
            return screen;
        }

        // A screen that starts anew on each visit: a UIState with the Linker of the screen's links,
        // holding the screen as its prefab, which each activation instantiates.
        static T ScreenPrefab<T>(string name, Transform parent) where T : Component
        {
            var state = Node(name, parent, typeof(UIState), typeof(Linker));
            state.gameObject.SetActive(false);
            var screen = Add<T>(state, name);
            screen.gameObject.SetActive(false);
            state.GetComponent<UIState>().Prefab = screen.gameObject;
            return screen;
        }

        // The Linker that a prefab's screen activates its links on: its state's.
        static Linker LinkerOf(Component screen)
        {
            return screen.transform.parent.GetComponent<Linker>();
        }

        static GameObject Overlay(string name)
        {
            var overlay = Node(name, UI, typeof(Image)).gameObject;
            overlay.SetActive(false);
            return overlay;
        }

        static ProgressBar Bar(Transform parent, string name)
        {
            var bar = Add<ProgressBar>(parent, name);
            bar.Fill = Add<Image>(bar.transform, "Fill");
            bar.Fill.fillAmount = 0;
            return bar;
        }

        static TextGroup Group(Transform parent, string name)
        {
            var text = Add<Text>(parent, name);
            var group = text.gameObject.AddComponent<TextGroup>();
            group.MemberList.Add(text);
            return group;
        }

        // The text itself, its line template as child 0, the lines after it.
        static CustomMultilineText Multiline(Transform parent, string name)
        {
            var text = Add<CustomMultilineText>(parent, name, typeof(Text));
            text.LineEtalon = Add<Text>(text.transform, "Line");
            return text;
        }

        // A link to the states of the given screens (a prefab's: its state).
        static void Link(Linker linker, string name, params Component[] states)
        {
            linker.Links.Add(new Linker.Link { Name = name, States = states.Select(s => s.GetComponent<UIState>() ?? s.transform.parent.GetComponent<UIState>()).ToList() });
        }

        // A serialized field, set as Unity's scene loading sets it, private or not.
        static void Set(object script, string field, object value)
        {
            script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
        }

        // Every serialized field of the scripts under root that holds an engine object and is still
        // empty gets a blank object of its type.
        static void Fill(Transform root)
        {
            foreach (var script in root.GetComponents<MonoBehaviour>())
                for (var type = script.GetType(); type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute))
                            && typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract
                            && !(UnityEngine.Object)field.GetValue(script) && !LeftEmpty.Contains(field.Name))
                            field.SetValue(script, Placeholder(field.FieldType, field.Name));
            foreach (Transform child in root)
                Fill(child);
        }

        static UnityEngine.Object Placeholder(Type type, string name)
        {
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
                return (UnityEngine.Object)Activator.CreateInstance(type, true);
            var go = new GameObject(name);
            go.transform.SetParent(_placeholders, false);
            return type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : go.AddComponent(type);
        }
    }
}
