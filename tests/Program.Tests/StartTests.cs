using UnityEngine.StandIn;
using VELSALIO;
using Xunit;

namespace Program.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void MainSceneStartsAndOpensTheLoginPopup()
        {
            Scenes.Load("Main");
            RunUntil(() => Find<IVLoginPopup>() != null, 10f, "the login popup");
            Assert.NotNull(IVUtil.GetIVMain());
        }
    }
}
