/*
 * Declares one Rotate hook for count-down views; it takes no arguments and returns nothing.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    internal interface ICountDownBehaviour
    {
        void Rotate();
    }
}
