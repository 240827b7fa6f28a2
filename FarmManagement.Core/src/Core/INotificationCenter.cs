/*
 * Contract for showing alerts and transient messages that are either short or long.
 */
namespace FarmManagement.Core;

public interface INotificationCenter
{
    Task Alert(string message);

    void Message(string message, MessageDuration duration = MessageDuration.Short);
}

public enum MessageDuration
{
    Short,
    Long
}
