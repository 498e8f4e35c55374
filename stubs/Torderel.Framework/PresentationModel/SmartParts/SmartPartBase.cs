/*
 * Stand-in for the host framework's smart part base: a WinForms user control that a workspace
 * shows and its work item tears down.
 */
using System.Windows.Forms;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.ServiceModel;

namespace Torderel.Framework.PresentationModel.SmartParts
{
    public class SmartPartBase : UserControl, ISmartPart, IBuilderAware
    {
        public string Key { get; set; }

        public virtual string Title
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }

        [ServiceDependency(Required = false)]
        public ISmartPartManager SmartPartManager { get; set; }

        public void OnBuiltUp(string id)
        {
        }

        public virtual void OnTearingDown()
        {
        }

        public virtual bool RunCommand(string command, object[] parameters)
        {
            return false;
        }
    }
}
