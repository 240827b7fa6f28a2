/*
 * Contract for confirmations, notifications, yes/no questions and creating awaitable popups.
 */
using System.Diagnostics.CodeAnalysis;

namespace FarmManagement.Core;

public interface IPopupHandler
{
    Task<bool> Confirm(string title, string message);

    /// <summary>
    /// The attribute stops trimming from removing T's public constructors and methods, so
    /// implementations can build T by reflection.
    /// </summary>
    T CreatePopup<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors | DynamicallyAccessedMemberTypes.PublicMethods)] T>() where T : IAwaitablePopupPage;

    Task Notify(string title, string message);

    Task<bool> QuestionPopup(string question);
}
