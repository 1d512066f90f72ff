using Xunit;
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    public class SmokeTest { [Fact] public void Runs() { Assert.True(true); } }
}
