/*
 * BowserButtonHandler notifies it whenever a button is registered or queued for unregistration.
 */
namespace Bowser.Legacy
{
	public interface IBowserButtonRegistrationListener
	{
		void OnButtonRegistered(BowserButtonData buttonData);
		void OnButtonUnregistered(BowserButtonData buttonData);
	}
}
