using System.Globalization;
using MDT4000DotNetInterface;
using Xunit;

namespace MDT4000DotNetInterface.Tests
{
	public class MotionTests
	{
		[Fact]
		public void SetsAndReadsTheMaximumTorque()
		{
			using StubConnection connection = new StubConnection();
			MDT4000Control control = connection.Control;

			Assert.Equal( CommandResultEnum.CommandAccepted, control.SetMaxTorque_percent( 75 ) );
			Assert.Equal( 75, control.GetMaxTorque_percent() );

			Assert.Equal( CommandResultEnum.CommandFailed, control.SetMaxTorque_percent( 150 ) );
			Assert.Equal( 75, control.GetMaxTorque_percent() );
		}

		[Fact]
		public void StepsByTheStepSizeEitherWay()
		{
			CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo( "de-DE" );
			using StubConnection connection = new StubConnection();
			MDT4000Control control = connection.Control;

			Assert.Equal( CommandResultEnum.CommandAccepted, control.SetStepSize( 2.5 ) );
			Assert.Equal( 2.5, control.GetStepSize() );

			Assert.Equal( CommandResultEnum.CommandAccepted, control.Step( RotationDirection.CW ) );
			connection.WaitWhileMoving();
			Assert.Equal( CommandResultEnum.CommandAccepted, control.Step( RotationDirection.CW ) );
			connection.WaitWhileMoving();
			Assert.Equal( 5, control.GetCurrentPosition_absDeg() );

			control.SetCurrentPositionAsZero();
			Assert.Equal( CommandResultEnum.CommandAccepted, control.Step( RotationDirection.CCW ) );
			connection.WaitWhileMoving();
			// From zero, a CCW step targets Wrap(0 - 2.5); -2.5 % 360 is -2.5, and adding 360
			// gives 357.5.
			Assert.Equal( 357.5, control.GetCurrentPosition_absDeg() );

			Assert.Equal( CommandResultEnum.CommandFailed, control.Step( RotationDirection.Invalid ) );
		}

		[Fact]
		public void MovesStopsAndGoesToPositions()
		{
			CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo( "de-DE" );
			using StubConnection connection = new StubConnection();
			MDT4000Control control = connection.Control;

			Assert.Equal( CommandResultEnum.CommandAccepted, control.GotoAbsPosition( 90, RotationDirection.CW ) );
			Assert.True( control.IsSystemMoving() );
			Assert.Equal( CommandResultEnum.CommandFailed, control.GotoHome() );

			control.StopMotion();
			Assert.False( control.IsSystemMoving() );
			// SET MOVEABORT freezes the position wherever the move had got to, which lies between
			// the start at 0 and the target at 90.
			Assert.InRange( control.GetCurrentPosition_absDeg(), 0, 90 );

			Assert.Equal( CommandResultEnum.CommandAccepted, control.SetCurrentPositionAsZero() );
			Assert.Equal( 0, control.GetCurrentPosition_absDeg() );

			Assert.Equal( CommandResultEnum.CommandAccepted, control.GotoClosestPosition( 350 ) );
			connection.WaitWhileMoving();
			Assert.Equal( 350, control.GetCurrentPosition_absDeg() );

			// From 350 the clockwise distance to 0 is Wrap(0 - 350) = 10, which is at most 180, so
			// home is reached by turning CW.
			Assert.Equal( CommandResultEnum.CommandAccepted, control.GotoHome() );
			connection.WaitWhileMoving();
			Assert.Equal( 0, control.GetCurrentPosition_absDeg() );
		}
	}
}
