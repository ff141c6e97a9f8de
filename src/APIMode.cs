/*
 * Holds the connection settings chosen at start-up: the API and matching hosts, the request roots
 * derived from them, and the encryption and logging flags. The constructor also installs a
 * certificate validation callback on ServicePointManager. That setting is process-wide, so each
 * new APIMode replaces the callback for every HTTPS request in the process.
 */
using System;
using EvdeMex.App.ReversiD.Common.Essentials;

public class APIMode
{
  public const string BASE_DIR = "/api";

  public APIMode(AppMode appMode, string host, string matchingHost, bool isCryct, bool verbose)
  {
    AppMode = appMode;
    Host = host;
    MatchingHost = matchingHost;
    // Each root is the host with BASE_DIR appended as given, so host "h" gives "h/api".
    RootDir = Host + BASE_DIR;
    MatchingRootDir = MatchingHost + BASE_DIR;
    IsCryct = isCryct;
    Verbose = verbose;

    System.Net.ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;
  }
  
  bool MyRemoteCertificateValidationCallback(
    System.Object sender,
    System.Security.Cryptography.X509Certificates.X509Certificate certificate,
    System.Security.Cryptography.X509Certificates.X509Chain chain,
    System.Net.Security.SslPolicyErrors sslPolicyErrors)
  {
    // A name mismatch or a missing certificate is always rejected before the chain is examined.
    if ((sslPolicyErrors & (System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch
                            | System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable)) != 0) {
      return false;
    }
    bool isOk = true;
    // With no policy errors the certificate is accepted. Otherwise only chain errors remain, and
    // an empty chain status list means rejection.
    if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None) {
      isOk = chain.ChainStatus.Length > 0;
      for (int i = 0; i < chain.ChainStatus.Length; ++i) {
        // Statuses that only report unknown revocation are skipped, so if every status is of that
        // kind the certificate is accepted.
        if (chain.ChainStatus[i].Status
            != System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown) {
          // For any other status the chain is rebuilt with online revocation checks over the whole
          // chain and a one-minute retrieval timeout. A failed build rejects the certificate.
          chain.ChainPolicy.RevocationFlag =
            System.Security.Cryptography.X509Certificates.X509RevocationFlag.EntireChain;
          chain.ChainPolicy.RevocationMode =
            System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
          chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
          chain.ChainPolicy.VerificationFlags =
            System.Security.Cryptography.X509Certificates.X509VerificationFlags.NoFlag;
          // The cast throws InvalidCastException if the certificate is not an X509Certificate2.
          bool chainIsValid = chain.Build((System.Security.Cryptography.X509Certificates.X509Certificate2)certificate);
          if (!chainIsValid) {
            isOk = false;
          }
        }
      }
    }
    return isOk;
  }


  /// <summary>
  /// アプリのモード
  /// </summary>
  public AppMode AppMode { get; private set; }

  
  /// <summary>
  /// 本番環境のアプリ（正式公開されている）であればtrue
  /// </summary>
  /// <value><c>true</c> if this instance is product; otherwise, <c>false</c>.</value>
  public bool IsProduct {
    get {
      // Only PRODUCT counts; every other mode is non-production.
      return AppMode == AppMode.PRODUCT;
    }
  }

  /// <summary>
  /// HTTP接続が必要なルートホスト.
  /// </summary>
  /// <value>The host.</value>
  public string Host { get; private set; }

  /// <summary>
  /// マッチングサーバーのホスト
  /// </summary>
  public string MatchingHost { get; private set; }

  /// <summary>
  /// リクエストが必要なルートディレクトリ
  /// </summary>
  /// <value>The root dir.</value>
  public string RootDir { get; private set; }

  /// <summary>
  /// マッチングディレクトリのルート
  /// </summary>
  /// <value>The root dir.</value>
  public string MatchingRootDir { get; private set; }

  /// <summary>
  /// パラメータを暗号化する仕様であればtrue
  /// </summary>
  /// <value><c>true</c> if is cryct; otherwise, <c>false</c>.</value>
  public bool IsCryct { get; private set; }

  /// <summary>
  /// trueだとコンソールに処理内容を表示する
  /// </summary>
  /// <value><c>true</c> if verbose; otherwise, <c>false</c>.</value>
  public bool Verbose { get; private set; }

  public override string ToString()
  {
    return string.Format("[APIMode: AppMode={0}, IsProduct={1}, Host={2}, MatchingHost={3}, RootDir={4}, MatchingRootDir={5}, IsCryct={6}, Verbose={7}]", AppMode, IsProduct, Host, MatchingHost, RootDir, MatchingRootDir, IsCryct, Verbose);
  }
}
