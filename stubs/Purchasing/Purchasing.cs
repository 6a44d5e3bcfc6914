/*
 * Stand-in for Unity IAP (UnityEngine.Purchasing), written for this project's scripts; not Unity
 * IAP's code. The billing stand-in answers unpaid: Initialize reports the products the builder
 * added at once, every purchase fails with PaymentDeclined, restoring reports false. Prices are
 * unknown offline, so localizedPriceString is empty.
 *
 * Seam for tests alone: StandardPurchasingModule.PaymentProvider (null = unpaid). Only a test may
 * set it to a function that returns true; then InitiatePurchase hands the product to
 * ProcessPurchase as a paid purchase.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum InitializationFailureReason { }

    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

        /// <summary>Decides whether a purchase is paid; null (the default) means unpaid.</summary>
        public static Func<Product, bool> PaymentProvider;

        public static StandardPurchasingModule Instance() { return s_Instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> m_Products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_Products.RemoveAll(p => p.definition.id == id);
            m_Products.Add(new Product(new ProductDefinition(id), true));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id) { this.id = id; }

        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString = "";
    }

    public class Product
    {
        internal Product(ProductDefinition definition, bool available)
        {
            this.definition = definition;
            availableToPurchase = available;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; } = new ProductMetadata();

        public bool availableToPurchase { get; private set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }

        public Product[] all { get; private set; }

        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(builder.m_Products.ToArray()));
            listener.OnInitialized(store, store);
        }

        /// <summary>The store, its controller and its extensions in one: nothing is owned, nothing is paid.</summary>
        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener m_Listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                m_Listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                InitiatePurchase(products.WithID(productId) ?? new Product(new ProductDefinition(productId), false));
            }

            public void InitiatePurchase(Product product)
            {
                if (!product.availableToPurchase)
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (StandardPurchasingModule.PaymentProvider != null && StandardPurchasingModule.PaymentProvider(product))
                {
                    m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            public void RestoreTransactions(Action<bool> callback) { callback(false); }
        }
    }
}
