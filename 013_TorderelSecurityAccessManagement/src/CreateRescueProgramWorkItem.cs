/*
 * Creates the rescue (emergency) program that the main tab offers; the offer needs an emergency
 * version in the identity management's settings, which the example's IAM server has not.
 */
using System;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow
{
    public sealed class CreateRescueProgramWorkItem : WorkItem
    {
        protected override void OnRunStarted()
        {
            throw new NotSupportedException();
        }
    }
}
