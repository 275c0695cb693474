/*
 * Two distinct sentinel objects, meaningful only through reference identity comparisons.
 */
namespace CielaSpike
{
	public static class Ninja
	{
		public static readonly object JumpToUnity = new object();
		public static readonly object JumpBack = new object();
	}
}
