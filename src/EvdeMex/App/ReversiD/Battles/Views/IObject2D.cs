/*
 * Exposes a 2D position that implementing objects let callers read and write.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public interface IObject2D
    {
        Vector2 Location { get; set; }
    }
}
