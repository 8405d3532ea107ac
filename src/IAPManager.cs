/*
 * Connects the game to Unity IAP. The constructor registers five non-consumable product ids and
 * starts store initialization with this object as the listener. Once OnInitialized stores the
 * controller, prices can be read and purchases started. The store then calls ProcessPurchase or
 * OnPurchaseFailed, which map the product id onto the full-version flag or a hero unlock and
 * refresh the new-game screen.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : IStoreListener
{
    private IStoreController controller;
    private IExtensionProvider extensions;
    /// <summary>
    /// Set only in OnInitialized; it stays false if initialization fails.
    /// </summary>
    bool isInitialized;

    public bool IsInitializaed { get { return isInitialized; } }

    public IAPManager()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct("full_game", ProductType.NonConsumable);
        builder.AddProduct("catgirl", ProductType.NonConsumable);
        builder.AddProduct("entrepreneur", ProductType.NonConsumable);
        builder.AddProduct("monk", ProductType.NonConsumable);
        builder.AddProduct("goth", ProductType.NonConsumable);

        // Initialization completes asynchronously through the listener callbacks below, so the
        // controller is null right after construction.
        UnityPurchasing.Initialize(this, builder);
    }

    public string GetIAPPrice(string id)
    {
        // "?" is returned both before initialization and for ids that are not in the catalogue.
        if (!isInitialized)
            return "?";

        foreach (Product p in controller.products.all)
            if (p.definition.id == id)
                return p.metadata.localizedPriceString;

        return "?";
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
        isInitialized = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {}

    public void OnPurchaseClicked(string productId)
    {
        Debug.Log("CLICKED: " + productId);
        // Uses the controller stored by OnInitialized, so call this only after IsInitializaed is
        // true.
        this.controller.InitiatePurchase(productId);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        EnablePurchase(e.purchasedProduct.definition.id);
        // Complete tells the store that the purchase has been handled and does not need to be
        // delivered again.
        return PurchaseProcessingResult.Complete;
    }

    void EnablePurchase(string productID)
    {
        Debug.Log("Enable purchase: " + productID);

        // An id with no matching case changes nothing, but the new-game screen is still refreshed.
        switch (productID)
        {
            case "full_game":
                GameManager.Instance.IsFullVersion = true;
                break;

            case "entrepreneur":
                PrefabManager.Instance.GetHero(HeroType.Entrepreneur).IsHeroUnlocked = true;
                break;

            case "monk":
                PrefabManager.Instance.GetHero(HeroType.Monk).IsHeroUnlocked = true;
                break;

            case "catgirl":
                PrefabManager.Instance.GetHero(HeroType.Catgirl).IsHeroUnlocked = true;
                break;

            case "goth":
                PrefabManager.Instance.GetHero(HeroType.Goth).IsHeroUnlocked = true;
                break;
        }

        UIManager.Instance.UpdateScreen(ScreenType.NewGame);
    }

    void DisablePurchase(string productID)
    {
        Debug.Log("Disable purchase: " + productID);

        // Mirrors EnablePurchase, clearing the same flag or hero unlock instead of setting it.
        switch (productID)
        {
            case "full_game":
                GameManager.Instance.IsFullVersion = false;
                break;

            case "entrepreneur":
                PrefabManager.Instance.GetHero(HeroType.Entrepreneur).IsHeroUnlocked = false;
                break;

            case "monk":
                PrefabManager.Instance.GetHero(HeroType.Monk).IsHeroUnlocked = false;
                break;

            case "catgirl":
                PrefabManager.Instance.GetHero(HeroType.Catgirl).IsHeroUnlocked = false;
                break;

            case "goth":
                PrefabManager.Instance.GetHero(HeroType.Goth).IsHeroUnlocked = false;
                break;
        }

        UIManager.Instance.UpdateScreen(ScreenType.NewGame);
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // A failed purchase clears the unlock for that product id.
        DisablePurchase(i.definition.id);
    }
}
