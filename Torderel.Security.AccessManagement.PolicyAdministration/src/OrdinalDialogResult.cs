/*
 * Carries a dialog's outcome as an immutable object: the constructor stores the effect and both
 * parameter collections, and get-only properties return them.
 */
using System.Collections.ObjectModel;
using Torderel.Framework.Security.Authorization;
using Torderel.Security.AccessManagement.DataContracts;

namespace Torderel.Security.AccessManagement.PolicyAdministration
{
	public sealed class OrdinalDialogResult
	{
		public OrdinalDialogResult(Effect effect, Collection<ResourceParameterValue> oldResourceParameterValues,
			Collection<ResourceParameterValue> newResourceParameterValues)
		{
			Effect = effect;
			// Stores the caller's collection references, so later changes to them show through
			// these properties.
			OldResourceParameterValues = oldResourceParameterValues;
			NewResourceParameterValues = newResourceParameterValues;
		}
		public Effect Effect { get; }
		public Collection<ResourceParameterValue> OldResourceParameterValues { get; }
		public Collection<ResourceParameterValue> NewResourceParameterValues { get; }
	}
}
