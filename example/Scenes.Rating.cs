// The screens of the rating, the promo code, the settings and the moderator menu.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValbeLia.UI;

namespace Example
{
    public static partial class Scenes
    {
        static void Rating()
        {
            var menu = MenuLinks.GetComponent<MenuState>();

            // The rating: its form under the blur image (each window's form starts hidden until the
            // window shows it); the top three rows are fixed, each later entry clones the hidden row
            // template, and the player's own row is pinned below the list, under a node of its own
            // so that showing the form leaves the row as RaitingState set it.
            var rating = ScreenPrefab<RaitingState>("Raiting", Main.transform);
            Link(MenuLinks, "Raiting", rating);
            Link(LinkerOf(rating), "OnClose", menu);
            rating.blurImage = Add<Image>(rating.transform, "Blur");
            var form = rating.blurImage.transform;
            Set(rating, "_headerText", RatingText(form, "Header", "Рейтинг"));
            var list = Node("List", form);
            Set(rating, "_lockedRows", new List<RaitingRow> { RatingRow(list, "Top1"), RatingRow(list, "Top2"), RatingRow(list, "Top3") });
            Set(rating, "_rowEtalon", RatingRow(list, "Row"));
            var scrollbar = Add<Scrollbar>(form, "Scrollbar");
            scrollbar.value = 1;
            EngineHost.AddPersistentListener(scrollbar.onValueChanged, (System.Action)rating.OnSliderChanged);
            Set(rating, "_scrollBar", scrollbar);
            Set(rating, "_playerRow", RatingRow(Node("Pinned", form), "Player"));
            RatingButton(form, "Close", rating.OnCloseButton);
            form.SetChildActivity(false);

            // The settings, opened by the menu's button: the switches, the quality slider with its
            // swipe area, the promo code and policy buttons.
            var settings = ScreenPrefab<SettingsState>("Settings", Main.transform);
            Link(LinkerOf(settings), "OnClose", menu);
            settings.blurImage = Add<Image>(settings.transform, "Blur");
            form = settings.blurImage.transform;
            settings.PostEffectsToggle = Add<Toggle>(form, "PostEffects");
            settings.TimeScaleToggle = Add<Toggle>(form, "TimeScale");
            settings.AntialiasingToggle = Add<Toggle>(form, "Antialiasing");
            settings.SoundsToggle = Add<Toggle>(form, "Sounds");
            settings.MusicToggle = Add<Toggle>(form, "Music");
            settings.QualitySlider = Add<Slider>(form, "Quality");
            settings.QualitySlider.maxValue = 2;
            EngineHost.AddPersistentListener(settings.QualitySlider.onValueChanged, (System.Action)settings.OnQualitySliderChanged);
            settings.SliderSwipeHandler = settings.QualitySlider.gameObject.AddComponent<DragHandler>();
            var promoButton = RatingButton(form, "PromoCodeButton", null);
            EngineHost.AddPersistentListener(promoButton.onClick, (System.Action<GameObject>)settings.OnPromoCodeButton, promoButton.gameObject);
            RatingButton(form, "PolicyButton", settings.OnPoliicyButton);
            RatingButton(form, "Close", settings.OnCloseButton);
            form.SetChildActivity(false);
            var settingsState = settings.transform.parent.GetComponent<UIState>();
            RatingButton(menu.transform, "SettingsButton", () => settingsState.Activate(false));

            // The promo code: the code, its error and the OK button under the blur image; the reward
            // window sits inside it, beside its form.
            var promo = ScreenPrefab<PromoCodeState>("PromoCode", Main.transform);
            settings.PromoCodeState = promo.transform.parent.GetComponent<UIState>();
            Link(LinkerOf(promo), "OnClose", menu);
            promo.blurImage = Add<Image>(promo.transform, "Blur");
            form = promo.blurImage.transform;
            Set(promo, "_codeInputField", Add<InputField>(form, "Code"));
            Set(promo, "_codeErrorText", Add<Text>(form, "Error"));
            Set(promo, "_okButton", RatingButton(form, "Ok", promo.OnOkayButtonPress));
            RatingButton(form, "Close", promo.OnCloseButton);
            form.SetChildActivity(false);
            var reward = Add<PromoCodeReward>(promo.transform, "Reward");
            reward.gameObject.SetActive(false);
            reward.blurImage = Add<Image>(reward.transform, "Blur");
            Set(reward, "_rewardText", Add<Text>(reward.blurImage.transform, "Reward"));
            RatingButton(reward.blurImage.transform, "Close", reward.OnClose);
            reward.blurImage.transform.SetChildActivity(false);
            Set(promo, "_rewardScreen", reward);

            // The moderator menu, opened by the menu's button that only the editor enables.
            var god = Screen<GodMenu>("GodMenu", false, Main.transform);
            god.TimeLineToggle = Add<Toggle>(god.transform, "TimeLine");
            god.DebugInfoToggle = Add<Toggle>(god.transform, "DebugInfo");
            RatingButton(god.transform, "Close", () => menu.GetComponent<UIState>().Activate(false));
            menu.ModeratorButton = RatingButton(menu.transform, "ModeratorButton", () => god.GetComponent<UIState>().Activate(false));
        }

        // A row of the rating: its texts, the arrow and text of its position change, the cup, the
        // calibration texts and the player's own background.
        static RaitingRow RatingRow(Transform parent, string name)
        {
            var row = Add<RaitingRow>(parent, name, typeof(Image));
            row.Position = Add<Text>(row.transform, "Position");
            row.UserName = Add<Text>(row.transform, "UserName");
            row.Level = Add<Text>(row.transform, "Level");
            row.Raiting = Add<Text>(row.transform, "Raiting");
            row.DeltaArrow = Add<Image>(row.transform, "DeltaArrow");
            row.PositionDelta = Add<Text>(row.transform, "PositionDelta");
            row.DeltaArrows = new List<Sprite> { Resources.Load<Sprite>("RaitingDown"), Resources.Load<Sprite>("RaitingUp") };
            row.DeltaColors = new List<Color> { new Color(1, 0, 0), new Color(0, 1, 0) };
            row.CupImage = Add<Image>(row.transform, "Cup");
            row.CalibrationText = Add<Text>(row.transform, "Calibration");
            row.CalibrationText.gameObject.SetActive(false);
            row.NoPosText = RatingText(row.transform, "NoPosition", "-");
            row.NoPosText.enabled = false;
            row.PlayerBackground = Add<Image>(row.transform, "PlayerBackground");
            return row;
        }

        static Text RatingText(Transform parent, string name, string text)
        {
            var label = Add<Text>(parent, name);
            label.text = text;
            return label;
        }

        static Button RatingButton(Transform parent, string name, UnityAction onClick)
        {
            var button = Add<Button>(parent, name, typeof(Image));
            if (onClick != null)
                EngineHost.AddPersistentListener(button.onClick, onClick);
            return button;
        }
    }
}
