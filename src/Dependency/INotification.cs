/*
 * Contract for subscribing to a topic and posting titled notification messages.
 */
namespace TorsaNor.Dependency
{
    public interface INotification
    {
        string Subscribe(string topic);

        void CreateNotification(string title, string message);
    }
}
