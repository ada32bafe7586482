/*
 * Console command that turns a single selected, active incident into a TFS bug. ExecuteCommand
 * checks the selection, loads the incident, and requires Active status, a title and a description.
 * It then builds a TFSBugData, which needs configured admin settings, and shows CreateBugWindow
 * modally. Only when the dialog returns true does it create the bug, write the bug id back to the
 * incident and refresh the view. Each rejection shows an error box, and some failures are also
 * written to the trace log that ConfigureTraceListener prepares.
 */
namespace ServiceManager.TFSIntegration
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.EnterpriseManagement.Common;
    using Microsoft.EnterpriseManagement.ConsoleFramework;
    using Microsoft.EnterpriseManagement.UI.SdkDataAccess;
    using System.ServiceManager.Facade;
    using System.ServiceManager.Facade.EnterpriseManagementObjects;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;
    using System.Windows.Forms;
    using System.Diagnostics;
    using System.IO;
    using Microsoft.TeamFoundation.Client;
    using System.Windows.Media.Imaging;
    using ServiceManager.TFSIntegration.Properties;
    using System.Windows.Forms.Integration;

    public class CreateTFSBugCommand : ConsoleCommand
    {
        /// <summary>
        /// Used as the caption of every message box and as the dialog window title.
        /// </summary>
        private const string Caption = "Service Manager : Create Bug";

        /// <summary>
        /// Every message, including plain validation messages, is shown with the error icon.
        /// </summary>
        private static void ShowMessage(string message)
        {
            System.Windows.Forms.MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public override void ExecuteCommand(IList<NavigationModelNodeBase> nodes, NavigationModelNodeTask task, ICollection<string> parameters)
        {
            // Must run before any Trace call below so that the output reaches the log file.
            ConfigureTraceListener();

            string incidentId = string.Empty;
            string title = string.Empty;
            string description = string.Empty;

            if (nodes.Count > 1)
            {
                ShowMessage("You cannot choose multiple incidents");
                Trace.TraceError("Multiple incidents were selected");

                return;
            }

            if (nodes.Count == 0)
            {
                ShowMessage("Please select an incident");
                return;
            }

            // The checks above guarantee exactly one node, so the loop only reads the first node's
            // "$Id$" value.
            foreach (NavigationModelNodeBase node in nodes)
            {
                incidentId = node["$Id$"].ToString();
                break;
            }

            System_WorkItem_Incident incident = null;

            try
            {
                // A malformed id string makes the Guid constructor throw, and that error is caught
                // here together with retrieval failures.
                incident = System_WorkItem_Incident.Retrieve(new Guid(incidentId));
            }
            catch (Exception e)
            {
                ShowMessage("Could not retrieve the incident " + incidentId);
                var msg = String.Format("Could not retrieve the incident {0} : {1}{2}{1}{3}", incidentId, Environment.NewLine, e.Message, e.StackTrace);

                Trace.TraceError(msg);

                return;
            }

            // A null result without an exception is reported to the user but not traced.
            if (incident == null)
            {
                ShowMessage("Could not retrieve the incident " + incidentId);
                return;
            }

            Trace.TraceInformation("Retrieved incident {0}", incidentId);

            var incidentStatus = incident.Status;
            // The status is compared with the Active value of the enumeration defined in the
            // incident management pack.
            var incidentManagementPack = SCSMServer.GetManagementPack(new Guid(System_WorkItem_Incident.IncidentManagementPackID));
            var activeEnum = incidentManagementPack.GetEnumeration("IncidentStatusEnum.Active");

            if (incidentStatus != activeEnum)
            {
                ShowMessage("A bug cannot be created by a ticket that is not active");
                return;
            }

            // A null or empty title or description stops the command before any TFS work starts.
            if (!string.IsNullOrEmpty(incident.Title))
            {
                title = incident.Title;
            }
            else
            {
                ShowMessage("You must have a title");
                return;
            }

            if (!string.IsNullOrEmpty(incident.Description))
            {
                description = incident.Description;
            }
            else
            {
                ShowMessage("You must have a description");
                return;
            }

            TFSBugData bugData = null;

            try
            {
                // The constructor throws when the TFS URL is empty. Any exception here, whatever
                // its cause, is reported as unconfigured admin settings.
                bugData = new TFSBugData(incidentId, title, description);
            }
            catch (Exception e)
            {
                ShowMessage("Please configure the Admin settings");
                var msg = String.Format("Admin settings were not configured {0} : {1}{2}{1}{3}", incidentId, Environment.NewLine, e.Message, e.StackTrace);

                Trace.TraceError(msg);

                return;
            }

            CreateBugWindow window = GetWindow(bugData);
            window.ShowDialog();

            // DialogResult is nullable, and only an explicit true from the OK button continues.
            // Cancelling or closing the window skips bug creation.
            if (window.DialogResult != null && window.DialogResult.Value)
            {
                // The new work item id returned here is stored on the incident.
                var tfsId = TFSService.CreateBug(bugData);
                UpdateIncident(tfsId, incident);

                // Refreshes the console view so it shows the updated incident fields.
                RequestViewRefresh();
            }

            // Reached whether or not a bug was created. Early returns above skip these calls.
            Trace.Flush();
            Trace.Close();
        }

        private static CreateBugWindow GetWindow(TFSBugData data)
        {
            // The window is sized 450 by 450 and centred on the screen.
            var window = new CreateBugWindow(data)
            {
                Height = 450,
                Width = 450,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            // Allows the WPF window to receive keyboard input when it is opened from a Windows
            // Forms host.
            ElementHost.EnableModelessKeyboardInterop(window);

            System.IO.MemoryStream stream = new MemoryStream();
            Resources.bug.Save(stream);
            // The stream is rewound after Save so that BitmapFrame.Create decodes the icon from
            // its start.
            stream.Seek(0, SeekOrigin.Begin);

            window.Icon = BitmapFrame.Create(stream);
            window.Title = Caption;

            return window;
        }

        private static void UpdateIncident(int id, System_WorkItem_Incident incident)
        {
            incident.TFSBugId = id;
            incident.TFSBugCreated = true;
            // Overwrite saves both the bug id and the created flag to the incident in one write.
            incident.Overwrite();
        }

        /// <summary>
        /// Adds a text listener that writes to SCSMTFSIntegration.log in the user's roaming
        /// application data folder, once: later runs write through the same listener.
        /// </summary>
        private static void ConfigureTraceListener()
        {
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SCSMTFSIntegration.log");

            if (Trace.Listeners[file] != null)
            {
                return;
            }

            // The log path serves as both the file name and the listener name, which is what the
            // lookup above relies on.
            Trace.Listeners.Add(new TextWriterTraceListener(file, file));
        }
    }
}
