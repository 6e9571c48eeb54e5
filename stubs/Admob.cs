// Stand-in for the AdMob plug-in (admob.Admob). There is no ad service here: removing the banner only says so.
using System;

namespace admob
{
	public class Admob
	{
		static Admob instance;

		public static Admob Instance() => instance ??= new Admob();

		public void removeBanner(string bannerName)
		{
			Console.WriteLine("[Admob] banner " + bannerName + " removed");
		}
	}
}
