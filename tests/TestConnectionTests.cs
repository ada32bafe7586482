/*
 * Tests that TFSService.CanConnect tells reachable from unreachable URLs, and that a failed
 * connection test leaves the saved server as the place bugs are filed. CanConnect runs through a
 * helper that closes open forms, so a dialog cannot block the run.
 */
namespace ServiceManager.TFSIntegration.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Xunit;

    public class TestConnectionTests
    {
        [Fact]
        public void CanConnectTellsAHostedServerFromAnUnreachableOne()
        {
            Assert.False(CanConnectClosingItsMessage("http://localhost:8081/tfs"));
            Assert.True(CanConnectClosingItsMessage(Host.TfsUrl));
        }

        [Fact]
        public void AFailedTestConnectionLeavesBugsFiledOnTheSavedServer()
        {
            Host.StoreSettings(Host.TfsUrl, "30");
            var bugData = new TFSBugData("1", "Title", "Description");
            bugData.CollectionValue = new KeyValuePair<Guid, string>(Host.One.InstanceId, "One");
            bugData.ProjectValue = new KeyValuePair<int, string>(3, "Api");

            Assert.False(CanConnectClosingItsMessage("http://localhost:8081/tfs"));
            // The bug must still land in collection One of the saved Host.TfsUrl server, read back
            // by the id CreateBug returns.
            Assert.Equal("Title", Host.Store(Host.One).GetWorkItem(TFSService.CreateBug(bugData)).Fields["Title"].Value);
        }

        private static bool CanConnectClosingItsMessage(string url)
        {
            // This timer ticks on the calling thread, so it fires only while a message loop runs,
            // such as a dialog opened inside CanConnect; each tick closes at most one form.
            using (var timer = new Timer { Interval = 300 })
            {
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        form.Close();
                        return;
                    }
                };
                timer.Start();
                return TFSService.CanConnect(url);
            }
        }
    }
}
