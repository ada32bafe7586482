namespace ServiceManager.TFSIntegration.Tests
{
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

        private static bool CanConnectClosingItsMessage(string url)
        {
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
