/*
 * Cut contract: Setup takes the gacha result, best rarity text, GachaMachineMain, cut GameObject
 * and completion callback; Ready, Appear, Update with delta time and Destroy follow.
 */
using System;
using UnityEngine;
using EvdeMex.App.ReversiD.Main.Models;

public interface IGachaMachineCut
{
    void Setup(ImmutableGachaResultModel result, string bestRarityString, GachaMachineMain gachaMachineMain, GameObject cut, Action completeCallback);
    void Ready();
    void Update(float deltaTime);
    void Destroy();
    void Appear();
}
