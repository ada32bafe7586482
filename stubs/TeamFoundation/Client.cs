// Stand-in for the Team Foundation client API: in-memory Team Foundation servers, each hosted at a
// URL with its project collections. Only the members that the plug-in, its example and its tests
// call. An unknown URL behaves as an unreachable server.
namespace Microsoft.TeamFoundation.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using Microsoft.TeamFoundation.Framework.Client;
    using Microsoft.TeamFoundation.Framework.Common;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;

    /// <summary>
    /// Sign-in stand-in: the in-memory servers accept every user.
    /// </summary>
    public class UICredentialsProvider
    {
    }

    public static class TfsConfigurationServerFactory
    {
        public static TfsConfigurationServer GetConfigurationServer(Uri uri, UICredentialsProvider credentialsProvider)
        {
            return new TfsConfigurationServer(uri);
        }
    }

    public class TfsConfigurationServer
    {
        internal static readonly Dictionary<Uri, TfsTeamProjectCollection[]> Hosted = new Dictionary<Uri, TfsTeamProjectCollection[]>();

        internal TfsConfigurationServer(Uri uri)
        {
            Uri = uri;
        }

        /// <summary>
        /// Hosts a server at the URL with these project collections, in place of any server there.
        /// </summary>
        public static void Host(Uri uri, params TfsTeamProjectCollection[] collections)
        {
            Hosted[uri] = collections;
        }

        internal Uri Uri { get; private set; }

        /// <summary>
        /// The root of the server's catalog: its children are the project collections.
        /// </summary>
        public CatalogNode CatalogNode
        {
            get { return new CatalogNode(null, Collections.Select(c => new CatalogNode(new CatalogResource(c), new CatalogNode[0]))); }
        }

        public void Connect(ConnectOptions connectOptions)
        {
            EnsureAuthenticated();
        }

        public void EnsureAuthenticated()
        {
            if (!Hosted.ContainsKey(Uri))
            {
                throw new WebException("Unable to connect to the remote server " + Uri);
            }
        }

        public T GetService<T>()
        {
            return (T)(object)new LocationService();
        }

        /// <summary>
        /// The hosted server's collections, once the server is reached.
        /// </summary>
        private TfsTeamProjectCollection[] Collections
        {
            get
            {
                EnsureAuthenticated();
                return Hosted[Uri];
            }
        }

        private class LocationService : ILocationService
        {
            public string LocationForCurrentConnection(ServiceDefinition serviceDefinition)
            {
                return serviceDefinition.Location;
            }
        }
    }

    /// <summary>
    /// A project collection at its own URL, with its work item store.
    /// </summary>
    public class TfsTeamProjectCollection
    {
        private readonly WorkItemStore workItemStore = new WorkItemStore();

        public TfsTeamProjectCollection(Uri uri, string name)
        {
            Uri = uri;
            Name = name;
            InstanceId = Guid.NewGuid();
        }

        internal Uri Uri { get; private set; }
        internal string Name { get; private set; }
        public Guid InstanceId { get; private set; }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(WorkItemStore) ? workItemStore : null;
        }
    }

    public static class TfsTeamProjectCollectionFactory
    {
        /// <summary>
        /// The hosted collection at this URL; an unknown URL throws as an unreachable server.
        /// </summary>
        public static TfsTeamProjectCollection GetTeamProjectCollection(Uri uri)
        {
            var collection = TfsConfigurationServer.Hosted.Values.SelectMany(c => c).FirstOrDefault(c => c.Uri == uri);
            if (collection == null)
            {
                throw new WebException("Unable to connect to the remote server " + uri);
            }
            return collection;
        }
    }
}

namespace Microsoft.TeamFoundation.Framework.Common
{
    public enum ConnectOptions
    {
        None
    }
}

