namespace System.ServiceManager.Facade.EnterpriseManagementObjects
{
    using Microsoft.EnterpriseManagement.Common;
    using Microsoft.EnterpriseManagement.Configuration;

    /// <summary>
    /// An incident: Title, Description and Status of the incident class, and TFSBugId and
    /// TFSBugCreated of the integration's extension of it.
    /// </summary>
    public class System_WorkItem_Incident
    {
        internal const string IncidentManagementPackID = "dd26c521-7c2d-58c0-0980-dac2dacb0900";
        private const string IntegrationManagementPackID = "F30960D3-7C16-A0BE-DFB6-6DD8117ACE9D";

        private readonly EnterpriseManagementObject emo;
        private readonly ManagementPackClass incidentClass;
        private readonly ManagementPackClass extensionClass;

        private System_WorkItem_Incident(EnterpriseManagementObject emo)
        {
            this.emo = emo;
            incidentClass = SCSMServer.GetManagementPack(new Guid(IncidentManagementPackID)).GetClass("System.WorkItem.Incident");
            extensionClass = SCSMServer.GetManagementPack(new Guid(IntegrationManagementPackID)).GetClass("ServiceManager.TFSIntegration.IncidentExtension");
        }

        /// <summary>
        /// Reads the incident with this id; an unknown id throws.
        /// </summary>
        public static System_WorkItem_Incident Retrieve(Guid id)
        {
            return new System_WorkItem_Incident(SCSMServer.GetObject<EnterpriseManagementObject>(id));
        }

        public ManagementPackEnumeration Status
        {
            get { return (ManagementPackEnumeration)emo[incidentClass, "Status"].Value; }
        }

        public string Title
        {
            get { return (string)emo[incidentClass, "Title"].Value; }
        }

        public string Description
        {
            get { return (string)emo[incidentClass, "Description"].Value; }
        }

        public int TFSBugId
        {
            get { return (int?)emo[extensionClass, "TFSBugId"].Value ?? 0; }
            set { emo[extensionClass, "TFSBugId"].Value = value; }
        }

        public bool TFSBugCreated
        {
            get { return (bool?)emo[extensionClass, "TFSBugCreated"].Value ?? false; }
            set { emo[extensionClass, "TFSBugCreated"].Value = value; }
        }

        /// <summary>
        /// Stores the changed values on the server, in place of the stored incident.
        /// </summary>
        public void Overwrite()
        {
            emo.Commit();
        }
    }
}
