/*
 * Sends the event-coin gacha draw request for the base gacha screen and keeps the scene locked
 * while the request is pending.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
  public class EventCoinGachaViewController : AbstractGachaViewController
  {
    public EventCoinGachaViewController(DisplayObjectContainer container, ImmutableGachaModel gacha, int times, Action<APIError> errorCallback)
      : base(container, gacha, times, errorCallback)
    {
      Content = Content.GACHA_EVENTCOIN;
    }

    protected override void RetrieveGacha()
    {
      // The scene is locked before sending. The failure path unlocks it here, while OnGachaSuccess
      // unlocks only after preloading.
      MainScene.Instance.Lock(true);
      var api = new GachaEventCoinAPI(UserManager.Instance.Session);
      api.RegisterCallback((sender, result) => {
        OnGachaSuccess(result);
      }, (sender, apiError) => {
        MainScene.Instance.Unlock();
        OnGachaFailure(apiError);
      });
      api.Send(mGacha, mTimes);
    }
  }
}
