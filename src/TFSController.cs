/*
 * Admin wizard page for the TFS integration settings object, together with its data model. The
 * page binds to the wizard's data, offers a connection test and ties the portal URL and sync
 * frequency fields to their opt-out check boxes. TFSAdminWizardData reads the settings through the
 * integration management pack's settings class in the same way TFSSettings.Get does. On
 * AcceptChanges it reloads the object by Id, writes all four values back and commits them.
 */
namespace ServiceManager.TFSIntegration
{
    using System;
    using System.Linq;
    using System.Web;
    using Microsoft.EnterpriseManagement.UI.WpfWizardFramework;
    using Microsoft.EnterpriseManagement.Common;
    using Microsoft.EnterpriseManagement.Configuration;
    using System.ServiceManager.Facade;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;
    using Microsoft.TeamFoundation.Client;
    using System.Windows;
    using System.Windows.Controls;

    public partial class TFSAdminSettingsConfigurationPage : WizardRegularPageBase
    {
        private TFSAdminWizardData _TFSAdminWizardData;

        /// <summary>
        /// Class constructor, connects the user interface with model, passed by the wizard.
        /// </summary>
        /// <param name="wizardData">Data passed by the wizard as non-visual model.</param>
        public TFSAdminSettingsConfigurationPage(WizardData wizardData)
        {
            InitializeComponent();
            // Cast our data to TFSAdminWizardData
            this.DataContext = wizardData;
            // If the wizard passes another WizardData type, the `as` cast leaves this field null.
            this._TFSAdminWizardData = this.DataContext as TFSAdminWizardData;
        }

        private void TestConnection_Click(object sender, RoutedEventArgs e)
        {
            // Tests the URL as currently typed in the text box.
            TFSService.CanConnect(this.txtTFSUrl.Text);
        }

        private void NoPortalChecked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool. A null, indeterminate state matches neither branch, so
            // the fields stay as they are.
            if (this.NoPortal.IsChecked != null && this.NoPortal.IsChecked.Value)
            {
                // Checking clears and locks the portal URL. Unchecking unlocks the box but does
                // not restore the text.
                this.txtPortalIncidentUrl.Text = string.Empty;
                this.txtPortalIncidentUrl.IsReadOnly = true;
                this.NoPortalLabel.FontWeight = FontWeights.Light;
            }

            if (this.NoPortal.IsChecked != null && !this.NoPortal.IsChecked.Value)
            {
                this.txtPortalIncidentUrl.IsReadOnly = false;
                this.NoPortalLabel.FontWeight = FontWeights.Normal;
            }
        }

        private void NoSyncChecked(object sender, RoutedEventArgs e)
        {
            if (this.NoSync.IsChecked != null && this.NoSync.IsChecked.Value)
            {
                // Disabled sync is stored as a frequency of 0. Unchecking always resets it to 30,
                // so a previous value of, say, 60 is not restored.
                this.txtFrequency.Text = "0";
                this.txtFrequency.IsReadOnly = true;
                this.NoSyncLabel.FontWeight = FontWeights.Light;
            }

            if (this.NoSync.IsChecked != null && !this.NoSync.IsChecked.Value)
            {
                this.txtFrequency.Text = "30";
                this.txtFrequency.IsReadOnly = false;
                this.NoSyncLabel.FontWeight = FontWeights.Normal;
            }
        }
    }

    public class TFSAdminWizardData : WizardData
    {
        /// <summary>
        /// Same management pack and class as TFSSettings, so the two must be kept in step.
        /// </summary>
        const string managementPackID = "F30960D3-7C16-A0BE-DFB6-6DD8117ACE9D";
        const string className = "ServiceManager.TFSIntegration.TFSSettings";

        public string TFSUrl { get; set; }
        public string PortalIncidentUrl { get; set; }
        /// <summary>
        /// Identifies the settings object that AcceptChanges fetches and updates.
        /// </summary>
        public Guid Id {get; set;}

        public int SyncFrequency { get; set; }

        public string ResolvedString { get; set; }

        private static ManagementPackClass GetAdminSettingClass()
        {
            var managementPack = SCSMServer.GetManagementPack(new Guid(managementPackID));
            return managementPack.GetClass(className);
        }


        /// <summary>
        /// Constructor, pre-loads the data from the admin settings object.
        /// </summary>
        /// <param name="emo"></param>
        internal TFSAdminWizardData(EnterpriseManagementObject emo)
        {
            var adminSettingsClass = GetAdminSettingClass();

            TFSUrl = emo[adminSettingsClass, "TFSUrl"].ToString();
            PortalIncidentUrl = emo[adminSettingsClass, "PortalIncidentURL"].ToString();

            int frequency;
            // A value that is not an integer leaves SyncFrequency at its default of 0.
            if (int.TryParse(emo[adminSettingsClass, "SyncFrequency"].ToString(), out frequency))
            {
                SyncFrequency = frequency;
            }

            ResolvedString = emo[adminSettingsClass, "ResolvedString"].ToString();
            Id = emo.Id;
        }

        public override void AcceptChanges(WizardMode wizardMode)
        {
            var adminSettingsClass = GetAdminSettingClass();

            // The object is fetched again by Id, so the write goes to the current server copy
            // rather than to the object passed to the constructor.
            var emo = SCSMServer.GetObject<EnterpriseManagementObject>(Id);

            emo[adminSettingsClass, "TFSUrl"].Value = TFSUrl;
            emo[adminSettingsClass, "PortalIncidentURL"].Value = PortalIncidentUrl;
            emo[adminSettingsClass, "SyncFrequency"].Value = this.SyncFrequency;
            emo[adminSettingsClass, "ResolvedString"].Value = this.ResolvedString;

            // WizardResult is set to Success only after Commit returns without throwing.
            emo.Commit();

            this.WizardResult = WizardResult.Success;
        }
    }
}
