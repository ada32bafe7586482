/*
 * Modal dialog for reviewing and completing a TFSBugData before a bug is created. The data object
 * becomes the binding context, and the collections combo is filled from TFSService. The projects
 * combo is reloaded each time the collection selection changes. The OK button sets DialogResult to
 * true, which the caller reads after ShowDialog returns.
 */
namespace ServiceManager.TFSIntegration
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.TeamFoundation.Client;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;

    /// <summary>
    /// Interaction logic for CreateBugWindow.xaml
    /// </summary>
    public partial class CreateBugWindow : Window
    {
        private TFSBugData bugData;

        public CreateBugWindow()
        {
        }

        public CreateBugWindow(TFSBugData data)
        {
            InitializeComponent();

            bugData = data;

            // Bindings in the markup work on the same instance the caller holds, so the caller
            // sees the edits when the dialog returns.
            this.DataContext = data;


            this.cboCollections.Width = 125;
            this.cboCollections.ItemsSource = TFSService.GetCollections();
            // With a non-empty list, this selection raises cboCollections_SelectionChanged, so
            // projects for the first collection are loaded before the window is shown.
            this.cboCollections.SelectedIndex = 0;
            this.cboCollections.Items.Refresh();

            this.cboProjects.Width = 100;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // ExecuteCommand creates the bug only when this value is true.
            DialogResult = true;
            this.Close();
        }

        private void cboCollections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The unboxing cast requires a non-null item of type KeyValuePair<Guid, string>, with
            // the collection's Guid as the key.
            var collection = (KeyValuePair<Guid, string>)cboCollections.SelectedItem;

            cboProjects.ItemsSource = TFSService.GetProjects(collection.Key);
            cboProjects.SelectedIndex = 0;
            cboProjects.Items.Refresh();
        }
    }
}
