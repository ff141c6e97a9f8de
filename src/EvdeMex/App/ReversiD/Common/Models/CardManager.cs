/*
 * Owns the single shared CardMasterModel and keeps it in step with
 * StaticData.Instance.CardAssetLastModified. RetrieveMaster first tries the local CardMasterCache
 * when nothing is loaded and the cache timestamp matches. It then calls GetCardDataAPI if the
 * master is still empty or its timestamp differs, and saves the response to the cache. The
 * callback gets null on success or the APIError on failure.
 */
using UnityEngine;
using System;

using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Common.Models {
    public sealed class CardManager : AppModel {

        #region Singleton

        static CardManager mInstance;

        CardManager () {
            // Starts with an empty master: a null node makes the model skip parsing, so
            // IsRetrieved stays false until RetrieveMaster loads data.
            Master = new CardMasterModel ( null );
        }

        public static CardManager Instance {
            get {
                if ( mInstance == null ) {
                    mInstance = new CardManager ();
                }
                return mInstance;
            }
        }

        #endregion


        #region プロパティ

        public CardMasterModel Master { get; private set; }

        #endregion 

        #region メソッド

        public void RetrieveMaster (Action<APIError> retrieveCallback) {
            if ( !Master.IsRetrieved && !ExpiredCardAsset ( CardMasterCache.GetLastModified () ) ) {
                RestoreCardMaster ();
            }

            // Checked again after the restore, so a missing cache, or cached data with no cards,
            // still leads to a download.
            if ( !Master.IsRetrieved || ExpiredCardAsset ( Master.LastModified ) ) {
                var api = new GetCardDataAPI ();
                api.RegisterCallback (
                    ( sender, master ) => {
                        Master = master;
                        CardMasterCache.Save ( api.ResponseText, Master.LastModified );
                        retrieveCallback ( null );
                    },
                    ( sender, apiError ) => { retrieveCallback(apiError); }
                );
                api.Send ();
            } else {
                retrieveCallback ( null );
            }

        }



        void RestoreCardMaster () {
            CardMasterCache.Restore ();
            var response = CardMasterCache.Get ();
            // With no cached response, the current empty master is kept.
            if ( response == null ) {
                return;
            }
            Master = new CardMasterModel ( response );

        }

        /// <summary>
        /// Any difference counts as expired, whether older or newer, using exact double comparison.
        /// </summary>
        bool ExpiredCardAsset ( double lastModified ) {
            return StaticData.Instance.CardAssetLastModified != lastModified;
        }
		
        #endregion

    }
}
