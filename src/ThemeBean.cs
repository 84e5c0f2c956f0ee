/*
 * Plain data holder with two public string fields and no logic.
 */
using UnityEngine;

public class ThemeBean
{
	public string pkgname;
	public string downurl;
}
