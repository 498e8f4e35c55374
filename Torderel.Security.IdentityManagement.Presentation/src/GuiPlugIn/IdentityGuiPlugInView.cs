/*
 * The views of an identity provider's GUI plug-in: its main view, and the tab pages in it, which
 * validate the account's members and show the results on their controls; and the helper that shows
 * validation results with a control's error and warning providers (as warnings where the member is
 * locked, as errors otherwise).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.Validation;
using Torderel.Framework.Windows.Controls;
using Torderel.Framework.Windows.Controls.ExtenderProviders;

namespace Torderel.Security.IdentityManagement.ClientInterfaces.GuiPlugIn
{
    public class IdentityGuiPlugInView : SmartPartBase
    {
    }

    public abstract class IdentityGuiTabPagePlugInView : UserControl, ISmartPart
    {
        public abstract ExtendedTabInfo ExtendedTabInfo { set; }

        public abstract string Key { get; }

        public abstract IdentityGuiPlugInView GuiPlugIn { get; set; }

        /// <summary>
        /// Validates the member, with the new value instead of its own when one is given, and shows the result.
        /// </summary>
        public abstract void ValidateMember(string memberName, object newValue);

        public abstract void SetIamAttribute(string iamAttributeName, object attributeValue);

        public abstract void MapValidationResultToControls(IValidationResultCollection validationResult);
    }

    public static class GuiPlugInHelper
    {
        public static void MapValidationResultToControls(IValidationResultCollection validationResult, bool locked, Control control,
            ExtendedErrorProvider warningProvider, ExtendedErrorProvider errorProvider, Func<IValidationResult, string> messageMapper)
        {
            RemoveErrorProviderText(control, warningProvider, errorProvider);
            SetProvidersForControl(control, locked, validationResult.ToList(), warningProvider, errorProvider, messageMapper);
        }

        public static void BindingValidated(BindingValidatedEventArgs e, ExtendedErrorProvider warningProvider, ExtendedErrorProvider errorProvider, Func<IValidationResult, string> messageMapper)
        {
            MapValidationResultToControls(e.ValidationResults, false, e.Control, warningProvider, errorProvider, messageMapper);
        }

        public static void RemoveErrorProviderText(Control control, ExtendedErrorProvider warningProvider, ExtendedErrorProvider errorProvider)
        {
            warningProvider.SetError(control, string.Empty);
            errorProvider.SetError(control, string.Empty);
        }

        /// <summary>
        /// Adds the results' messages to the control's warnings (locked) or errors.
        /// </summary>
        public static void SetProvidersForControl(Control control, bool locked, List<IValidationResult> validationResults,
            ExtendedErrorProvider warningProvider, ExtendedErrorProvider errorProvider, Func<IValidationResult, string> messageMapper)
        {
            var provider = locked ? warningProvider : errorProvider;
            var messages = new[] { provider.GetError(control) }.Concat(validationResults.Select(messageMapper)).Where(message => !string.IsNullOrEmpty(message));
            provider.SetError(control, string.Join(Environment.NewLine, messages));
        }
    }
}
