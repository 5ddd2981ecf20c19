// The start (job 1): from scene 0 through the login to the main game.
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class StartTests
	{
		[Fact]
		public void GuestReachesTheMainGameWithTheServersPlayer()
		{
			using (var game = new GameRun().Start())
			{
				Assert.True(game.Logged("Spin bar: 50/50 spins"));
				Assert.NotNull(LoginResponseContainer.LoginResponse);
				Assert.Equal(50, LoginResponseContainer.LoginResponse.PlayerState.Spins);
			}
		}
	}
}
