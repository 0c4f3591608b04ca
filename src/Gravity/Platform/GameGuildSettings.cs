namespace Gravity.Platform
{
	public enum PlatformType
	{
		None,
		Test,
		Msy,
		Ios,
	}

	public static class GameBuildSettings
	{
#if TEST
		public const PlatformType Platform = PlatformType.Test;
#elif MSY
		public const PlatformType Platform = PlatformType.Msy;
#elif IOS
		public const PlatformType Platform = PlatformType.Ios;
#else
		public const PlatformType Platform = PlatformType.None;
#endif
	}
}
