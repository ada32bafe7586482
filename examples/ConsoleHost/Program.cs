// Does the Service Manager console's part and no more: puts the servers' data into the stand-ins,
// reads the console tasks from the integration's management pack, creates each task's handler and
// runs it with the incident selected, then shows the incident's bug id as the refreshed view would.
namespace ConsoleHost
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ServiceManager.Facade.EnterpriseManagementObjects;
    using System.Xml.Linq;
    using Microsoft.EnterpriseManagement;
    using Microsoft.EnterpriseManagement.Common;
    using Microsoft.EnterpriseManagement.ConsoleFramework;
    using Microsoft.EnterpriseManagement.Configuration;
    using Microsoft.EnterpriseManagement.UI.SdkDataAccess;
    using Microsoft.TeamFoundation.Client;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;

    /// <summary>
    /// Plays the console's part in order: the management packs are imported before any object of
    /// their classes is created, and the server is hosted before any handler runs.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var group = new EnterpriseManagementGroup("localhost");
            var integrationXml = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceManager.TFSIntegration.xml"));
            var integration = new ManagementPack(integrationXml);
            var incidentLibrary = new ManagementPack(XElement.Parse(
                "<ManagementPack Guid='dd26c521-7c2d-58c0-0980-dac2dacb0900'><ClassType ID='System.WorkItem.Incident'>" +
                "<Property ID='Title'/><Property ID='Description'/><Property ID='Status'/></ClassType>" +
                "<EnumerationValue ID='IncidentStatusEnum.Active'/></ManagementPack>"));
            // Both packs must be in the group before the settings and incident objects below set
            // properties of their classes and commit.
            group.ImportManagementPack(integration);
            group.ImportManagementPack(incidentLibrary);

            var settingsClass = integration.GetClass("ServiceManager.TFSIntegration.TFSSettings");
            // Same fixed id as the tests' settings object, so the settings are written to the
            // object that is later loaded by this id.
            var settings = new EnterpriseManagementObject(group, new Guid("7D1BDE3E-9D65-5CB1-64F6-53165B1C3F29"));
            settings[settingsClass, "TFSUrl"].Value = "http://localhost:8080/tfs";
            settings[settingsClass, "PortalIncidentURL"].Value = "http://localhost/portal/incident";
            settings[settingsClass, "SyncFrequency"].Value = 30;
            settings[settingsClass, "ResolvedString"].Value = "Resolved";
            settings.Commit();

            var incidentClass = incidentLibrary.GetClass("System.WorkItem.Incident");
            var incident = new EnterpriseManagementObject(group, Guid.NewGuid());
            incident[incidentClass, "Title"].Value = "Cannot sign in to the portal";
            incident[incidentClass, "Description"].Value = "The portal answers 'access denied' after a correct password.";
            incident[incidentClass, "Status"].Value = incidentLibrary.GetEnumeration("IncidentStatusEnum.Active");
            incident.Commit();

            var defaultCollection = new TfsTeamProjectCollection(new Uri("http://localhost:8080/tfs/DefaultCollection"), "DefaultCollection");
            var archive = new TfsTeamProjectCollection(new Uri("http://localhost:8080/tfs/Archive"), "Archive");
            AddProject(defaultCollection, 1, "Portal");
            AddProject(defaultCollection, 2, "Service Desk");
            AddProject(archive, 3, "Legacy Portal");
            // Hosted at the same URL as TFSUrl in the settings, so the handlers reach these two
            // collections and their three projects.
            TfsConfigurationServer.Host(new Uri("http://localhost:8080/tfs"), defaultCollection, archive);

            // A single selected node that carries the incident's id as a string under "$Id$".
            var selected = new List<NavigationModelNodeBase> { new NavigationModelNodeBase { { "$Id$", incident.Id.ToString() } } };
            foreach (var task in integrationXml.Elements("ConsoleTask"))
            {
                Console.WriteLine("Console task: " + (string)task.Attribute("Text"));
                // With throwOnError true, a task whose Handler or Assembly cannot be resolved
                // stops the run with an exception instead of yielding null.
                var handlerType = Type.GetType((string)task.Attribute("Handler") + ", " + (string)task.Attribute("Assembly"), true);
                // The cast throws if a task names a handler that is not a ConsoleCommand.
                var handler = (ConsoleCommand)Activator.CreateInstance(handlerType);
                handler.ExecuteCommand(selected, new NavigationModelNodeTask(), new List<string>());
            }

            // Read back after all tasks have run, so this shows what the handlers stored on the
            // incident.
            Console.WriteLine("Incident TFSBugId: " + System_WorkItem_Incident.Retrieve(incident.Id).TFSBugId);
        }

        private static void AddProject(TfsTeamProjectCollection collection, int id, string name)
        {
            // Gives the project a "Bug" type with the Title and Repro Steps fields that a created
            // bug fills.
            new WorkItemType(new Project((WorkItemStore)collection.GetService(typeof(WorkItemStore)), id, name), "Bug", "Title", "Repro Steps");
        }
    }
}
