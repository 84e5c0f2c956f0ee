/*
 * Declares an empty Menu class whose only member is a parameterless constructor.
 */
namespace AssemblyCSharp
{
	public class Menu
	{
		public Menu ()
		{
		}
	}
}
