/*
 * Opens a one-page property sheet for editing the TFS integration settings object, which is
 * fetched from the Service Manager server by a fixed id and wrapped in a TFSAdminWizardData. The
 * configuration page gets the same wizard data object that the story holds. The view is refreshed
 * only when the dialog returns true.
 */
using System;
using System.Collections.Generic;
using Microsoft.EnterpriseManagement.UI.SdkDataAccess;
using Microsoft.EnterpriseManagement.ConsoleFramework;
using System.ServiceManager.Facade;
using Microsoft.EnterpriseManagement.UI.WpfWizardFramework;
using Microsoft.EnterpriseManagement.Common;


namespace ServiceManager.TFSIntegration
{
    public class TFSAdminConsoleCommand : ConsoleCommand
    {
        /// <summary>
        /// Id of the settings object that ExecuteCommand loads each time the command runs.
        /// </summary>
        readonly Guid tfsAdminSettingsObjectId = new Guid("7D1BDE3E-9D65-5CB1-64F6-53165B1C3F29");
        
        public override void ExecuteCommand(IList<NavigationModelNodeBase> nodes, NavigationModelNodeTask task, ICollection<string> parameters)
        {
            EnterpriseManagementObject tfsAdminSettings = SCSMServer.GetObject<EnterpriseManagementObject>(tfsAdminSettingsObjectId);

            WizardStory wizardStory = new WizardStory
                                          {
                                              WizardWindowTitle = "Edit TFS Integration Settings",
                                              WizardData = new TFSAdminWizardData(tfsAdminSettings)
                                          };
            // The step gets wizardStory.WizardData, the instance set in the initializer above, so
            // the page and the story share one TFSAdminWizardData.
            wizardStory.AddLast(new WizardStep("TFS Configuration", typeof(TFSAdminSettingsConfigurationPage), wizardStory.WizardData));

            var wizard = new PropertySheetDialog(wizardStory);
            var created = wizard.ShowDialog();
            // ShowDialog returns a nullable bool, so a null or false result skips the refresh.
            if ((created != null) && ((bool)created))
            {
                RequestViewRefresh();
            }
        }


    }
}
