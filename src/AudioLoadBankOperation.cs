/*
 * Async operation that produces an initialized AudioClipBundler for one bank. With a load count of
 * exactly 1, it loads the bank's asset bundle itself, instantiates the prefab and initializes the
 * bundler on it. With any other count, it polls AudioManager on every update until a bundler is
 * registered under the bank name. The operation counts as done as soon as bank is non-null.
 */
using EvdeMex.App.ReversiD.Assets;
using UnityEngine;

public class AudioLoadBankOperation : AssetAsyncOperation
{
    private AssetBundleLoadAssetOperation m_LoadRequest;

    public AudioLoadBankOperation(string bankName, string assetBundleName, int count)
    {
        this.bankName = bankName;

        // An empty bundle name records an error and starts no load, so OnUpdate goes straight to
        // polling AudioManager.
        if (string.IsNullOrEmpty(assetBundleName)) {
            m_Error = "Invalid BankName: " + bankName;
        } else if (count == 1) {
            m_LoadRequest = AssetBundleManager.LoadAssetAsync(assetBundleName, null, typeof(GameObject), LoadAssetType.AllAssets, false, true);
        }
    }

    public AudioClipBundler  bank     { get; private set; }
    public string            bankName { get; private set; }

    protected override bool IsDone()
    {
        return bank != null;
    }

    protected override void OnUpdate()
    {
        if (m_LoadRequest != null) {
            // The error is recorded again on each update while the request exists, because the
            // request is not cleared on this path.
            if (!string.IsNullOrEmpty(m_LoadRequest.error)) {
                m_Error = "BankAssetRequest Error: " + m_LoadRequest.error;
                return;
            }

            // keepWaiting turning false means the prefab is ready. Clearing m_LoadRequest
            // afterwards, even after an exception, makes instantiation happen only once and sends
            // later updates to the polling branch.
            if (!m_LoadRequest.keepWaiting) {
                try {
                    var obj  = GameObject.Instantiate(m_LoadRequest.GetAsset<GameObject>());
                    bank = obj.GetComponent<AudioClipBundler>();
                    bank.Initialize();
                } catch (System.Exception e) {
                    m_Error = "Failed to initialize bank.\nexception: " + e;
                }

                m_LoadRequest = null;
            }
        } else {
            bank = AudioManager.GetAudioClipBundler(bankName);
        }
    }

    public override float progress
    {
        get {
            // Reports download progress while the request exists, and falls back to the base value
            // once the request is cleared or if it never existed.
            return m_LoadRequest != null ? m_LoadRequest.progress : base.progress;
        }
    }

    public override string name { get { return "AudioBank「" + bankName + "」をロード中";} }
}
