using System;
using System.Collections.Generic;
using System.IO;
using Backend.Tests.ClientServer009;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Xunit;

namespace Backend.Tests.Plans005
{
    /// <summary>
    /// The plans' images on the server: the apply saves an image that the server lacks (GetNonExistedPlans, SavePlan), and
    /// the plans editor loads it back (ConfigProvider.GetPlan in PlansImageEditor.LoadPlanImageFromServer).
    /// </summary>
    public class PlanImagesTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly Guid _imageId = Guid.NewGuid();

        public PlanImagesTests()
        {
            _server.States.State = ServerStates.Started;
        }

        public void Dispose()
        {
            _server.Dispose();
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "Plans", _imageId.ToString());
            if (File.Exists(file))
                File.Delete(file);
        }

        [Fact]
        public void An_image_saved_by_the_apply_is_loaded_back_by_the_editor_and_only_a_configuring_user_may_save_one()
        {
            var admin = TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword);
            var editor = new ConfigProvider(_server.Url, admin, 10000);
            var image = new byte[] { 0xFF, 0xD8, 1, 2, 3 };
            Assert.Equal(new List<Guid> { _imageId }, editor.GetNonExistedPlans(new List<Guid> { _imageId }));
            Assert.Null(editor.GetPlan(_imageId));

            new ConfigProviderRequestSender(_server.Url, admin, 10000).SavePlan(image, _imageId);

            Assert.Equal(image, editor.GetPlan(_imageId));
            Assert.Empty(editor.GetNonExistedPlans(new List<Guid> { _imageId }));
            var operatorLogin = TestServer.Credentials("operator", "op");
            Assert.Equal(image, new ConfigProvider(_server.Url, operatorLogin, 10000).GetPlan(_imageId));
            Assert.Throws<ConfigProviderNoRigthsToConfigureException>(() =>
                new ConfigProviderRequestSender(_server.Url, operatorLogin, 10000).SavePlan(new byte[] { 9 }, _imageId));
            Assert.Equal(image, editor.GetPlan(_imageId));
        }
    }
}
