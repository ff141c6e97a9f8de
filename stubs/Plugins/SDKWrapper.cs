// Stand-in for the iCAN account/payment SDK's wrapper (not its code): SDKWrapper.Instance as the game calls it.
// Nobody is signed in to an iCAN account here: the login data is the guest's (loginType "4", no "account", no
// "token"), there is no game account, the store lists the products of its catalogue (StoreCatalogue.json, beside
// this file or copied beside the program) and every in-app purchase fails (unpaid).
// The SDK's own screens (account switch, account/mobile binding) do not exist: those calls do nothing.
using System;
using System.IO;
using SimpleJSON;

public class SDKWrapper
{
    private static SDKWrapper sInstance;

    public static SDKWrapper Instance
    {
        get
        {
            if (sInstance == null) sInstance = new SDKWrapper();
            return sInstance;
        }
    }

    // The signed-in account as JSON text ("account", "token", "loginType"): no account signed in, only the guest (type 4).
    public string GetLoginData()
    {
        return "{\"loginType\":\"4\"}";
    }

    public string GetICANGameAccount()
    {
        return null;
    }

    // The store's products (ProductID, ProductName, ProductPrice, ProductContent each), from the catalogue.
    public JSONNode GetIAPData()
    {
        for (var dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar)))
        {
            foreach (var file in new[] { Path.Combine(dir, "StoreCatalogue.json"), Path.Combine(dir, "stubs", "Plugins", "StoreCatalogue.json") })
            {
                if (File.Exists(file)) return JSON.Parse(File.ReadAllText(file));
            }
        }
        return new JSONArray();
    }

    // Buys productId for the account: no store and no signed-in account here, so it fails.
    public void IAPWithSid(string serverId, string account, string productId, string extra, Action<string> success, Action<string> failure)
    {
        failure("Not signed in: the purchase was not made.");
    }

    // Analytics event: nothing is sent.
    public void LogEvents(string eventName, string value, int count)
    {
    }

    public void SwitchAccount()
    {
    }

    public void ShowAccountBindingStoryBoardWithViewController()
    {
    }

    public void ShowMobileBindingStoryBoardWithViewController()
    {
    }
}
