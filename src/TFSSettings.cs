/*
 * Snapshot of the TFS admin settings, read from the server on every Get call. It loads the single
 * settings object by its fixed id and reads each property through the settings class of the
 * integration management pack. TFSBugData checks TFSUrl to decide whether the integration is
 * configured.
 */
namespace ServiceManager.TFSIntegration
{
    using System;
    using Microsoft.EnterpriseManagement.Common;
    using System.ServiceManager.Facade;
    using Microsoft.EnterpriseManagement.Configuration;

    public class TFSSettings
    {
        /// <summary>
        /// Fixed id of the single settings instance that every Get call reads.
        /// </summary>
        static readonly Guid TfsAdminSettingsObjectId = new Guid("7D1BDE3E-9D65-5CB1-64F6-53165B1C3F29");
        private const string ManagementPackID = "F30960D3-7C16-A0BE-DFB6-6DD8117ACE9D";
        private const string ClassName = "ServiceManager.TFSIntegration.TFSSettings";

        public string TFSUrl { get; set; }
        public string PortalIncidentUrl { get; set; }
        public Guid Id { get; set; }

        public int SyncFrequency { get; set; }

        public string ResolvedString { get; set; }

        public static TFSSettings Get()
        {
            var settings = new TFSSettings();
            var emo = SCSMServer.GetObject<EnterpriseManagementObject>(TfsAdminSettingsObjectId);

            var adminSettingsClass = GetAdminSettingClass();

            settings.TFSUrl = emo[adminSettingsClass, "TFSUrl"].ToString();
            settings.PortalIncidentUrl = emo[adminSettingsClass, "PortalIncidentURL"].ToString();

            int frequency;
            // A frequency that is not an integer leaves SyncFrequency at 0.
            if (int.TryParse(emo[adminSettingsClass, "SyncFrequency"].ToString(), out frequency))
            {
                settings.SyncFrequency = frequency;
            }

            settings.ResolvedString = emo[adminSettingsClass, "ResolvedString"].ToString();

            settings.Id = emo.Id;
            return settings;
        }

        /// <summary>
        /// The management pack is looked up again on each call, with no caching.
        /// </summary>
        private static ManagementPackClass GetAdminSettingClass()
        {
            var managementPack = SCSMServer.GetManagementPack(new Guid(ManagementPackID));
            return managementPack.GetClass(ClassName);
        }
    }
}