namespace Microsoft.TeamFoundation.Framework.Client
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Microsoft.TeamFoundation.Client;

    public enum CatalogQueryOptions
    {
        None
    }

    public static class CatalogResourceTypes
    {
        public static readonly Guid ProjectCollection = new Guid("3d5a1f0e-6b2c-4e8f-9a17-52c0b8e4d961");
    }

    public class CatalogNode
    {
        private readonly List<CatalogNode> children;

        internal CatalogNode(CatalogResource resource, IEnumerable<CatalogNode> children)
        {
            Resource = resource;
            this.children = children.ToList();
        }

        public CatalogResource Resource { get; private set; }

        /// <summary>
        /// Every child is a project collection, so only a query for that type finds them.
        /// </summary>
        public ReadOnlyCollection<CatalogNode> QueryChildren(Guid[] resourceTypes, bool recurse, CatalogQueryOptions queryOptions)
        {
            return (resourceTypes.Contains(CatalogResourceTypes.ProjectCollection) ? children : new List<CatalogNode>()).AsReadOnly();
        }
    }

    public class CatalogResource
    {
        internal CatalogResource(TfsTeamProjectCollection collection)
        {
            Identifier = collection.InstanceId;
            DisplayName = collection.Name;
            ServiceReferences = new Dictionary<string, ServiceDefinition> { { "Location", new ServiceDefinition(collection.Uri.ToString()) } };
        }

        public Guid Identifier { get; private set; }
        public string DisplayName { get; private set; }
        public Dictionary<string, ServiceDefinition> ServiceReferences { get; private set; }
    }

    public class ServiceDefinition
    {
        internal ServiceDefinition(string location)
        {
            Location = location;
        }

        internal string Location { get; private set; }
    }

    public interface ILocationService
    {
        string LocationForCurrentConnection(ServiceDefinition serviceDefinition);
    }
}

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    using System.Collections.Generic;

    /// <summary>
    /// A collection's projects and the work items saved in it, numbered from 1 in saving order.
    /// </summary>
    public class WorkItemStore
    {
        private readonly List<WorkItem> workItems = new List<WorkItem>();

        public WorkItemStore()
        {
            Projects = new List<Project>();
        }

        public List<Project> Projects { get; private set; }

        public WorkItem GetWorkItem(int id)
        {
            return workItems[id - 1];
        }

        internal void Save(WorkItem workItem)
        {
            workItems.Add(workItem);
            workItem.Id = workItems.Count;
        }
    }

    public class Project
    {
        /// <summary>
        /// Adds the project to the store.
        /// </summary>
        public Project(WorkItemStore store, int id, string name)
        {
            Store = store;
            Id = id;
            Name = name;
            WorkItemTypes = new Dictionary<string, WorkItemType>();
            store.Projects.Add(this);
        }

        internal WorkItemStore Store { get; private set; }
        public int Id { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// By name; a type that the project lacks throws.
        /// </summary>
        public Dictionary<string, WorkItemType> WorkItemTypes { get; private set; }
    }

    public class WorkItemType
    {
        private readonly Project project;
        private readonly string[] fieldNames;

        /// <summary>
        /// Adds the type, with these fields, to the project.
        /// </summary>
        public WorkItemType(Project project, string name, params string[] fieldNames)
        {
            this.project = project;
            this.fieldNames = fieldNames;
            project.WorkItemTypes.Add(name, this);
        }

        public WorkItem NewWorkItem()
        {
            var workItem = new WorkItem(project.Store);
            foreach (var name in fieldNames)
            {
                workItem.Fields.Add(name, new Field());
            }
            return workItem;
        }
    }

    public class WorkItem
    {
        private readonly WorkItemStore store;

        internal WorkItem(WorkItemStore store)
        {
            this.store = store;
            Fields = new Dictionary<string, Field>();
        }

        public int Id { get; internal set; }

        /// <summary>
        /// The type's fields by name; a field that the type lacks throws.
        /// </summary>
        public Dictionary<string, Field> Fields { get; private set; }

        /// <summary>
        /// Stores a new work item under the collection's next id.
        /// </summary>
        public void Save()
        {
            if (Id == 0)
            {
                store.Save(this);
            }
        }
    }

    public class Field
    {
        public object Value { get; set; }
    }
}
