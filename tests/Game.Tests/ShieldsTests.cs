using core.configs;
using Xunit;

namespace Game.Tests
{
    public class ShieldsTests
    {
        [Fact]
        public void OneShieldAbsorbsTheFirstImpactAndBreaksOnTheSecond()
        {
            Shields.ResetShields();

            Shields.HitShields();
            Assert.True(Shields.CheckShieldIntegrity());
            Assert.True(Shields.IsShieldZero());

            Shields.HitShields();
            Assert.False(Shields.CheckShieldIntegrity());

            Shields.RefillShield();
            Assert.Equal(1, Shields.GetShieldStatus());
        }
    }
}
