// Stand-ins for native services the game calls (not their code): SecureLibPlugin (request signature), ClipboardPlugin,
// FoxPlugin (ad conversion tracking), Fabric Crashlytics (crash reports) and the Twitter plugin's types.
// Nothing leaves the program: no signature is made, tracking sends nothing, crash reports go to the log.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class SecureLibPlugin
{
    // The native library signs requests with its own secret; there is none here, so no signature (callers skip it).
    public static string GetSignature()
    {
        return null;
    }
}

public static class ClipboardPlugin
{
    private static string sText;

    public static void Copy(string text)
    {
        sText = text;
    }
}

public static class FoxPlugin
{
    public static void addParameter(string name, string value)
    {
    }

    public static void sendLtv(int ltvId)
    {
    }

    public static void sendEventPurchase(string eventName, string action, string orderId, string sku, string itemName,
        string category, double price, int quantity, string currency)
    {
    }

    public static void sendStartSession()
    {
    }
}

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        private static readonly Dictionary<string, string> sKeys = new Dictionary<string, string>();
        private static string sUserName;

        public static void SetKeyValue(string key, string value)
        {
            sKeys[key] = value;
        }

        public static void SetUserName(string name)
        {
            sUserName = name;
        }

        public static void RecordCustomException(string name, string reason, string stackTrace)
        {
            var sb = new StringBuilder();
            sb.Append("[Crashlytics] ").Append(name).Append(": ").Append(reason).Append(" (user ").Append(sUserName).Append(')');
            foreach (var pair in sKeys) sb.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
            Debug.Log(sb.ToString());
        }
    }
}

namespace UnionAssets.FLE
{
    // The plugin's event dispatcher (TwitterManagerInterface extends it; nothing calls its members).
    public interface IDispatcher
    {
    }
}

// A tweet being posted (TwitterManagerInterface hands one back; nothing reads it).
public class TwitterPostingTask
{
}

// The signed-in Twitter user (nobody signs in here).
public class TwitterUserInfo
{
}
