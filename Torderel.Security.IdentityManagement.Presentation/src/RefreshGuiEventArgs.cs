/*
 * Event data carrying one property name, set once in the constructor.
 */
using System;

namespace Torderel.Security.IdentityManagement.Presentation
{
	public class RefreshGuiEventArgs : EventArgs
	{
		public RefreshGuiEventArgs(string propertyName)
		{
			PropertyName = propertyName;
		}

		public virtual string PropertyName { get; }
	}
}
