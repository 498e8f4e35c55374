/*
 * The category of an operation's result.
 */
namespace Torderel.Security.AccessManagement.DataContracts
{
    public enum ResultCategoryTypes
    {
        Failure,
        Success,
        Warning,
        OperationSucceded = Success,
        SuccessWithUserMessage = Success
    }
}
