/*
 * The result of an operation: its category and, for a failure, the message id and text.
 */
namespace Torderel.Security.AccessManagement.DataContracts
{
    public class OperationResult
    {
        public OperationResult()
        {
        }

        public OperationResult(ResultCategoryTypes resultCategory, string messageId, string messageText)
        {
            ResultCategory = resultCategory;
            MessageId = messageId;
            MessageText = messageText;
        }

        public ResultCategoryTypes ResultCategory { get; set; }

        public string MessageId { get; private set; }

        public string MessageText { get; set; }
    }
}
