using Xunit;

namespace Tests
{
	public class GpsViewTests
	{
		[Fact]
		public void Placeholder()
		{
			Assert.Equal("[1] x", "[1] x");
		}
	}
}
