/*
 * Always returns a new Android service, whatever platform the app runs on.
 */
namespace  EvdeMex.App.ReversiD.Services
{

public static class PushNotificationService
{
	public static IPushNotificationService Create()
	{
		IPushNotificationService service = null;
		service = new PushNotificationServiceAndroid();

		return service;
	}
}

}
