/*
 * Stand-in for the app store's billing (UnityEngine.Purchasing): the store behind it, with its price
 * list and the account that the device buys with. The account does not pay: a purchase fails with
 * PaymentDeclined and leaves no receipt, no transaction and nothing owned. Only code among the tests
 * may call SetPaid (internal, visible to the test assembly alone); a paying account gets receipts,
 * owns what it buys (consumables excepted) and has it replayed by a restore.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    internal static class StoreAccount
    {
        private static bool s_paid;
        // What the account owns: product id to the transaction that bought it.
        private static readonly Dictionary<string, string> s_owned = new Dictionary<string, string>();
        private static int s_transactions;

        private static readonly Queue<Action> s_answers = new Queue<Action>();
        private static Runner s_runner;

        /// <summary>
        /// For tests alone: makes the account pay (or not), with nothing bought yet.
        /// </summary>
        internal static void SetPaid(bool paid)
        {
            s_paid = paid;
            s_owned.Clear();
        }

        internal static void Initialize(IStoreListener listener, List<ProductDefinition> definitions)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in definitions)
            {
                Product product = new Product(definition, GetPrice(definition.type));
                product.availableToPurchase = true;
                if (s_owned.ContainsKey(definition.id))
                {
                    product.transactionID = s_owned[definition.id];
                    product.receipt = MakeReceipt(product, product.transactionID);
                }

                products.Add(product);
            }

            Controller controller = new Controller(listener, new ProductCollection(products.ToArray()));
            Answer(() => listener.OnInitialized(controller, controller));
        }

        // The store's price list: one price for each kind of product.
        private static ProductMetadata GetPrice(ProductType type)
        {
            switch (type)
            {
                case ProductType.Consumable:
                    return new ProductMetadata("$0.99", "USD", 0.99m);
                case ProductType.Subscription:
                    return new ProductMetadata("$4.99", "USD", 4.99m);
                default:
                    return new ProductMetadata("$2.99", "USD", 2.99m);
            }
        }

        private static string MakeReceipt(Product product, string transactionID)
        {
            return "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
        }

        private static void Answer(Action answer)
        {
            if (s_runner == null)
            {
                s_answers.Clear();
                GameObject runnerObject = new GameObject("UnityPurchasing");
                Object.DontDestroyOnLoad(runnerObject);
                s_runner = runnerObject.AddComponent<Runner>();
            }

            s_answers.Enqueue(answer);
        }

        private class Controller : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
        {
            private readonly IStoreListener m_listener;

            public Controller(IStoreListener listener, ProductCollection products)
            {
                m_listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("UnityPurchasing: purchase " + product.definition.id + (s_paid ? " paid" : " declined"));
                Answer(() =>
                {
                    if (!s_paid)
                    {
                        m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }

                    s_transactions++;
                    product.transactionID = "GPA.0000-" + s_transactions;
                    product.receipt = MakeReceipt(product, product.transactionID);
                    if (product.definition.type != ProductType.Consumable)
                    {
                        s_owned[product.definition.id] = product.transactionID;
                    }

                    m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Answer(() =>
                {
                    foreach (Product product in products.all)
                    {
                        if (s_owned.ContainsKey(product.definition.id))
                        {
                            m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                        }
                    }

                    callback(true);
                });
            }
        }

        // Hidden object that gives the store's answers on the main thread, one frame later.
        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                int count = s_answers.Count;
                for (int i = 0; i < count; i++)
                {
                    s_answers.Dequeue()();
                }
            }
        }
    }
}
