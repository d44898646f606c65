/*
 * Callback contract for updating messages and starting a login.
 */
namespace syvinor
{
    public interface IUpdateMessageCallback
    {
        void UpdateMessage();
		void DoLogin();
    }
}
