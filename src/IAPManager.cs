/*
 * Wraps Unity IAP: Init registers one product per ProductName name and starts store
 * initialisation, and the store answers through the IStoreListener methods. BuyProduct and
 * RestoreTransaction show a loading screen and start a 30-second coroutine under the key
 * "PurchaseFailed" that shows a connection error unless a store callback removes it first.
 * ProcessPurchase grants either the remove-ad flag or gold equal to the product's enum value and
 * updates whichever windows are open. Only one pair of finished and failed callbacks is held at a
 * time.
 */
using System;
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
    public static IAPManager Instance { get; private set; }
    /// <summary>
    /// Set true only by OnInitialized, so purchase and price calls work only after the store has
    /// answered.
    /// </summary>
    bool m_Inited = false;
    IStoreController m_controller;
    IExtensionProvider m_extensions;

    Action<string> handleFinished;
    Action<string> handleFailed;

    public void Init()
    {
        Instance = this;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        var names = Enum.GetNames(typeof(ProductName));

        // Enum.GetNames lists names by underlying value, so only the lowest-valued name is
        // non-consumable and all others are consumable.
        builder.AddProduct(names[0], ProductType.NonConsumable);
        for (int i = 1; i < names.Length; i++)
        {
            builder.AddProduct(names[i], ProductType.Consumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProduct(string productId, Action<string> finished = null, Action<string> failed = null)
    {
        if (!m_Inited)
        {
            // Before initialisation the purchase is dropped and initialisation retried; neither
            // callback is invoked.
            Init();
            return;
        }
        UIRoot.Instance.ShowTransLoading();
        // The same key is used by RestoreTransaction, and each store callback removes it to cancel
        // the timeout.
        CoroutineManager.Instance.AddCoroutine("PurchaseFailed", PurchaseFailed(30f));

        // A second purchase started before the first ends replaces these callbacks.
        handleFinished = finished;
        handleFailed = failed;
        m_controller.InitiatePurchase(productId);
    }

    public string GetProdectPrice(string productId)
    {
        if (!m_Inited)
        {
            Init();
            return string.Empty;
        }

        // Linear search by product id; an unknown id yields an empty string.
        var products = m_controller.products.all;
        for (int i = 0; i < products.Length; i++)
        {
            if(products[i].definition.id.Equals(productId))
            {
                return products[i].metadata.localizedPriceString;
            }
        }
        return string.Empty;
    }

    public void RestoreTransaction()
    {
        UIRoot.Instance.ShowTransLoading();
        CoroutineManager.Instance.AddCoroutine("PurchaseFailed", PurchaseFailed(30f));

        // Uses the Apple extension; the result handler cancels the timeout, shows success or
        // failure and closes the loading screen.
        m_extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
        {
            CoroutineManager.Instance.RemoveCoroutine("PurchaseFailed");
            if (result)
            {
                UIRoot.Instance.ShowFloatingText(TextID.RestorePurchaseSuccess, true);
            }
            else
            {
                UIRoot.Instance.ShowFloatingText(TextID.RestorePurchaseFailed, true);
            }
            UIRoot.Instance.CloseLoading(false);
        });
    }

    void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_controller = controller;
        m_extensions = extensions;
        m_Inited = true;

        // Windows opened before initialisation finished show no prices, so they are refreshed
        // here.
        if (WindowManager.Instance != null)
        {
            var tips = WindowManager.Instance.GetWindow<Window_Tips>(WindowName.Window_Tips);
            if (tips != null)
            {
                tips.RefreshPrice();
            }

            var setting = WindowManager.Instance.GetWindow<Window_Setting>(WindowName.Window_Setting);
            if (setting != null)
            {
                setting.m_RemoveAdPrice.text = GetProdectPrice(ProductName.remove_ad.ToString());
            }
        }
    }

    void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
    {
        m_Inited = false;
        Debug.LogError("IAP Init Fialed");
    }

    PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs eargs)
    {
        //关闭屏锁
        CoroutineManager.Instance.RemoveCoroutine("PurchaseFailed");

        if (handleFinished != null)
        {
            // The caller's callback runs before the rewards below are granted.
            handleFinished(eargs.purchasedProduct.definition.id);
        }

        //处理购买结果
        if (eargs.purchasedProduct.definition.id.Equals(ProductName.remove_ad.ToString()))
        {
            GameDataManager.Instance.SavePurchaseInfo("BuyAd");

            var tips = WindowManager.Instance.GetWindow<Window_Tips>(WindowName.Window_Tips);
            if (tips != null)
            {
                tips.m_RemoveAdPurchase.SetActive(false);
            }

            var setting = WindowManager.Instance.GetWindow<Window_Setting>(WindowName.Window_Setting);
            if (setting != null)
            {
                setting.m_BtnRemoveAdGo.SetActive(false);
            }
        }
        else
        {
            // The product id is parsed back into ProductName, and its underlying value is the gold
            // granted, e.g. a product whose enum value is 60 adds 60 gold.
            var product = (ProductName)Enum.Parse(typeof(ProductName), eargs.purchasedProduct.definition.id);
            var getGoldCount = (int)product;
            GameDataManager.Instance.GoldCount += getGoldCount;

            //促销购买结算
            if (product == ProductName.promotion_jade)
            {
                GameDataManager.Instance.SavePurchaseInfo("BuyDiscount");

                WindowManager.Instance.GetWindow<Window_Tips>(WindowName.Window_Tips).m_DiscountPurchase.SetActive(false);
            }

            WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowRewardGold(getGoldCount);

            var common = WindowManager.Instance.GetWindow<Window_Common>(WindowName.Window_Common);
            if (common != null)
            {
                common.RefreshGold();
            }
        }

        UIRoot.Instance.CloseLoading(false);

        handleFinished = null;
        handleFailed = null;
        // Complete tells the store the purchase is fully handled, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    void IStoreListener.OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        //关闭屏锁
        CoroutineManager.Instance.RemoveCoroutine("PurchaseFailed");

        if (handleFailed != null)
        {
            handleFailed(i.definition.id);
        }

        handleFailed = null;
        handleFinished = null;

        UIRoot.Instance.CloseLoading(false);
    }

    /// <summary>
    /// Fires only if no store callback removed the coroutine within the given time.
    /// </summary>
    IEnumerator PurchaseFailed(float time)
    {
        yield return new WaitForSeconds(time);
        WindowManager.Instance.OpenWindow<Window_CW>(WindowName.Window_CW).ShowConnectionFailed();
    }
}
