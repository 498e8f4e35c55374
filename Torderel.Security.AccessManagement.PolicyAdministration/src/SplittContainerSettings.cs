/*
 * Holds two splitter distances for persistence. Every property set marks the object dirty, and the
 * dirty flag is left out of XML serialization.
 */
using System.Xml.Serialization;
using Torderel.Framework.SettingsModel;

namespace Torderel.Security.AccessManagement.PolicyAdministration
{
	public class SplittContainerSettings : ISettings
	{
		public SplittContainerSettings()
		{

		}

	    private int distanceSplitContainer1;
		public int DistanceSplitContainer1
		{
			get
			{
				return this.distanceSplitContainer1;
			}
			set
			{
			    this.distanceSplitContainer1 = value;
                // Set even when the value is unchanged, so XML deserialization assigning these
                // properties also marks the object dirty.
                this.IsDirty = true;
			}
		}

		private int distanceSplitContainer2;
		public int DistanceSplitContainer2
		{
			get
			{
				return this.distanceSplitContainer2;
			}
			set
			{
			    this.distanceSplitContainer2 = value;
                this.IsDirty = true;
            }
		}

		#region ISettings Members

		[XmlIgnore]
		public bool IsDirty { get; set; }

		public void PrepareSaving()
		{
		}

		#endregion
	}
}
