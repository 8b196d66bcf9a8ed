// The screens of the gold and crystal shops and the gold mine: children of the main menu beside Menu,
// opened by BuyResourcesMessage's links, by the buttons beside the funds and by the menu's mine button.
// The menu's clan, shop and achievement buttons show their tooltips. The store's PurchaseManager.
using System.Linq;
using Shared;
using UnityEngine;
using UnityEngine.UI;
using ValbeLia.UI;

namespace Example
{
    public static partial class Scenes
    {
        static void Shops()
        {
            Button close, buy;
            var gold = Shop<GoldShopState>("GoldShop", GoldShop.Goods.Count, out close, out buy);
            Set(gold, "_goods", GoldShop.Goods.Values.OrderBy(g => g.Type)
                .Select(g => new GoldShopState.GoodInfo { Type = g.Type, HeapName = g.Type.ToString() }).ToList());
            EngineHost.AddPersistentListener(close.onClick, (System.Action)gold.OnClose);
            EngineHost.AddPersistentListener(buy.onClick, (System.Action)gold.OnBuyButton);
            var goldState = gold.transform.parent.GetComponent<UIState>();
            Add<Button>(Main.transform, "GoldShopButton").onClick.AddListener(() => goldState.Activate(false));

            // The packs in the order of PurchaseManager's products.
            var cristalls = Shop<CristallShopState>("CristallShop", CristallShop.Goods.Count, out close, out buy);
            Set(cristalls, "_goods", CristallShop.Goods.Values.OrderBy(g => g.Type)
                .Select(g => new CristallShopState.GoodInfo { Type = g.Type, HeapName = g.Type.ToString() }).ToList());
            EngineHost.AddPersistentListener(close.onClick, (System.Action)cristalls.OnClose);
            EngineHost.AddPersistentListener(buy.onClick, (System.Action)cristalls.OnBuyButton);
            var cristallsState = cristalls.transform.parent.GetComponent<UIState>();
            Add<Button>(Main.transform, "CristallShopButton").onClick.AddListener(() => cristallsState.Activate(false));
            Node("PurchaseManager", UI, typeof(PurchaseManager));

            var buyLinks = BuyResources.GetComponent<Linker>();
            Link(buyLinks, "ShowGoldShop", gold);
            Link(buyLinks, "ShowCristallShop", cristalls);

            // The gold mine: its buttons send and go back to Menu.
            var menu = MenuLinks.GetComponent<MenuState>();
            var mine = Screen<GoldMineState>("GoldMine", false, Main.transform);
            mine.InfoText = Add<Text>(mine.transform, "Info");
            mine.MenuState = menu.GetComponent<UIState>();
            Add<Button>(mine.transform, "TakeGold").onClick.AddListener(mine.OnTakeGoldButton);
            Add<Button>(mine.transform, "Upgrade").onClick.AddListener(mine.OnUpgradeButton);
            Add<Button>(mine.transform, "Close").onClick.AddListener(() => mine.MenuState.Activate(false));
            menu.MineState = mine.GetComponent<UIState>();
            Add<Button>(menu.transform, "MineButton").onClick.AddListener(menu.OnMineClick);

            // Each passes itself to its handler.
            var clan = Add<Button>(menu.transform, "ClanButton");
            clan.onClick.AddListener(() => menu.OnClanButton(clan.gameObject));
            var shop = Add<Button>(menu.transform, "ShopButton");
            shop.onClick.AddListener(() => menu.OnShopButton(shop.gameObject));
            var achievement = Add<Button>(menu.transform, "AchievementButton");
            achievement.onClick.AddListener(() => menu.OnAchievementButton(achievement.gameObject));
        }

        // A shop: the goods' form under the blur image, with one marker per good (its second child lit
        // for the one shown) and the close button; the shop fades the blur material's size in and out.
        // The cost button, with its label and price, sits beside the blur image: the first tab is
        // drawn while the form is still hidden.
        static T Shop<T>(string name, int goods, out Button close, out Button cost) where T : BluredWindow
        {
            var shop = ScreenPrefab<T>(name, Main.transform);
            Link(LinkerOf(shop), "OnClose", MenuLinks);
            shop.blurImage = Add<Image>(shop.transform, "Blur");
            shop.blurImage.material = new Material();
            shop.blurImage.material.SetFloat("_Size", 3);
            var form = shop.blurImage.transform;
            Set(shop, "_headerText", Add<Text>(form, "Header"));
            Set(shop, "_heapImage", Add<Image>(form, "Heap"));
            var count = Add<Image>(form, "CountBackground");
            Set(shop, "_countBackground", count);
            Set(shop, "_coutText", Add<Text>(count.transform, "Count"));
            Set(shop, "_swipeArea", Node("SwipeArea", form));
            var markers = Node("Markers", form);
            for (int i = 0; i < goods; i++)
            {
                var marker = Node("Marker" + i, markers);
                Add<Image>(marker, "Off");
                Add<Image>(marker, "On");
            }
            Set(shop, "_markerPanel", markers);
            close = Add<Button>(form, "Close");

            cost = Add<Button>(shop.transform, "CostButton");
            Add<Text>(cost.transform, "Action");
            Add<Text>(cost.transform, "Price");
            Set(shop, "_costButton", cost);
            return shop;
        }
    }
}
