/*
 * Thumbnail contract for game pieces. A piece can be set up from an asset and character id, or
 * from an asset, tribe and material. It can then be synced, hidden, or sent back as a coroutine in
 * a chosen SubstanceMode.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using EvdeMex.App.ReversiD.Cache;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    /// <summary>
    /// DEFAULT, NORMAL and READY4C take the values after CAMERAZOOM (2, 3 and 4), so each stays
    /// distinct from the first two.
    /// </summary>
    public enum SubstanceMode
    {
        WITHOUT_CAMERAZOOM,
        CAMERAZOOM,
		// The names the views and presentations use as well.
		DEFAULT,
		NORMAL,
		READY4C,
	}

    public interface IGamePieceThumbnail
    {
        GameObject gameObject { get; }

        bool IsHidden { get; }

        void Reset();
        void SetParent( Transform t );
        /// <summary>
        /// The two Initialize overloads share a name but take different inputs: a character unique
        /// id and owner flag, or a tribe and material.
        /// </summary>
        void Initialize( string assetId, string charaUqId, bool isPlayersPiece );
        void Initialize( string assetId, Tribe tribe, Material mat );
        void Sync( bool isInit );
        void Hide();
        IEnumerator Back( SubstanceMode mode );
        void SetTexture( Texture2D tex, Tribe tribe );

        void Destroy();
    }
}
