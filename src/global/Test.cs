/*
 * Declares an empty class Test inside a namespace named global.
 */
namespace @global
{
	class Test
	{
		public Test ()
		{
		}
	}
}
