using UnityEngine;

/// <summary>
/// Init, AuthenticateUser, LoadUserData, Post and LogOut return nothing. Only PostWithAuthCheck
/// hands back a TwitterPostingTask that a caller can keep.
/// </summary>
public interface TwitterManagerInterface : UnionAssets.FLE.IDispatcher
{

    /// <summary>
    /// 認証していない状態から認証させる. ConsumerKeyは設定から取得.
    /// </summary>
    void Init();

    /// <summary>
    /// 認証していない状態から認証をさせる
    /// </summary>
    void Init(string consumer_key, string consumer_secret);

    /// <summary>
    /// 現在の情報を基に認証処理を行います
    /// </summary>
    void AuthenticateUser();

    /// <summary>
    /// ユーザー情報を取得します
    /// </summary>
    void LoadUserData();

    /// <summary>
    /// ツイートを行います
    /// </summary>
    /// <param name="status"></param>
    void Post(string status);

    /// <summary>
    /// ツイートを行います(画像付き）
    /// </summary>
    /// <param name="status"></param>
    /// <param name="texture"></param>
    void Post(string status, Texture2D texture);

    /// <summary>
    /// 認証状態を確認し、ツイートを行います
    /// </summary>
    TwitterPostingTask PostWithAuthCheck(string status);

    /// <summary>
    /// 認証状態を確認し、ツイートを行います(画像付き）
    /// </summary>
    TwitterPostingTask PostWithAuthCheck(string status, Texture2D texture);

    /// <summary>
    /// アプリ連携を解除して、再ログインします。
    /// </summary>
    void LogOut();


    /// <summary>
    /// 認証済ならTrue
    /// </summary>
    bool IsAuthed { get; }

    /// <summary>
    /// 初期化済みならTrue
    /// </summary>
    bool IsInited { get; }


    /// <summary>
    /// ユーザー情報
    /// </summary>
    TwitterUserInfo userInfo { get; }


}
