// The screens of the character list, attributes, abilities and combos.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ValbeLia.UI;
using SphereType = Inventory.Spheres.SphereType;

namespace Example
{
    public static partial class Scenes
    {
        // Built beside the attributes screen under the main menu; each screen's Linker holds its links.
        static void Characters()
        {
            // Main's transform is the parent of every screen built here, so the old attributes
            // screen, abilities, combo, transaction dialog and character list all sit side by side
            // under it.
            var main = Main.transform;

            // The older attributes screen: a button of the attributes form opens it, another goes back.
            var old = Screen<AttributesOldState>("AttributesOld", false, main);
            // The old screen's six texts are public fields and are assigned directly; the screens
            // further down fill most of theirs through Set with a field name.
            old.StaminaText = Add<Text>(old.transform, "Stamina");
            old.StrengthText = Add<Text>(old.transform, "Strength");
            old.IntellectText = Add<Text>(old.transform, "Intellect");
            old.AgilityText = Add<Text>(old.transform, "Agility");
            old.FreePointsText = Add<Text>(old.transform, "FreePoints");
            old.AdditionalValuesText = Add<Text>(old.transform, "AdditionalValues");
            // The back button activates the UIState on the parent of Attributes' object, not on
            // Attributes itself; the lambda looks that component up only when clicked, so the
            // parent must carry a UIState by then or the click fails.
            var attributes = Attributes.transform.parent;
            // The open button hangs under Attributes' blur image, inside the attributes form, so
            // it shows and hides with that form.
            var open = Add<Button>(Attributes.blurImage.transform, "AttributesOld");
            // The persistent listener stores false as the argument to Activate; Commands' click by
            // name calls onClick.Invoke, which runs this listener and the runtime one on the back
            // button alike.
            EngineHost.AddPersistentListener(open.onClick, (System.Action<bool>)old.GetComponent<UIState>().Activate, false);
            var back = Add<Button>(old.transform, "Attributes");
            back.onClick.AddListener(() => attributes.GetComponent<UIState>().Activate(false));

            // The abilities: one of three panels shows the effects, by the kind of ability.
            var abilities = ScreenPrefab<AbilitiesState>("Abilities", main);
            // The blur image is assigned before form is taken from it, and every control of the
            // abilities screen below is parented under that image.
            abilities.blurImage = Add<Image>(abilities.transform, "Blur");
            var form = abilities.blurImage.transform;
            var slider = Add<Slider>(form, "AbilitySlider");
            // The delegate is cast to Action, so OnSliderChanged is wired without taking the
            // slider's float value.
            EngineHost.AddPersistentListener(slider.onValueChanged, (System.Action)abilities.OnSliderChanged);
            // These fields are named by strings, so a field renamed in AbilitiesState is not
            // caught by the compiler.
            Set(abilities, "_abilitySlider", slider);
            Set(abilities, "_headerText", Add<Text>(form, "Header"));
            Set(abilities, "_abilityImage", Add<Image>(form, "Ability"));
            Set(abilities, "_levelText", Add<Text>(form, "Level"));
            Set(abilities, "_descrText", Multiline(form, "Description"));
            Set(abilities, "_upgradeText", Add<Text>(form, "Upgrade"));
            Set(abilities, "_upgradeBonusText", Add<Text>(form, "UpgradeBonus"));
            Set(abilities, "_upgradeCostText", Add<Text>(form, "UpgradeCost"));
            Set(abilities, "_upgradeButtonText", Add<Text>(form, "UpgradeButton"));
            Set(abilities, "ResourceImage", Add<Image>(form, "Resource"));
            // One icon entry per SphereType value, its sprite loaded from Resources at "Spheres/"
            // plus the value's name; a value with no such sprite gets null from Resources.Load.
            Set(abilities, "SphereSprites", System.Enum.GetValues(typeof(SphereType)).Cast<SphereType>()
                .Select(type => new AbilitiesState.SphereIcon { ShpType = type, ShpSprite = Resources.Load<Sprite>("Spheres/" + type) }).ToList());
            var panels = Node("Panels", form);
            // Panel creates each of the three panels inactive; the attack panel holds damage,
            // energy and two debuffs, the buff panel one effect, the meditation panel only an
            // energy text.
            var attack = Panel(abilities, "_attackPanel", panels, "Attack");
            Set(abilities, "_damageText", Add<Text>(attack, "Damage"));
            Set(abilities, "_energyText", Add<Text>(attack, "Energy"));
            // Each debuff icon carries a Button beside its Image.
            Set(abilities, "_debuff1Image", Add<Image>(attack, "Debuff1Icon", typeof(Button)));
            Set(abilities, "_debuff1Text", Multiline(attack, "Debuff1"));
            Set(abilities, "_debuff2Image", Add<Image>(attack, "Debuff2Icon", typeof(Button)));
            Set(abilities, "_debuff2Text", Multiline(attack, "Debuff2"));
            var buff = Panel(abilities, "_buffPanel", panels, "Buff");
            Set(abilities, "_buffImage", Add<Image>(buff, "BuffIcon", typeof(Button)));
            Set(abilities, "_buffEnergyText", Add<Text>(buff, "Energy"));
            Set(abilities, "_buffText", Multiline(buff, "Effect"));
            var meditation = Panel(abilities, "_meditationPanel", panels, "Meditation");
            Set(abilities, "_meditationText", Add<Text>(meditation, "Energy"));

            // The combos and the dialog their upgrade opens. The slider runs over a character's
            // nine combos; each of the three abilities shows its icon in a combo item.
            var combo = ScreenPrefab<ComboState>("Combo", main);
            // The combo's blur is stored through Set by name, unlike the abilities screen's
            // blurImage, which is assigned as a field.
            var comboBlur = Add<Image>(combo.transform, "Blur");
            Set(combo, "blurImage", comboBlur);
            var comboSlider = Add<Slider>(comboBlur.transform, "ComboSlider");
            // With the slider's default minimum of 0, the range 0 to 8 spans the nine combos,
            // indices 0 through 8.
            comboSlider.maxValue = 8;
            EngineHost.AddPersistentListener(comboSlider.onValueChanged, (System.Action)combo.OnSliderChanged);
            Set(combo, "_abilitySlider", comboSlider);
            Set(combo, "_headerText", RatingText(comboBlur.transform, "Header", "Комбо"));
            // Three items, Ability0 to Ability2; the field name is built from i, so ComboState
            // must have exactly _ability0Image, _ability1Image and _ability2Image.
            for (int i = 0; i < 3; i++)
            {
                var item = Add<ComboItem>(comboBlur.transform, "Ability" + i);
                // Here the item's own object holds its Background image, while the fight's combo
                // panel gives its item a separate Background child.
                item.Background = item.gameObject.AddComponent<Image>();
                item.Icon = Add<Image>(item.transform, "Icon", typeof(UnityEngine.UI.Extensions.UISoftMask));
                // A single Mask node under the item is its one mask position.
                item.MaskPosList = new[] { (RectTransform)Node("Mask", item.transform) };
                Set(combo, "_ability" + i + "Image", item.Icon);
            }
            Set(combo, "_debuffImage", Add<Image>(comboBlur.transform, "Effect"));
            Set(combo, "_indentText", Multiline(comboBlur.transform, "Indent"));
            Set(combo, "_debuffText", Multiline(comboBlur.transform, "Effects"));
            // The transaction dialog is another sibling under Main, reached from the combo screen
            // through the OnUpgrade link below.
            var transaction = ScreenPrefab<TransactionState>("Transaction", main);
            transaction.blurImage = Add<Image>(transaction.transform, "Blur");
            transaction.ActionText = Add<Text>(transaction.blurImage.transform, "Action");
            transaction.PriceText = Add<Text>(transaction.blurImage.transform, "Price");
            transaction.OkButton = Add<Button>(transaction.blurImage.transform, "Ok");
            transaction.CancelButton = Add<Button>(transaction.blurImage.transform, "Cancel");
            // Cancel and Ok of the dialog both lead back to the combo screen, and the combo's back
            // goes to Attributes.
            Link(LinkerOf(combo), "OnBack", Attributes);
            Link(LinkerOf(combo), "OnUpgrade", transaction);
            Link(LinkerOf(transaction), "OnCancel", combo);
            Link(LinkerOf(transaction), "OnOk", combo);

            // The character list: a marker per character, its second child lit for the one shown.
            var list = ScreenPrefab<CharacterListState>("CharacterList", main);
            var markers = Node("Markers", list.transform);
            foreach (var type in Playable)
            {
                var marker = Node(type.ToString(), markers);
                // Off is added before On so that On is the marker's second child.
                Add<Image>(marker, "Off");
                Add<Image>(marker, "On");
            }
            var selectButton = Add<Button>(list.transform, "SelectButton");
            var buyButton = Add<Button>(list.transform, "BuyButton");
            // The list gets the same Playable sequence the markers were made from, so the marker
            // order matches the characters' order.
            Set(list, "_avaliableCharacters", Playable);
            Set(list, "_markerPanel", markers);
            Set(list, "_selectButton", selectButton);
            Set(list, "_selectButtonText", Add<Text>(selectButton.transform, "Select"));
            Set(list, "_buyButton", buyButton);
            Set(list, "_buyPriceText", Add<Text>(buyButton.transform, "Price"));
            Set(list, "_cancelButton", Add<Button>(list.transform, "CancelButton"));
            Set(list, "_descriptionText", Multiline(list.transform, "Description"));
            // Selecting a character leads to MenuLinks; cancelling goes back to Attributes.
            Link(LinkerOf(list), "OnSelect", MenuLinks);
            Link(LinkerOf(list), "OnCancel", Attributes);

            // The links from Attributes are set last, after every screen they point to exists.
            Link(LinkerOf(Attributes), "OnAbilities", abilities);
            Link(LinkerOf(Attributes), "OnCombo", combo);
            Link(LinkerOf(Attributes), "OnChangeCharacter", list);
            Link(LinkerOf(abilities), "OnBack", Attributes);
        }

        // A panel of a screen: a UIState, one shown at a time.
        static Transform Panel(Component screen, string field, Transform parent, string name)
        {
            // Each panel gets its own UIState and starts hidden; the field set here gives the
            // screen its handle on that state.
            var panel = Node(name, parent, typeof(UIState));
            panel.gameObject.SetActive(false);
            Set(screen, field, panel.GetComponent<UIState>());
            return panel;
        }
    }
}
