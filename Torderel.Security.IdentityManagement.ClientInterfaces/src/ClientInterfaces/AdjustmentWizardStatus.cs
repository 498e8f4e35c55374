using System;

namespace Torderel.Security.IdentityManagement.ClientInterfaces
{
    /// <summary>
    /// Active flags to control the ad joins wizard page workflow
    /// </summary>
    [Flags]
    public enum AdjustmentWizardStatus
    {
        /// <summary>No page was shown yet</summary>
        NoPageShown = 0,

        /// <summary>Welcome page was shown</summary>
        WelcomePageShown = 0x1,

        /// <summary>Nuko Entry page was shown</summary>
        NukoEntryPageShown = 0x2,

        /// <summary>Nuko Doing Page was shown </summary>
        NukoDoingPageShown = 0x4,

        /// <summary>Nuko summery page ws shown</summary>
        NukoSummaryPageShown = 0x8,

        /// <summary>Repair RZ Entry Page 1 was shown</summary>
        RepairRzEntryPage1Shown = 0x10,

        /// <summary>Repair Rz entry page 2 was shown</summary>
        RepairRzEntryPage2Shown = 0x20,

        /// <summary>Repair Rz doing page was shown</summary>
        RepairRzDoingPageShown = 0x40,

        /// <summary>Repair Rz summary page was shown</summary>
        RepairRzSummaryPageShown = 0x80,

        /// <summary>LinkRzUsersEntryPage is shown</summary>
        LinkRzUsersEntryPageShown = 0x100,

        /// <summary>LinkRzUsersDoingPage is shown</summary>
        LinkRzUsersDoingPageShown = 0x200,

        /// <summary>LinkRzUsersSummary page is shown</summary>
        LinkRzUsersSummaryPageShown = 0x400,

        /// <summary>if wizard summary page was shown
        /// </summary>
        WizardSummaryPageShown = 0x800,

        /// <summary>first binary state counter bit</summary>
        CounterBit1 = 0x1000,

        /// <summary>second binary state counter bit </summary>
        CounterBit2 = 0x2000,

        /// <summary>third binary state counter bit </summary>
        CounterBit3 = 0x4000,

        /// <summary>fourth binary state counter bit </summary>
        CounterBit4 = 0x8000,

        /// <summary>fifth binary state counter bit </summary>
        CounterBit5 = 0x10000,

        /// <summary>sixth binary state counter bit </summary>
        CounterBit6 = 0x20000,

        /// <summary>seventh binary state counter bit </summary>
        CounterBit7 = 0x40000,

        /// <summary>eigth binary state counter bit </summary>
        CounterBit8 = 0x80000,

        /// <summary>Rv activation started </summary>
        RvActivationStarted = 0x100000,

        /// <summary>Rv is active </summary>
        RvActive = 0x200000
    }
}
