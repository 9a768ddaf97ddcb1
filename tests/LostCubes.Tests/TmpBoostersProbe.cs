using System;
using System.Reflection;
using LostCubesHost;
using Xunit;
using Xunit.Abstractions;
namespace LostCubes.Tests
{
	public class TmpBoostersProbe
	{
		readonly ITestOutputHelper o;
		public TmpBoostersProbe(ITestOutputHelper o) { this.o = o; }
		[Fact]
		public void Probe()
		{
			for (int k = 0; k < 2; k++)
			{
				BoosterTests.ToMap(2);
				Game.Tap("GoldPanel/Button");
				Game.Wait(1f);
				o.WriteLine("ready " + PurchaseUtility.IsReady);
				var t = typeof(GoogleIAB).Assembly.GetType("StandInCallbacks");
				var r = t.GetField("_runner", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				o.WriteLine("runner null? " + (r == null) + " unity-null " + ((UnityEngine.Object)r == null));
				Game.Tap("Panel2/ButtonBuy");
				Game.Wait(0.5f);
				o.WriteLine("alert " + (EtceteraAndroid.ShownAlert == null ? "none" : EtceteraAndroid.ShownAlert[0]));
				o.WriteLine(Game.Look());
				if (EtceteraAndroid.ShownAlert != null) Game.Answer("Ok");
				Game.Wait(1f);
			}
		}
	}
}
