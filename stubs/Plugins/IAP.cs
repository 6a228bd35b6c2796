// Stands in for the in-app billing plugin. There is no store here, so nothing is paid: product data lists the ids asked
// for, each purchase stays pending for a second (the store's dialog) and then fails, and restore finds nothing. Other answers
// come in the next frame, as the store's do. Only a test's own CompletePurchaseForTest makes a purchase succeed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IAP
{
    public static event Action<bool> EventPurchaseRestorationResult;
    public static event Action<string, int> EventPurchaseSuccessAction;

    private class Purchase
    {
        public string productId;
        public int quantity;
        public Action<bool, bool, string, int> handler;
    }

    // Delivers the answers queued before the current frame.
    private class Dispatcher : MonoBehaviour
    {
        private void Update()
        {
            List<KeyValuePair<float, Action>> due = _queue.FindAll(q => q.Key < Time.time);
            _queue.RemoveAll(q => q.Key < Time.time);
            foreach (KeyValuePair<float, Action> q in due)
            {
                q.Value();
            }
        }
    }

    private static readonly List<Purchase> _pending = new List<Purchase>();
    private static readonly List<KeyValuePair<float, Action>> _queue = new List<KeyValuePair<float, Action>>();
    private static Dispatcher _dispatcher;

    // A new billing session: answers left from an earlier one are dropped.
    public static void init(string androidPublicKey)
    {
        _pending.Clear();
        _queue.Clear();
    }

    // Payments are allowed, so the game goes through the purchase flow; the purchase then fails.
    public static bool canMakePayments()
    {
        return true;
    }

    public static void requestProductData(string[] productIds, Action<List<IAPProduct>> completionHandler)
    {
        var products = new List<IAPProduct>();
        foreach (string id in productIds)
        {
            products.Add(new IAPProduct { productId = id, title = id, price = "$0.99", description = string.Empty });
        }
        Later(() => { if (Alive(completionHandler)) completionHandler(products); });
    }

    public static void purchaseConsumableProduct(string productId, Action<bool, bool, string, int> completionHandler, int quantity)
    {
        Buy(productId, completionHandler, quantity);
    }

    public static void purchaseNonconsumableProduct(string productId, Action<bool, bool, string, int> completionHandler, int quantity)
    {
        Buy(productId, completionHandler, quantity);
    }

    public static void restoreCompletedTransactions(string[] productIds)
    {
        Later(() => Raise(EventPurchaseRestorationResult, h => h(true)));
    }

    // Test hook: the pending purchase of productId succeeds now. False when no such purchase is pending.
    public static bool CompletePurchaseForTest(string productId)
    {
        Purchase purchase = _pending.Find(p => p.productId == productId);
        if (purchase == null)
        {
            return false;
        }
        _pending.Remove(purchase);
        Debug.Log("IAP: purchase of " + productId + " completed by a test");
        Raise(EventPurchaseSuccessAction, h => h(productId, purchase.quantity));
        if (Alive(purchase.handler))
        {
            purchase.handler(true, false, productId, purchase.quantity);
        }
        return true;
    }

    private static void Buy(string productId, Action<bool, bool, string, int> handler, int quantity)
    {
        var purchase = new Purchase { productId = productId, quantity = quantity, handler = handler };
        Later(() =>
        {
            if (_pending.Remove(purchase))
            {
                Debug.Log("IAP: purchase of " + productId + " failed (no store here)");
                if (Alive(handler))
                {
                    handler(false, false, productId, quantity);
                }
            }
        }, 1f);
        _pending.Add(purchase);
    }

    private static void Later(Action action, float delay = 0f)
    {
        if (_dispatcher == null)
        {
            // The engine was reset (or this is the first call): what was queued or pending belongs to objects that are gone.
            _queue.Clear();
            _pending.Clear();
            GameObject go = new GameObject("IAP");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _dispatcher = go.AddComponent<Dispatcher>();
        }
        _queue.Add(new KeyValuePair<float, Action>(Time.time + delay, action));
    }

    private static void Raise<T>(T handlers, Action<T> call) where T : Delegate
    {
        if (handlers == null)
        {
            return;
        }
        foreach (Delegate d in handlers.GetInvocationList())
        {
            if (Alive(d))
            {
                call((T)d);
            }
        }
    }

    // Handlers of destroyed objects (an earlier scene's or test's StoreManager) are skipped.
    private static bool Alive(Delegate d)
    {
        UnityEngine.Object target = d.Target as UnityEngine.Object;
        return !(d.Target is UnityEngine.Object) || target != null;
    }
}
