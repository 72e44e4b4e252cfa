using Xunit;
namespace JalviVio.Tests { public class Placeholder { [Fact] public void Runs() { Assert.True(true); } } }
