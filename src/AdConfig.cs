/*
 * Plain data holder for one ad entry: its name, class name, ratio and string parameters.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdConfig
{
	public string AdName;
	public string ClassName;
	public int    Ratio;
	public Dictionary<string,string> Parameters;
}
