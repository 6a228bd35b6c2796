// Stands in for the in-app billing plugin. There is no store here, so nothing is paid: product data lists the ids asked
// for, each purchase fails after a second (the store's dialog), and restore finds nothing. Other answers come in the
// next frame, as the store's do.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IAP
{
    public static event Action<bool> EventPurchaseRestorationResult;
    public static event Action<string, int> EventPurchaseSuccessAction;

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

    private static readonly List<KeyValuePair<float, Action>> _queue = new List<KeyValuePair<float, Action>>();
    private static Dispatcher _dispatcher;

    // A new billing session: answers left from an earlier one are dropped.
    public static void init(string androidPublicKey)
    {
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
        Fail(productId, completionHandler, quantity);
    }

    public static void purchaseNonconsumableProduct(string productId, Action<bool, bool, string, int> completionHandler, int quantity)
    {
        Fail(productId, completionHandler, quantity);
    }

    public static void restoreCompletedTransactions(string[] productIds)
    {
        Later(() =>
        {
            if (EventPurchaseRestorationResult == null)
            {
                return;
            }
            foreach (Action<bool> handler in EventPurchaseRestorationResult.GetInvocationList())
            {
                if (Alive(handler))
                {
                    handler(true);
                }
            }
        });
    }

    private static void Fail(string productId, Action<bool, bool, string, int> handler, int quantity)
    {
        Later(() =>
        {
            Debug.Log("IAP: purchase of " + productId + " failed (no store here)");
            if (Alive(handler))
            {
                handler(false, false, productId, quantity);
            }
        }, 1f);
    }

    private static void Later(Action action, float delay = 0f)
    {
        if (_dispatcher == null)
        {
            // The engine was reset (or this is the first call): what was queued belongs to objects that are gone.
            _queue.Clear();
            GameObject go = new GameObject("IAP");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _dispatcher = go.AddComponent<Dispatcher>();
        }
        _queue.Add(new KeyValuePair<float, Action>(Time.time + delay, action));
    }

    // Handlers of destroyed objects (an earlier scene's or test's StoreManager) are skipped.
    private static bool Alive(Delegate d)
    {
        return !(d.Target is UnityEngine.Object target) || target != null;
    }
}
