/*
 * Adds no behaviour to the base, so Register only stores the callbacks.
 */
namespace EvdeMex.App.ReversiD.Services
{

public class PushNotificationServiceEditor : AbstractPushNotificationService
{
	//============================================================
	// ctor
	
	public PushNotificationServiceEditor()
	{
	}
}

}
