namespace System.ServiceManager.Facade
{
    using Microsoft.EnterpriseManagement;
    using Microsoft.EnterpriseManagement.Common;
    using Microsoft.EnterpriseManagement.Configuration;

    /// <summary>
    /// Reaches the Service Manager server on this machine through its SDK.
    /// </summary>
    public static class SCSMServer
    {
        private static readonly EnterpriseManagementGroup group = new EnterpriseManagementGroup("localhost");

        /// <summary>
        /// A copy of the stored object: its changes are stored only by Commit.
        /// </summary>
        public static T GetObject<T>(Guid id) where T : EnterpriseManagementObject
        {
            return (T)group.GetObject(id);
        }

        public static ManagementPack GetManagementPack(Guid id)
        {
            return group.GetManagementPack(id);
        }
    }
}
