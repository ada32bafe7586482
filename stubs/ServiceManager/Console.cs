// Stand-in for the Service Manager console's task framework: the base class of a console task's
// handler and the navigation nodes that the console hands to it.
namespace Microsoft.EnterpriseManagement.ConsoleFramework
{
    using System;
    using System.Collections.Generic;
    using Microsoft.EnterpriseManagement.UI.SdkDataAccess;

    public abstract class ConsoleCommand
    {
        public abstract void ExecuteCommand(IList<NavigationModelNodeBase> nodes, NavigationModelNodeTask task, ICollection<string> parameters);

        /// <summary>
        /// A console with no view to refresh says on its output that it was asked.
        /// </summary>
        protected void RequestViewRefresh()
        {
            Console.WriteLine("View refresh requested by " + GetType().Name);
        }
    }
}

namespace Microsoft.EnterpriseManagement.UI.SdkDataAccess
{
    using System.Collections.Generic;

    /// <summary>
    /// A selected node of the console's view: its values by name, such as "$Id$".
    /// </summary>
    public class NavigationModelNodeBase : Dictionary<string, object>
    {
    }

    public class NavigationModelNodeTask
    {
    }
}
