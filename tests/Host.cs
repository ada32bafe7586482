[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ServiceManager.TFSIntegration.Tests
{
    using System;
    using System.IO;
    using System.Xml.Linq;
    using Microsoft.EnterpriseManagement;
    using Microsoft.EnterpriseManagement.Common;
    using Microsoft.EnterpriseManagement.Configuration;
    using Microsoft.TeamFoundation.Client;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;

    /// <summary>
    /// The hosts' data: the Service Manager server with the incident library and the integration's
    /// management pack, and a Team Foundation server with two collections.
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// The same URL the server is hosted at below, so settings that store it point at this
        /// server.
        /// </summary>
        public static readonly string TfsUrl = "http://localhost:8080/tfs";
        /// <summary>
        /// Fixed id of the one settings object: StoreSettings always writes it and SettingsTests
        /// loads it.
        /// </summary>
        public static readonly Guid SettingsId = new Guid("7D1BDE3E-9D65-5CB1-64F6-53165B1C3F29");
        public static readonly EnterpriseManagementGroup Group = new EnterpriseManagementGroup("localhost");
        public static readonly ManagementPack IncidentLibrary = new ManagementPack(XElement.Parse(
            "<ManagementPack Guid='dd26c521-7c2d-58c0-0980-dac2dacb0900'><ClassType ID='System.WorkItem.Incident'>" +
            "<Property ID='Title'/><Property ID='Description'/><Property ID='Status'/></ClassType>" +
            "<EnumerationValue ID='IncidentStatusEnum.Active'/></ManagementPack>"));
        public static readonly ManagementPack Integration = new ManagementPack(XElement.Load(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceManager.TFSIntegration.xml")));
        public static readonly TfsTeamProjectCollection One = new TfsTeamProjectCollection(new Uri(TfsUrl + "/One"), "One");
        public static readonly TfsTeamProjectCollection Two = new TfsTeamProjectCollection(new Uri(TfsUrl + "/Two"), "Two");

        /// <summary>
        /// Runs once for the whole test assembly, so the group and the hosted server are shared by
        /// every test. That is why parallel runs are disabled and each test stores its own settings
        /// first.
        /// </summary>
        static Host()
        {
            Group.ImportManagementPack(IncidentLibrary);
            Group.ImportManagementPack(Integration);
            // Project ids 3 and 7 belong to different collections; tests rely on 3 being Api in
            // One and on 99 existing in neither.
            new WorkItemType(new Project(Store(One), 3, "Api"), "Bug", "Title", "Repro Steps");
            new WorkItemType(new Project(Store(Two), 7, "Web"), "Bug", "Title", "Repro Steps");
            // Hosted only after both collections have their projects.
            TfsConfigurationServer.Host(new Uri(TfsUrl), One, Two);
        }

        public static WorkItemStore Store(TfsTeamProjectCollection collection)
        {
            return (WorkItemStore)collection.GetService(typeof(WorkItemStore));
        }

        /// <summary>
        /// syncFrequency is an object so that tests can store a string that does not parse. Each
        /// call commits over the same id, and later reads see its values.
        /// </summary>
        public static void StoreSettings(string tfsUrl, object syncFrequency)
        {
            var settingsClass = Integration.GetClass("ServiceManager.TFSIntegration.TFSSettings");
            var settings = new EnterpriseManagementObject(Group, SettingsId);
            settings[settingsClass, "TFSUrl"].Value = tfsUrl;
            settings[settingsClass, "PortalIncidentURL"].Value = "http://localhost/portal";
            settings[settingsClass, "SyncFrequency"].Value = syncFrequency;
            settings[settingsClass, "ResolvedString"].Value = "Resolved";
            settings.Commit();
        }

        /// <summary>
        /// Each call creates a new incident with a fresh id, so tests never share one.
        /// </summary>
        public static Guid StoreActiveIncident(string title, string description)
        {
            var incidentClass = IncidentLibrary.GetClass("System.WorkItem.Incident");
            var incident = new EnterpriseManagementObject(Group, Guid.NewGuid());
            incident[incidentClass, "Title"].Value = title;
            incident[incidentClass, "Description"].Value = description;
            incident[incidentClass, "Status"].Value = IncidentLibrary.GetEnumeration("IncidentStatusEnum.Active");
            incident.Commit();
            return incident.Id;
        }
    }
}
