/*
 * The tables of a role's details that LoadDataAsync hands to BindData, one per page of the quick info.
 */
using System.Data;

namespace Torderel.Security.AccessManagement.PolicyAdministration.Workflow.QuickInfos
{
    public struct QuickInfoData
    {
        public DataTable HistoryDataTable { get; set; }

        public DataTable BaseRulesDataTable { get; set; }

        public DataTable SubjectsDataTable { get; set; }

        public DataTable CommonDataTable { get; set; }
    }
}
