/*
 * Data holder for one ad category: its switch type, interval and list of ad entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdSwitcherConfig
{
	public string Category;
	public AdSwitchType SwitchType;
	public int Interval;
	public List<AdConfig> AdConfigList;
}
