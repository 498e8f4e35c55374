/*
 * What the IAM server is to do with a base identity beyond saving it: nothing, or move it to a split
 * identity or undo that.
 */
namespace Torderel.Security.IdentityManagement.DataContracts
{
    public enum TorderelProviderInstruction
    {
        None,
        MoveSplit,
        UndoSplit
    }
}
