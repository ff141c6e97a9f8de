/*
 * Finds a PvP battle opponent for several matching modes, either with a single API call or with a
 * polling coroutine run on one shared CoroutineTask. The friend-list and user-id searches send one
 * request and pass the result on, dropping it if Destroy has been called in the meantime. The
 * polling searches wait an initial delay, send a request carrying the current Ticket, then yield
 * frame by frame until the reply arrives. Each reply either reports an opponent, reports an error,
 * or stores the server's new ticket and triggers another try after a fixed retry interval. Ticket
 * and PvPGroup are the state these loops share with LeaveTicket, and every Search method calls
 * Cancel before starting its own work.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using System;
using System.Collections;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// PvPSearchOpponentAPIHelper
    /// </summary>
    public sealed class PvPSearchOpponentAPIHelper
    {
        /// <summary>
        /// First wait, in milliseconds, before the nearby search sends its first request: 500
        /// becomes 0.5 seconds in Wait. The other polling searches take their first delay from the
        /// caller instead.
        /// </summary>
        public const int START_INTERVAL = 500;

        /// <summary>
        /// Wait in milliseconds between later attempts of every polling search except class match;
        /// Wait turns 4000 into 4 seconds.
        /// </summary>
        public const int RETRY_INTERVAL = 4000;

        /// <summary>
        /// Retry wait used only by the class-match loop after its first attempt; 3000 becomes 3
        /// seconds.
        /// </summary>
        public const int RETRY_CLASS_MATCH_INTERVAL = 3000;

        /// <summary>
        /// Set once by Destroy and never cleared. Every Search method returns at once while it is
        /// true, and the single-request callbacks also check it so their results are dropped.
        /// </summary>
        private bool mIsDestroy = false;

        /// <summary>
        /// Hosts every polling coroutine and the location lookup of the nearby search. It becomes
        /// null after Destroy, which is why Cancel checks for null.
        /// </summary>
        CoroutineTask mSearchTask;

        /// <summary>
        /// Contructor
        /// </summary>
        public PvPSearchOpponentAPIHelper()
        {
            // Created once per helper and reused by every later search.
            this.mSearchTask = CoroutineTask.Create("Task");
        }

        /// <summary>
        /// Settings: Matently Time Seconds
        /// </summary>
        public static double MacthingTimeSeconds
        {
            get;
            set;
        }

        /// <summary>
        /// Matching ticket sent with each polling request. It is seeded by the Search call,
        /// replaced after every reply that carries a new one, and cleared by LeaveTicket.
        /// </summary>
        public string Ticket { get; private set; }

        /// <summary>
        /// Group sent with each nearby-search request. Only SearchNear sets it, and LeaveTicket
        /// clears it.
        /// </summary>
        public string PvPGroup { get; private set; }

        /// <summary>
        /// 後始末
        /// </summary>
        public void Destroy()
        {
            // The flag is set before the task is torn down, so single-request callbacks that
            // arrive afterwards see it and return.
            this.mIsDestroy = true;
            if (this.mSearchTask != null)
            {
                this.mSearchTask.Destroy();
                this.mSearchTask = null;
            }
        }

        public void Cancel()
        {
            // Calling this twice, or after Destroy, does nothing harmful, because of this null
            // check. Every Search method calls it first, before starting its own request or
            // coroutine.
            if (this.mSearchTask != null)
            {
                this.mSearchTask.StopAllCoroutines();
            }
        }

        public void LeaveTicket(PvPReadyType readyType)
        {
            // Passes whatever ticket and group the latest search left behind, which may be a
            // ticket the server issued mid-poll rather than the one the caller supplied.
            PvPReadyHelper.LeaveMatchingTicket(readyType, this.Ticket, this.PvPGroup);
            // Both values are cleared only after the helper call, so the leave request still
            // receives them.
            this.Ticket = null;
            this.PvPGroup = null;
        }

        public void SearchUserUqId(ImmutableSessionModel session, string userUqId, Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            if (mIsDestroy)
            {
                return;
            }
            // Any polling coroutine already on the shared task is stopped before this one-off
            // request goes out.
            this.Cancel();
            PvPBattleOpponentAPI api = new PvPBattleOpponentAPI(session);
            // The success and failure callbacks are null-checked here, so callers of this method
            // may pass null for either.
            api.RegisterCallback((sender, opponent) =>
            {
                if (mIsDestroy)
                {
                    return;
                }
                if (success != null)
                {
                    success(opponent);
                }
            }, (sender, apiError) =>
            {
                if (mIsDestroy)
                {
                    return;
                }
                if (failure != null)
                {
                    failure(apiError);
                }
            });
            // The user id is sent in a single request with no polling, so the result comes only
            // through the callbacks registered above.
            api.SendWithUserUqId(userUqId);
        }

        public void SearchFriendList(ImmutableSessionModel session, Action<PvPBattleOpponentListModel> success, Action<APIError> failure)
        {
            if (mIsDestroy)
            {
                return;
            }
            this.Cancel();
            // Uses the given session, as the user-id search does, and sends one request with no
            // retry.
            PvPBattleFriendAPI api = new PvPBattleFriendAPI(session);
            api.RegisterCallback((sender, opponents) =>
            {
                if (mIsDestroy)
                {
                    return;
                }
                if (success != null)
                {
                    success(opponents);
                }
            }, (sender, apiError) =>
            {
                if (mIsDestroy)
                {
                    return;
                }
                if (failure != null)
                {
                    failure(apiError);
                }
            });
            api.Send();
        }

        public void SearchNear(string pvpGroup, Action<PvPBattleOpponentListModel> success, Action<APIError> failure)
        {
            if (mIsDestroy)
            {
                return;
            }
            this.Cancel();
            // The first nearby request therefore goes out with a null ticket; later rounds reuse
            // the ticket taken from the previous reply.
            this.Ticket = null;
            // Stored on the instance because the polling loop reads PvPGroup on every round rather
            // than taking it as a parameter.
            this.PvPGroup = pvpGroup;
            this.mSearchTask.StartCoroutine(this.StartNearFriendsPolling(success, failure));
        }

        /// <summary>
        /// PvP対戦相手検索
        /// </summary>
        /// <param name="session">対象ユーザーのセッション情報モデルを指定</param>
        /// <param name="ticket">マッチングチケット</param>
        /// <param name="deckNo">デッキ番号</param>
        /// <param name="season">シーズンID番号</param>
        /// <param name="date">生成日時</param>
        /// <param name="delay">初回の待機時間(ミリ秒)</param>
        /// <param name="success">成功時コールバック</param>
        /// <param name="failure">失敗時コールバック</param>
        public void SearchClassMatch(ImmutableSessionModel session, string ticket, int deckNo, string season, string date, int delay, Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            if (mIsDestroy)
            {
                return;
            }
            this.Cancel();
            // Seeds the ticket for the first class-match request; later rounds send whatever
            // ticket the previous reply returned.
            this.Ticket = ticket;
            this.mSearchTask.StartCoroutine(this.StartClassMatchOpponentPolling(session, deckNo, season, date, delay, success, failure));
        }

        public void SearchQuick(ImmutableSessionModel session, string ticket, int delay, ICardDeck deck, Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            if (mIsDestroy)
            {
                return;
            }
            this.Cancel();
            this.Ticket = ticket;
            // The deck object is passed through to every round of the quick-battle request.
            this.mSearchTask.StartCoroutine(this.StartQuickBattleOpponentPolling(session, delay, deck, success, failure));
        }

        public void SearchColosseum(ImmutableSessionModel session, string colosseumId, string ticket, int deckNo, int delay,  Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            if (mIsDestroy)
            {
                return;
            }
            this.Cancel();
            this.Ticket = ticket;
            this.mSearchTask.StartCoroutine(this.StartColosseumOpponentPolling(session, colosseumId, deckNo, delay, success, failure));
        }

        public void SearchCup(ImmutableSessionModel session, string cupId, string ticket, int deckNo, int delay, Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            if (mIsDestroy)
            {
                return;
            }
            this.Cancel();
            this.Ticket = ticket;
            this.mSearchTask.StartCoroutine(this.StartCupOpponentPolling(session, cupId, deckNo, delay, success, failure));
        }

        public void SearchBWMatch(ImmutableSessionModel session, string bwMatchId, string ticket, int deckNo, int delay, Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            if (mIsDestroy)
            {
                return;
            }
            this.Cancel();
            this.Ticket = ticket;
            this.mSearchTask.StartCoroutine(this.StartBWMatchOpponentPolling(session, bwMatchId, deckNo, delay, success, failure));
        }

        public void SearchCustomBattle(ImmutableSessionModel session, string customBattleId, string ticket, int deckNo, int delay, Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            if (mIsDestroy)
            {
                return;
            }
            this.Cancel();
            this.Ticket = ticket;
            this.mSearchTask.StartCoroutine(this.StartCustomBattleOpponentPolling(session, customBattleId, deckNo, delay, success, failure));
        }

        /// <summary>
        /// 開始要件でPvP対戦相手が存在する場合にコールバックが呼び出されるポーリングコルーチン
        /// </summary>
        /// <param name="success">開始要件が満たされた時のコールバック</param>
        /// <param name="failure">APIエラー時のコールバック</param>
        private IEnumerator StartNearFriendsPolling(Action<PvPBattleOpponentListModel> success, Action<APIError> failure)
        {
            // Example: the first request goes out after 0.5 seconds, and later rounds go out about
            // 4 seconds after the previous reply.
            int delay = START_INTERVAL;

            while (true)
            {
                // 待機
                yield return this.Wait(delay);
                delay = RETRY_INTERVAL; // ２回目以降のリトライ間隔

                PvPBattleOpponentListModel resultOpponentList = null;
                APIError resultAPIError = null;

                // API通信完了待機
                bool waiting = true;
                // Takes its session from UserManager.Instance, not from a parameter, unlike the
                // other polling searches.
                PvPBattleNearSearchAPI api = new PvPBattleNearSearchAPI(UserManager.Instance.Session);
                api.RegisterCallback((sender, opponents) =>
                {
                    waiting = false;
                    // An empty or null reply keeps the previous ticket, so the next round still
                    // has one to send.
                    this.Ticket = (opponents != null) ? opponents.Ticket : this.Ticket;
                    resultOpponentList = opponents;
                },
                (sender, apiError) =>
                {
                    waiting = false;
                    resultAPIError = apiError;
                });

                //ロケーション情報を合わせて送信
                LocationHelper location = new LocationHelper();
                // The location lookup runs on the same task as this loop. The request is sent only
                // from its success callback, so it carries the coordinates that were found.
                this.mSearchTask.StartCoroutine(location.RetrieveLocation(500f, (latitude, longitude) =>
                {
                    api.Send(this.Ticket, latitude, longitude, this.PvPGroup);
                }, (errorMessage) =>
                {
                    // A failed location lookup ends the wait too. It is reported as an APIError
                    // with LOCATION_INVALID status, so the loop stops through the failure path.
                    waiting = false;
                    resultAPIError = new APIError(APIStatus.LOCATION_INVALID, errorMessage, api);
                }));

                // Yields one frame at a time until one of the callbacks clears the flag. If
                // neither callback ever fires, this loop keeps waiting.
                while (waiting)
                {
                    yield return null;
                }

                // A non-null but empty list with no error starts another round, after
                // RETRY_INTERVAL. success and failure are called without a null check here, so
                // both must be non-null.
                if (resultOpponentList != null && resultOpponentList.Count > 0)
                {
                    success(resultOpponentList);
                    yield break;
                }
                else if (resultAPIError != null)
                {
                    failure(resultAPIError);
                    yield break;
                }
            }
        }

        /// <summary>
        /// 開始要件でPvP対戦相手が存在する場合にコールバックが呼び出されるポーリングコルーチン
        /// </summary>
        /// <param name="session">セッション</param>
        /// <param name="deckNo">デッキ番号</param>
        /// <param name="season">シーズンID番号</param>
        /// <param name="date">生成日時</param>
        /// <param name="success">開始要件が満たされた時のコールバック</param>
        /// <param name="failure">クラスマッチで開始要件が満たされていない場合や存在しない場合のコールバック</param>
        private IEnumerator StartClassMatchOpponentPolling(ImmutableSessionModel session, int deckNo, string season, string date, int delay, Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            // delay comes from the caller only for the first round. Example: with 1000 the first
            // request waits 1 second, then each retry waits 3 seconds.
            while (true)
            {
                // 待機
                yield return this.Wait(delay);
                delay = RETRY_CLASS_MATCH_INTERVAL; // ２回目以降のリトライ間隔
                PvPBattleOpponentModel resultOpponent = null;
                APIError resultAPIError = null;

                // API通信完了待機
                bool waiting = true;
                PvPBattleClassMatchAPI api = new PvPBattleClassMatchAPI(session);
                // This callback also hands back the next ticket. It is stored even when no
                // opponent was found, so the next round continues with the server's ticket.
                api.RegisterCallback((sender, opponent, newTicket) =>
                {
                    waiting = false;
                    this.Ticket = newTicket;
                    resultOpponent = opponent;
                },
                (sender, apiError) =>
                {
                    waiting = false;
                    resultAPIError = apiError;
                });

                // Reads this.Ticket at send time, so the first round uses the caller's ticket and
                // later rounds use the one from the last reply.
                api.Send(this.Ticket, deckNo, season, date);

                while (waiting)
                {
                    yield return null;
                }

                // A reply with neither an opponent nor an error falls through, and the loop waits
                // RETRY_CLASS_MATCH_INTERVAL before asking again.
                if (resultOpponent != null)
                {
                    success(resultOpponent);
                    yield break;
                }
                else if (resultAPIError != null)
                {
                    failure(resultAPIError);
                    yield break;
                }
            }
        }

        /// <summary>
        /// Same round structure as the class-match loop, but it retries every RETRY_INTERVAL and
        /// sends the ticket together with the deck instead of a deck number.
        /// </summary>
        private IEnumerator StartQuickBattleOpponentPolling(ImmutableSessionModel session, int delay, ICardDeck deck, Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            while (true)
            {
                // 待機
                yield return this.Wait(delay);
                delay = RETRY_INTERVAL; // ２回目以降のリトライ間隔
                PvPBattleOpponentModel resultOpponent = null;
                APIError resultAPIError = null;

                // API通信完了待機
                bool waiting = true;
                PvPBattleQuickSearchAPI api = new PvPBattleQuickSearchAPI(session);
                api.RegisterCallback((sender, opponent, newTicket) =>
                {
                    waiting = false;
                    // Overwritten on every reply, so after the loop ends Ticket holds the last
                    // ticket the server returned, ready for LeaveTicket.
                    this.Ticket = newTicket;
                    resultOpponent = opponent;
                },
                (sender, apiError) =>
                {
                    waiting = false;
                    resultAPIError = apiError;
                });
                // No opponent and no error means nothing was matched yet; the loop repeats after 4
                // seconds with the updated ticket.
                api.Send(this.Ticket, deck);

                while (waiting)
                {
                    yield return null;
                }

                if (resultOpponent != null)
                {
                    success(resultOpponent);
                    yield break;
                }
                else if (resultAPIError != null)
                {
                    failure(resultAPIError);
                    yield break;
                }
            }
        }

        /// <summary>
        /// Sends the colosseum id, ticket and deck number each round. It stops on the first reply
        /// that has an opponent or an error.
        /// </summary>
        private IEnumerator StartColosseumOpponentPolling(ImmutableSessionModel session, string colosssumId, int deckNo, int delay,  Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            while (true)
            {
                // 待機
                yield return this.Wait(delay);
                delay = RETRY_INTERVAL; // ２回目以降のリトライ間隔
                PvPBattleOpponentModel resultOpponent = null;
                APIError resultAPIError = null;

                // API通信完了待機
                bool waiting = true;
                PvPBattleColosseumAPI api = new PvPBattleColosseumAPI(session);
                api.RegisterCallback((sender, opponent, newTicket) =>
                {
                    waiting = false;
                    this.Ticket = newTicket;
                    resultOpponent = opponent;
                },
                (sender, apiError) =>
                {
                    waiting = false;
                    resultAPIError = apiError;
                });

                // The colosseum id stays fixed across rounds, while the ticket argument changes
                // with each reply.
                api.Send(colosssumId, this.Ticket, deckNo);

                while (waiting)
                {
                    yield return null;
                }

                if (resultOpponent != null)
                {
                    success(resultOpponent);
                    yield break;
                }
                else if (resultAPIError != null)
                {
                    failure(resultAPIError);
                    yield break;
                }
            }
        }

        /// <summary>
        /// Cup variant of the same loop. The cup id and deck number are fixed, and the ticket is
        /// refreshed after every reply.
        /// </summary>
        private IEnumerator StartCupOpponentPolling(ImmutableSessionModel session, string cupId, int deckNo, int delay, Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            while (true)
            {
                // 待機
                yield return this.Wait(delay);
                delay = RETRY_INTERVAL; // ２回目以降のリトライ間隔
                PvPBattleOpponentModel resultOpponent = null;
                APIError resultAPIError = null;

                // API通信完了待機
                bool waiting = true;
                PvPBattleCupAPI api = new PvPBattleCupAPI(session);
                api.RegisterCallback((sender, opponent, newTicket) =>
                {
                    waiting = false;
                    this.Ticket = newTicket;
                    resultOpponent = opponent;
                },
                (sender, apiError) =>
                {
                    waiting = false;
                    resultAPIError = apiError;
                });

                api.Send(cupId, this.Ticket, deckNo);

                while (waiting)
                {
                    yield return null;
                }

                if (resultOpponent != null)
                {
                    success(resultOpponent);
                    yield break;
                }
                else if (resultAPIError != null)
                {
                    failure(resultAPIError);
                    yield break;
                }
            }
        }

        /// <summary>
        /// Same structure as the colosseum loop, keyed by the BW match id given to SearchBWMatch.
        /// </summary>
        private IEnumerator StartBWMatchOpponentPolling(ImmutableSessionModel session, string bwMatch, int deckNo, int delay, Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            while (true)
            {
                // 待機
                yield return this.Wait(delay);
                delay = RETRY_INTERVAL; // ２回目以降のリトライ間隔
                PvPBattleOpponentModel resultOpponent = null;
                APIError resultAPIError = null;

                // API通信完了待機
                bool waiting = true;
                PvPBattleBWMatchAPI api = new PvPBattleBWMatchAPI(session);
                api.RegisterCallback((sender, opponent, newTicket) =>
                {
                    waiting = false;
                    this.Ticket = newTicket;
                    resultOpponent = opponent;
                },
                (sender, apiError) =>
                {
                    waiting = false;
                    resultAPIError = apiError;
                });

                api.Send(bwMatch, this.Ticket, deckNo);

                while (waiting)
                {
                    yield return null;
                }

                if (resultOpponent != null)
                {
                    success(resultOpponent);
                    yield break;
                }
                else if (resultAPIError != null)
                {
                    failure(resultAPIError);
                    yield break;
                }
            }
        }

        /// <summary>
        /// Same structure, keyed by the custom battle id. Only the first wait uses the caller's
        /// delay; every later one is 4 seconds.
        /// </summary>
        private IEnumerator StartCustomBattleOpponentPolling(ImmutableSessionModel session, string customBattleId, int deckNo, int delay, Action<PvPBattleOpponentModel> success, Action<APIError> failure)
        {
            while (true)
            {
                // 待機
                yield return this.Wait(delay);
                delay = RETRY_INTERVAL; // ２回目以降のリトライ間隔
                PvPBattleOpponentModel resultOpponent = null;
                APIError resultAPIError = null;

                // API通信完了待機
                bool waiting = true;
                PvPBattleCustomBattleAPI api = new PvPBattleCustomBattleAPI(session);
                api.RegisterCallback((sender, opponent, newTicket) =>
                {
                    waiting = false;
                    this.Ticket = newTicket;
                    resultOpponent = opponent;
                },
                (sender, apiError) =>
                {
                    waiting = false;
                    resultAPIError = apiError;
                });

                api.Send(customBattleId, this.Ticket, deckNo);

                while (waiting)
                {
                    yield return null;
                }

                if (resultOpponent != null)
                {
                    success(resultOpponent);
                    yield break;
                }
                else if (resultAPIError != null)
                {
                    failure(resultAPIError);
                    yield break;
                }
            }
        }

        /// <summary>
        /// ミリ秒指定の待機
        /// </summary>
        private WaitForSeconds Wait(int milliSec)
        {
            // Dividing by 1000f keeps the fraction: 500 becomes 0.5 seconds, whereas integer
            // division would give 0. WaitForSeconds follows Unity's scaled time.
            return new WaitForSeconds(milliSec / 1000f);
        }
    }
}
