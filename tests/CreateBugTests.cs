namespace ServiceManager.TFSIntegration.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.ServiceManager.Facade.EnterpriseManagementObjects;
    using Xunit;

    public class CreateBugTests
    {
        [Fact]
        public void CreateBugFilesTheIncidentInTheChosenProjectAndRecordsTheBugOnTheIncident()
        {
            // Settings with a TFSUrl must be stored first, because TFSBugData's constructor throws
            // when TFSUrl is empty.
            Host.StoreSettings(Host.TfsUrl, "30");
            var incidentId = Host.StoreActiveIncident("Login fails", "Enter a password, press OK: nothing happens");
            var incident = System_WorkItem_Incident.Retrieve(incidentId);

            var bugData = new TFSBugData(incidentId.ToString(), incident.Title, incident.Description);

            Assert.Equal(new[] { "One", "Two" }, TFSService.GetCollections().Values);
            Assert.Equal(new[] { "Api" }, TFSService.GetProjects(Host.One.InstanceId).Values);
            Assert.Equal(new[] { "Web" }, TFSService.GetProjects(Host.Two.InstanceId).Values);

            // The second collection is picked on purpose, so a bug filed in the first one would
            // fail the lookup below.
            bugData.CollectionValue = TFSService.GetCollections().Single(c => c.Key == Host.Two.InstanceId);
            bugData.ProjectValue = TFSService.GetProjects(Host.Two.InstanceId).Single();
            var bugId = TFSService.CreateBug(bugData);

            var bug = Host.Store(Host.Two).GetWorkItem(bugId);
            Assert.Equal("Login fails", bug.Fields["Title"].Value);
            Assert.Equal("Enter a password, press OK: nothing happens", bug.Fields["Repro Steps"].Value);

            // UpdateIncident is private and static, so it is called through reflection on the
            // incident retrieved above.
            typeof(CreateTFSBugCommand).GetMethod("UpdateIncident", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { bugId, incident });
            var stored = System_WorkItem_Incident.Retrieve(incidentId);
            Assert.Equal(bugId, stored.TFSBugId);
            Assert.True(stored.TFSBugCreated);
        }

        [Fact]
        public void CreateBugStopsWithoutTfsUrlAndForAProjectNoLongerOnTheServer()
        {
            // An empty TFSUrl makes the constructor itself throw, before any collection or project
            // is chosen.
            Host.StoreSettings("", "30");
            Assert.Throws<InvalidOperationException>(() => new TFSBugData("1", "Title", "Description"));

            Host.StoreSettings(Host.TfsUrl, "30");
            var bugData = new TFSBugData("1", "Title", "Description");
            bugData.CollectionValue = new KeyValuePair<Guid, string>(Host.One.InstanceId, "One");
            // Collection One holds only project 3, so id 99 is a project no longer on the server.
            bugData.ProjectValue = new KeyValuePair<int, string>(99, "Retired");
            Assert.Equal("Could not retrieve project", Assert.Throws<InvalidOperationException>(() => TFSService.CreateBug(bugData)).Message);

            bugData.CollectionValue = new KeyValuePair<Guid, string>(Guid.NewGuid(), "Gone");
            Assert.Equal("Could not retrieve project collection", Assert.Throws<InvalidOperationException>(() => TFSService.CreateBug(bugData)).Message);
        }
    }
}
