/*
 * Runs a gold-currency gacha draw inside the shared AbstractGachaViewController flow. Its only
 * real behaviour is RetrieveGacha, which sends GachaGoldAPI with the stored gacha and draw count
 * and forwards the outcome to the base class's success and failure handlers.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class GoldViewController : AbstractGachaViewController
	{
		public GoldViewController(pumpkin.display.DisplayObjectContainer container, ImmutableGachaModel gacha, int times, System.Action<APIError> errorCallback) : base (container, gacha, times, errorCallback)
		{
		this.Content = global::Content.GACHA_GOLD;
		}

		public override void Appear (bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected override void RetrieveGacha()
		{
			// Lock操作
			MainScene.Instance.Lock(true);
			GachaGoldAPI api = new GachaGoldAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, result) =>
			{
				this.OnGachaSuccess(result);
			}, (sender, apiError) =>
			{
				MainScene.Instance.Unlock();
				this.OnGachaFailure(apiError);
			});
			// The gacha and draw count sent here are the values the constructor passed to the base
			// class.
			api.Send(this.mGacha, this.mTimes);
		}
	}
}
