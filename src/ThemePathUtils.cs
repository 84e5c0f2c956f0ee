/*
 * Declares an empty class whose only member is an empty constructor.
 */
using UnityEngine;

public class ThemePathUtils
{
	public ThemePathUtils()
	{

	}
}
