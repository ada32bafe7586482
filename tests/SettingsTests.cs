/*
 * Tests that settings round-trip between the stored settings object and the admin wizard data:
 * each test seeds the store through Host.StoreSettings, then reads it back through TFSSettings.Get
 * or through freshly loaded wizard data.
 */
namespace ServiceManager.TFSIntegration.Tests
{
    using System.ServiceManager.Facade;
    using Microsoft.EnterpriseManagement.Common;
    using Microsoft.EnterpriseManagement.UI.WpfWizardFramework;
    using Xunit;

    public class SettingsTests
    {
        /// <summary>
        /// Fetches the settings object by Host.SettingsId on each call, so the wizard data always
        /// reflects whatever was stored last.
        /// </summary>
        private static TFSAdminWizardData LoadWizardData()
        {
            return new TFSAdminWizardData(SCSMServer.GetObject<EnterpriseManagementObject>(Host.SettingsId));
        }

        [Fact]
        public void AcceptChangesStoresTheEditedSettings()
        {
            Host.StoreSettings("http://localhost:8080/old", "30");
            var data = LoadWizardData();
            Assert.Equal("http://localhost:8080/old", data.TFSUrl);

            data.TFSUrl = Host.TfsUrl;
            data.PortalIncidentUrl = "http://localhost/portal/incident";
            data.SyncFrequency = 45;
            data.ResolvedString = "Fixed";
            // Saving happens here; the assertions below reread through a new TFSSettings.Get, so
            // they check stored values rather than the edited object.
            data.AcceptChanges(WizardMode.PropertySheet);

            var settings = TFSSettings.Get();
            Assert.Equal(Host.TfsUrl, settings.TFSUrl);
            Assert.Equal("http://localhost/portal/incident", settings.PortalIncidentUrl);
            Assert.Equal(45, settings.SyncFrequency);
            Assert.Equal("Fixed", settings.ResolvedString);
            Assert.Equal(WizardResult.Success, data.WizardResult);
        }

        [Fact]
        public void SyncFrequencyThatDoesNotParseReadsAsZero()
        {
            // A non-numeric frequency string must make both readers fall back to zero.
            Host.StoreSettings(Host.TfsUrl, "hourly");
            Assert.Equal(0, TFSSettings.Get().SyncFrequency);
            Assert.Equal(0, LoadWizardData().SyncFrequency);
        }
    }
}
