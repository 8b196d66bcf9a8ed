using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys the crystal packs through the store. A completed purchase is handed to
/// OnPurchaseConsumable; the server checks its receipt before anything is credited. A failed
/// one is told to the player.
/// </summary>
public class PurchaseManager : MonoBehaviour, IStoreListener
{
    public static PurchaseManager Instance;
    public static event Action<PurchaseEventArgs> OnPurchaseConsumable;

    /// <summary>
    /// The shared crystal packs from the smallest up, the order of the crystal shop's tabs.
    /// </summary>
    private static readonly string[] ProductIds = Shared.CristallShop.Goods.Values.OrderBy(g => g.Type).Select(g => g.ProductId).ToArray();

    private IStoreController _storeController;

    void Awake()
    {
        Instance = this;
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var productId in ProductIds)
            builder.AddProduct(productId, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyConsumable(int productIndex)
    {
        if (_storeController == null)
        {
            Debug.LogWarning("PurchaseManager: the store is not initialized");
            return;
        }
        _storeController.InitiatePurchase(ProductIds[productIndex]);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _storeController = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        OnPurchaseConsumable.SafeInvoke(args);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.LogWarning("PurchaseManager: " + product.definition.id + " failed: " + failureReason);
        ValbeLia.UI.MessageBox.Show("Покупка не состоялась: оплата не прошла.");
    }
}
