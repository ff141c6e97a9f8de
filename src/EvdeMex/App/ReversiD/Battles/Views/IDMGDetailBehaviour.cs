/*
 * Damage-detail view contract: a coroutine that shows the details, a reset, a total delay value
 * and a screen position for each player type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    internal interface IDMGDetailBehaviour
    {
        float TotalDMGDelay { get; }

        IEnumerator ShowBehaviour();
        void Reset();

        Vector2 GetLocation( PlayerType type );
    }
}
