/*
 * Declares a parameterless, void callback type used to signal that an image has loaded.
 * Subscribers receive no image or status, only the call itself.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.tweener;
using pumpkin.utils;
using MessagePack;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public delegate void DelegateOnLoadedImage();
}
