/*
 * Fetches a value of type T either from the shared APICacheTable entry under mAPIKey or from the
 * server. Retrieve(success, failure) stores both callbacks and asks Required() whether the entry
 * is missing or stale. It then either answers at once with the cached object or calls the
 * subclass's abstract Retrieve(), which must end in Success or Fail. Success stores freshly
 * fetched data and Fail clears the entry; both invoke the matching callback and then Destroy()
 * releases the callbacks. Subclasses set mAPIKey and mCacheInterval, in milliseconds, in their
 * constructor.
 */
using System;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Caches
{
    public abstract class APICache<T>
    {
        protected string mAPIKey;
        protected double mCacheInterval;
        protected Action<T> mSuccessCallback;
        protected Action<APIError> mFailureCallback;

        public APICache() { }

        /// <summary>
        /// インスタンスの開放：継承する場合はbase.Destroy()をコールしてください
        /// </summary>
        public virtual void Destroy()
        {
            mFailureCallback = null;
            mSuccessCallback = null;
        }

        public void Retrieve(Action<T> successCallback, Action<APIError> failureCallback)
        {
            mSuccessCallback = successCallback;
            mFailureCallback = failureCallback;

            if (!Required())
            {
                // The cached object is cast to T, and newRetrieved is false, so the entry is not
                // rewritten and its stored time is not renewed.
                Success((T)CachedData, false);
                return;
            }

            // On a miss, the subclass must eventually call Success or Fail, or the callbacks are
            // never invoked.
            Retrieve();
        }

        public void Clear()
        {
            APICacheTable.Unset(mAPIKey);
        }

        public override string ToString()
        {
            return "[ " + mAPIKey + " ]";
        }

        protected abstract void Retrieve();

        protected bool HasCache
        {
            get
            {
                return (CachedData == null) ? false : true;
            }
        }

        protected object CachedData
        {
            get
            {
                var cachedData = APICacheTable.CachedData(mAPIKey);
                return cachedData;
            }
        }

        protected bool ExpiredCache
        {
            get
            {
                if (!HasCache) return true;

                // The stored time comes from the table; a missing entry has already returned true
                // above.
                return IsExpired(APICacheTable.CachedTime(mAPIKey));
            }
        }

        protected virtual bool Required()
        {
            return (!HasCache || ExpiredCache);
        }

        protected virtual void Success(T data, bool newRetrieved = true)
        {
            if (newRetrieved)
            {
                // Only fresh data is stored, stamped with APIClock's LastServerTime rather than
                // Now.
                APICacheTable.Set(mAPIKey, APIClock.Instance.LastServerTime, data);
            }

            if (mSuccessCallback != null) mSuccessCallback(data);

            Destroy();
        }

        protected virtual void Fail(APIError apiError)
        {
            // Clearing on failure makes the next Retrieve go to the server instead of reusing the
            // old entry.
            Clear();

            if (mFailureCallback != null) mFailureCallback(apiError);
            Destroy();
        }

        /// <summary>
        /// Expired when the elapsed time exceeds mCacheInterval, or when the stored time and now
        /// fall on different local dates.
        /// </summary>
        protected bool IsExpired(double time)
        {
            var via = ViaTime(time);
            var isExpired = (via > mCacheInterval);

            if (!isExpired)
            {
                // Example: with a 5-minute interval, data stored at 23:58 and checked at 00:01 is
                // within the interval but expires because the date changed.
                isExpired = !EvdeMex.App.ReversiD.Utils.DateTimeUtils.IsSameLocalDate(time, APIClock.Instance.Now);
            }

            return isExpired;
        }

        protected double ViaTime(double time)
        {
            var now = APIClock.Instance.Now;
            return now - time;
        }
    }
}
