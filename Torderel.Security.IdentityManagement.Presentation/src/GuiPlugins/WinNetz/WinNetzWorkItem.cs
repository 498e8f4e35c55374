/*
 * Acts as the Windows network plug-in work item: it decides whether new accounts may be added,
 * answers Exchange version queries through an event subscription, and fills default values into
 * newly created identities. Container names come from one of two paths, chosen by the
 * NewWindowsProvider setting: a direct LDAP subtree search, or calls on the Windows identity
 * provider. Each lookup result is cached in a field on first use. The container list, the default
 * users container and the universal group name feed both CreateBaseIdentity and the view state
 * that IdentityGuiSmartPartInstance prepares.
 */
using Torderel.Arbeitsplatz.Core.Interface;
using Torderel.Arbeitsplatz.Presentation.Common;
using Torderel.Framework.Collections;
using Torderel.Framework.EventModel;
using Torderel.Framework.MicroKernel;
using Torderel.Framework.Security.IdentityManagement;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.Windows.Controls.ComplexControls;
using Torderel.Framework.Windows.Controls.ExtendedControls;
using Torderel.Framework.Windows.Controls.Interface;
using Torderel.Security.Iam.InternalContracts;
using Torderel.Security.IdentityManagement.ClientInterfaces;
using Torderel.Security.IdentityManagement.ClientInterfaces.GuiPlugIn;
using Torderel.Security.IdentityManagement.DataContracts;
using Torderel.Security.IdentityManagement.DataContracts.Enumerations;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider;
using Torderel.Security.IdentityManagement.WindowsIdentityProvider.Common;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Torderel.Security.IdentityManagement.Presentation.GuiPlugins.WinNetz
{
  [IdentityProviderGui(ProviderType.WINDOWSNETWORK)]
  public sealed class WinNetzWorkItem : GuiPlugInWorkItem
  {
    /// <summary>
    /// Lazy caches: null means the matching lookup has not produced a result yet, and once a cache
    /// is set it is reused for the life of this work item.
    /// </summary>
    private IEnumerable<string> defaultUsersContainer;
    private IEnumerable<string> allContainers;
    /// <summary>
    /// Null or empty means not fetched yet, so an empty answer from the manager is requested again
    /// on every read.
    /// </summary>
    private string groupNameUniversal;
    private string groupNameUniversalUnchecked;
    private IEnumerable<string> containerList;
    private IWindowsIdentityProvider windowsIdentityProvider;

    public WinNetzWorkItem()
    {
      // The Any check stops the container column from being added a second time, so the identity
      // list shows it only once.
      if (!this.ShowBaseIdentityListArguments.AdditionalBaseIdentityAttributes.Any<IdentityColumn>(a => a.AttributeName == "container"))
        this.ShowBaseIdentityListArguments.AdditionalBaseIdentityAttributes.Add(new IdentityColumn(this.ProviderInfo, "container")
        {
          Alias = "Container"
        });
    }

    [ServiceDependency]
    public IInternalIdentityManager IdentityManager { get; set; }

    private IWindowsIdentityProvider WindowsIdentityProvider
    {
      get
      {
        // The provider instance is fetched on first access and then reused, so GetInstance runs at
        // most once per work item.
        if (this.windowsIdentityProvider == null)
          this.windowsIdentityProvider = Torderel.Security.IdentityManagement.WindowsIdentityProvider.WindowsIdentityProvider.GetInstance();
        return this.windowsIdentityProvider;
      }
    }

    public override string IdentityGuiSmartPartTypeCatalogKey
    {
      get
      {
        return "Torderel.Security.IdentityManagement.Presentation.WinNetzView";
      }
    }

    public override bool CanAddNew(BaseIdentity baseIdentity)
    {
      // When the settings mark Active Directory as read-only, adding is always refused, whatever
      // the base class would allow.
      return !this.IdentityManager.Settings.AdReadOnly && base.CanAddNew(baseIdentity);
    }

    protected override void OnRunStarted()
    {
      base.OnRunStarted();
      this.ShowBaseIdentityListArguments.WindowTitle = Resource.DisplayWindowsTitleAd;
      this.WizardLayout.InfoText = Resource.DisplayTextAd;

    }

    /// <summary>
    /// Writes into Data2 whether the Exchange version named in Data1 can be used; the caller reads
    /// Data2 after the event is raised.
    /// </summary>
    [EventSubscription("Torderel.Security.IdentityManagement.CheckSelectedExchangeServerVersion")]
    public void CheckSelectedExchangeServerVersion(object sender, ExtendedDataEventArgs<string, bool> args)
    {
      switch (args.Data1)
      {
        case "Exch2003":
          args.Data2 = true;
          break;
        case "Exch2007":
          // For 2007, availability depends on whether Utils reports a service connection point.
          args.Data2 = Utils.ServiceConnectionPointAvailable;
          break;
        case "Exch2010":
        case "Exch2013":
          // For 2010 and 2013, availability needs an installed PowerShell version above NONE; with
          // none installed the answer is false.
          if (Utils.InstalledPowerShellVersion <= PowerShellVersion.NONE)
          {
            args.Data2 = false;
            break;
          }
          args.Data2 = true;
          break;
        // Exchange 2000 and any unrecognised key are both reported as unavailable.
        case "Exch2000":
          args.Data2 = false;
          break;
        default:
          args.Data2 = false;
          break;
      }
    }

    public override BaseIdentity CreateBaseIdentity(TorderelIdentity torderelIdentity, IdentityProviderInfo providerInfo)
    {
      BaseIdentity baseIdentity = base.CreateBaseIdentity(torderelIdentity, providerInfo);
      // A temporary controller is added to Items only so its setters can apply new-account
      // defaults (password change required, no mailbox, group, container, state) to the new base
      // identity.
      WinNetzController winNetzController = (WinNetzController)this.Items.AddNew(typeof(WinNetzController), "CreateBaseIdentity");
      winNetzController.InputEnabled = true;
      winNetzController.ProviderInfo = providerInfo;
      winNetzController.BaseIdentity = baseIdentity;
      winNetzController.UserMustChangePassword = true;
      winNetzController.MailBoxChecked = false;
      // The universal group is written to groupsToAdd only when it is known and not already
      // assigned, so the same group is never queued twice.
      if (!string.IsNullOrEmpty(this.GroupNameUniversal) && !winNetzController.AssignedGroupsToAdd.Contains(this.GroupNameUniversal))
        winNetzController.BaseIdentity.SetAttribute(providerInfo, "groupsToAdd", this.GroupNameUniversal);
      winNetzController.ParentContainerName = this.GetDefaultParentContainer();
      winNetzController.IdentityState = true;
      // The controller is removed once the defaults are applied, so it does not stay in the work
      // item; only the base identity is returned.
      this.Items.Remove(winNetzController);
      return baseIdentity;
    }

    /// <summary>
    /// Picks the parent container in priority order: the configured additional container, then the
    /// first listed container containing the first fixed marker, then the second marker, then the
    /// first default users container. If all of these are blank, it uses the only container when
    /// exactly one exists.
    /// </summary>
    private string GetDefaultParentContainer()
    {
      string additionalParentContainer = this.IdentityManager.Settings.AdditionalParentContainer;
      if (!string.IsNullOrWhiteSpace(additionalParentContainer))
        return additionalParentContainer;
      List<string> list = this.GetContainerList().ToList<string>();
      string vendorOuContainer = list.FirstOrDefault<string>(entry => entry.Contains("DATEVOU"));
      if (!string.IsNullOrWhiteSpace(vendorOuContainer))
        return vendorOuContainer;
      string kanzleiOuContainer= list.FirstOrDefault<string>(entry => entry.Contains("KanzleiOU"));
      if (!string.IsNullOrWhiteSpace(kanzleiOuContainer))
        return kanzleiOuContainer;
      string defaultContainer = this.GetDefaultUsersContainerFromProviderInfo().FirstOrDefault<string>();
      if (!string.IsNullOrWhiteSpace(defaultContainer))
        return defaultContainer;
      // With zero or several containers, defaultContainer keeps whatever blank value it already
      // had, so the result is null or whitespace.
      if (list.Count<string>() == 1)
        defaultContainer = list.FirstOrDefault<string>();
      return defaultContainer;
    }

    public override IdentityGuiPlugInView IdentityGuiSmartPartInstance
    {
      get
      {
        // The values are stored in State before the base getter builds the view, so the view can
        // read them. The first read here triggers the directory lookups.
        this.State["ParentContainerList"] = this.GetContainerList();
        this.State["GroupNameUniversal"] = this.GroupNameUniversal;
        this.State["GroupNameUniversalUnchecked"] = this.GroupNameUniversalUnchecked;
        return base.IdentityGuiSmartPartInstance;
      }
    }

  /// <summary>
  /// Returns every organizational unit, cached after a successful lookup. The old path searches the
  /// whole subtree under the current domain. The new path asks the provider for its organisation
  /// units.
  /// </summary>
  private System.Collections.Generic.IEnumerable<string> GetAllContainers()
  {
    System.Collections.Generic.List<string> containers;
    if (this.allContainers != null)
      return this.allContainers;
    if (!this.IdentityManager.Settings.NewWindowsProvider)
    {
      containers = new System.Collections.Generic.List<string>();
      try
      {
        using (DirectoryEntry root = new DirectoryEntry())
        {
          using (System.DirectoryServices.DirectorySearcher directorySearcher = new System.DirectoryServices.DirectorySearcher(root)
          {
            Filter = "(objectClass=organizationalUnit)",
            SearchScope = System.DirectoryServices.SearchScope.Subtree
          })
          {
            directorySearcher.PropertiesToLoad.Add("displayName");
            using (System.DirectoryServices.SearchResultCollection searchResults = directorySearcher.FindAll())
            {
              foreach (System.DirectoryServices.SearchResult searchResult in searchResults)
              {
                string path = searchResult.Path;
                if (path.StartsWith("LDAP://", System.StringComparison.OrdinalIgnoreCase))
                  path = path.Substring(7);
                containers.Add(path);
              }
            }
          }
        }
      }
      catch (System.ArgumentException ex)
      {
        // The exception text is shown only when the AdExceptions environment variable exists;
        // otherwise the error is swallowed.
        if (System.Environment.GetEnvironmentVariable("AdExceptions") != null)
          System.Windows.Forms.MessageBox.Show(ex.ToString());
        // Whatever was collected before the failure is returned without being cached, so the next
        // call searches again.
        return containers;
      }
      catch (COMException ex)
      {
        if (System.Environment.GetEnvironmentVariable("AdExceptions") != null)
          System.Windows.Forms.MessageBox.Show(ex.ToString());
        return containers;
      }
    }
    else
    {
      IAdIdentityProvider provider = (IAdIdentityProvider)this.WindowsIdentityProvider;
      ResponseObjects<string> responseObjects = provider.GetOrganisationUnits(false, Utils.DirectoryCredential);
      IEnumerable<string> objects = responseObjects.Objects;
      Func<string, string> selector = fullOrgName => fullOrgName.Substring(this.ProviderInfo.ProviderIdentifier.ProviderEndpoint.Length + "/".Length);
      containers = Enumerable.Select<string, string>(objects, selector).ToList<string>();
    }
    this.allContainers = containers;
    return containers;
  }

    private IEnumerable<string> GetContainerList()
    {
      if (this.containerList == null)
      {
        // The configured additional container is seeded first, even if blank; blank entries are
        // filtered out at the end.
        this.containerList = new string[1]
        {
          this.IdentityManager.Settings.AdditionalParentContainer
        };
        if (!this.IdentityManager.Settings.NewWindowsProvider)
        {
          // The old path merges the default users containers and all organizational units; Union
          // already drops exact duplicates.
          this.containerList = this.containerList.Union<string>(this.GetDefaultUsersContainerFromProviderInfo()).Union<string>(this.GetAllContainers());
        }
        else
        {
          IEnumerable<string> containers = Enumerable.Select<string, string>(((IAdIdentityProvider)this.WindowsIdentityProvider).GetContainers(Utils.DirectoryCredential).Objects, containerFullName => containerFullName.Substring(this.ProviderInfo.ProviderIdentifier.ProviderEndpoint.Length + "/".Length));
          this.containerList = this.containerList.Union<string>(containers);
        }
        // The merged sequence is deduplicated, stripped of blank entries, passed through
        // Utils.RemoveMaskFromDistinguishedName and materialised into a list, so later reads do
        // not re-run the provider queries.
        this.containerList = Enumerable.ToList<string>(Enumerable.Select<string, string>(Enumerable.Where<string>(Enumerable.Distinct<string>(this.containerList), x => !string.IsNullOrWhiteSpace(x)), new Func<string, string>(Utils.RemoveMaskFromDistinguishedName)));
      }
      return this.containerList;
    }

    private IEnumerable<string> GetDefaultUsersContainerFromProviderInfo()
    {
      if (defaultUsersContainer == null)
      {
        if (!this.IdentityManager.Settings.NewWindowsProvider)
        {
          // The old path takes the values of the two default-users-container policy assertions; a
          // value that is not a string becomes null. If the assertions are null, the field stays
          // null and the lookup runs again on the next call.
          if (this.ProviderInfo.ProviderSpecificData.ProviderPolicy.PolicyAssertions != null)
            defaultUsersContainer = Enumerable.Select<PolicyAssertion, string>(Enumerable.Where<PolicyAssertion>(this.ProviderInfo.ProviderSpecificData.ProviderPolicy.PolicyAssertions, pa => pa.Name.Equals("DefaultUsersContainer") || pa.Name.Equals("DefaultTorderelUsersContainer")), pa => pa.Value as string);
        }
        else
          defaultUsersContainer = Enumerable.Where<string>(this.GetContainerList(), x => x.StartsWith("CN=Users", StringComparison.OrdinalIgnoreCase));
      }
      // Callers always get a sequence, empty when no default container was found.
      return defaultUsersContainer ?? Enumerable.Empty<string>();
    }

    private string GroupNameUniversal
    {
      get
      {
        // The universal group name is requested with the flag set to true;
        // GroupNameUniversalUnchecked below requests it with false.
        if (string.IsNullOrEmpty(this.groupNameUniversal))
          this.groupNameUniversal = this.IamManager.GetUniversalGroupName(this.ProviderInfo, true);
        return this.groupNameUniversal;
      }
    }

    private string GroupNameUniversalUnchecked
    {
      get
      {
        if (string.IsNullOrEmpty(this.groupNameUniversalUnchecked))
          this.groupNameUniversalUnchecked = this.IamManager.GetUniversalGroupName(this.ProviderInfo, false);
        return this.groupNameUniversalUnchecked;
      }
    }
  }
}
