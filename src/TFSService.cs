/*
 * Keeps a static cache of TFS project collections and their work item projects, loaded from the
 * configuration server's catalog by Initialize through BuildCollections. GetCollections and
 * GetProjects only read that cache. CreateBug goes through GetProject, which queries the catalog
 * again on the tfsServer that BuildCollections stored, so Initialize must have succeeded first.
 * CanConnect tests any URL on its own and reports the outcome in a message box. All state is
 * static and shared by every caller.
 */
using System;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using System.Windows.Forms;
using Microsoft.TeamFoundation.Framework.Client;
using Microsoft.TeamFoundation.Framework.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace ServiceManager.TFSIntegration
{
    public class TFSService
    {
        /// <summary>
        /// Collection id to display name. GetCollections returns this same instance, so a later
        /// BuildCollections clears and refills what callers already hold.
        /// </summary>
        private static readonly Dictionary<Guid, string> collections = new Dictionary<Guid, string>();
        /// <summary>
        /// Collection id to a map of project id to project name.
        /// </summary>
        private static readonly Dictionary<Guid, Dictionary<int, string>> projectsbyCollection =
                  new Dictionary<Guid, Dictionary<int, string>>();
        /// <summary>
        /// Set by BuildCollections. GetProject and GetWorkItemStore use it without a null check.
        /// </summary>
        private static TfsConfigurationServer tfsServer = null;
        private static bool init = false;

        public static void Initialize(string tfsURL)
        {
            TFSUrl = tfsURL;

            // Once init is true, later calls only change TFSUrl. The cache and tfsServer stay
            // those of the first successful load.
            if (!init)
            {
                BuildCollections();
            }
        }
        public static string TFSUrl { get; set; }
        /// <summary>
        /// Returns true only when both Connect and EnsureAuthenticated succeed. Any exception,
        /// including a malformed URL rejected by the Uri constructor, shows its message and returns
        /// false.
        /// </summary>
        internal static bool CanConnect(string url)
        {
            try
            {
                // A server of its own, so the shared one that GetProject and GetWorkItemStore use
                // stays on the saved URL.
                var server = TfsConfigurationServerFactory.GetConfigurationServer(new Uri(url), new UICredentialsProvider());
                server.Connect(Microsoft.TeamFoundation.Framework.Common.ConnectOptions.None);
                server.EnsureAuthenticated();

                MessageBox.Show("Successsfully connected to " + url, "Connect to Team Foundation Server", MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Connect to Team Foundation Server", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;
        }
        internal static void BuildCollections()
        {

            // Clearing first lets a retry after a partial load avoid duplicate-key exceptions from
            // the Add calls below.
            collections.Clear();
            projectsbyCollection.Clear();

            // TFSUri throws if TFSUrl was never set.
            tfsServer = TfsConfigurationServerFactory.GetConfigurationServer(TFSUri, new UICredentialsProvider());
            tfsServer.EnsureAuthenticated();
            CatalogNode catalogNode = tfsServer.CatalogNode;

            // False asks for direct children of the root only, which is where project collections
            // sit.
            ReadOnlyCollection<CatalogNode> tpcNodes = catalogNode.QueryChildren(
                new Guid[] { CatalogResourceTypes.ProjectCollection },
                                false,
                                CatalogQueryOptions.None);


            foreach (CatalogNode tpcNode in tpcNodes)
            {
                collections.Add(tpcNode.Resource.Identifier, tpcNode.Resource.DisplayName);
                var wiStore = GetWorkItemStore(tpcNode);
                // Keyed by project id. ToDictionary throws if two projects share an id.
                Dictionary<int,string> projects = wiStore.Projects.Cast<Project>().ToDictionary(project => project.Id, project => project.Name);
                projectsbyCollection.Add(tpcNode.Resource.Identifier, projects);
            }
            // Set only after every collection has loaded. If one throws, init stays false and the
            // next Initialize clears the partial cache and retries.
            init = true;
        }
        private static Project GetProject(Guid collectionId, int projectId)
        {
            // Reads the catalog again instead of the cache, so a collection or project removed
            // since BuildCollections gives InvalidOperationException. Needs tfsServer from
            // BuildCollections.
            CatalogNode catalogNode = tfsServer.CatalogNode;

            ReadOnlyCollection<CatalogNode> tpcNodes = catalogNode.QueryChildren(
                new Guid[] { CatalogResourceTypes.ProjectCollection },
                                false,
                                CatalogQueryOptions.None);

            CatalogNode tpcNode = tpcNodes.ToList().Find(node => node.Resource.Identifier == collectionId);
            if (tpcNode == null)
            {
                throw new InvalidOperationException("Could not retrieve project collection");
            }

            var wiStore = GetWorkItemStore(tpcNode);
            var project = wiStore.Projects.Cast<Project>().ToList().Find(p => p.Id == projectId);
            if (project == null)
            {
                throw new InvalidOperationException("Could not retrieve project");
            }
            return project;
        }
        /// <summary>
        /// Asks the configuration server's location service for the collection's URL, then opens
        /// that collection and returns its work item store.
        /// </summary>
        private static WorkItemStore GetWorkItemStore(CatalogNode tpcNode)
        {
            ServiceDefinition serviceDefinition = tpcNode.Resource.ServiceReferences["Location"];
            ILocationService locationService = tfsServer.GetService<ILocationService>();
            Uri uri = new Uri(locationService.LocationForCurrentConnection(serviceDefinition));
            TfsTeamProjectCollection tfsCollection = TfsTeamProjectCollectionFactory.GetTeamProjectCollection(uri);
            return (WorkItemStore)tfsCollection.GetService(typeof(WorkItemStore));
        }
        private static Uri TFSUri
        {
            get
            {
                if (TFSUrl == null)
                {
                    throw new InvalidOperationException("TFS Url was not set");
                }
                // A string that is not a valid absolute URI makes the Uri constructor throw here.
                return new Uri(TFSUrl);
            }

        }
        public static Dictionary<Guid, string> GetCollections()
        {

            return collections;
        }
        public static Dictionary<int, string> GetProjects(Guid collectionKey)
        {
            // Gives null, not an empty map, for an unknown collection id or before anything has
            // loaded.
            return projectsbyCollection.ContainsKey(collectionKey) ? projectsbyCollection[collectionKey] : null;
        }
         /// <summary>
         /// Needs a work item type named Bug in the target project. Title and description go into
         /// the Title and Repro Steps fields.
         /// </summary>
         public static int CreateBug(TFSBugData bugData)
        {
            Project project = GetProject(bugData.CollectionId, bugData.ProjectId);  
            WorkItemType wiType = project.WorkItemTypes["Bug"];
            WorkItem newWorkItem = wiType.NewWorkItem();
            
            newWorkItem.Fields["Title"].Value = bugData.Title;
            newWorkItem.Fields["Repro Steps"].Value = bugData.Description;
            newWorkItem.Save();
            
            // The id is read after Save, because a new work item has no id until it is saved.
            return newWorkItem.Id;
        }
        
    }
}
