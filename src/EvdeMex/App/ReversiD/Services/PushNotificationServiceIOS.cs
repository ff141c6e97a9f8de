/*
 * Adds no behaviour to the base, so Register only stores the callbacks.
 */
namespace EvdeMex.App.ReversiD.Services
{

public class PushNotificationServiceIOS  : AbstractPushNotificationService
{
	//============================================================
	// ctor
	
	public PushNotificationServiceIOS()
	{
	}
}

}
