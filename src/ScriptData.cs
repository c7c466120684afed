/*
 * Finds the text asset for a talent's current script by name, loading each talent-and-page folder
 * from Resources once and caching the resulting array.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ScriptData
{
	protected static TextAsset loadTextAsset(string talentId)
	{
		TalentData data = TalentData.GetData(talentId);
		TextAsset[] array = loadTextAssets(talentId);
		// The name is the lowercase page plus a two-digit number, so Event and 3 give "event03";
		// the result is null when no asset matches.
		return array.Where((TextAsset ta) => ta.name == data.CurrentPage.ToString().ToLower() + string.Format("{0:D2}", data.CurrentNumber)).FirstOrDefault();
	}

	private static Dictionary<string, TextAsset[]> textAssetsDict = new Dictionary<string, TextAsset[]>();
	protected static TextAsset[] loadTextAssets(string talentId)
	{
		TalentData data = TalentData.GetData(talentId);
		// The key is also the Resources folder path, so assets live under id/Page.
		string key = string.Format("{0}/{1}", data.Id, data.CurrentPage.ToString());
		TextAsset[] ret = null;
		if (!textAssetsDict.ContainsKey(key))
		{
			ret =
				Resources.LoadAll(key, typeof(TextAsset)).
				Select(o => (TextAsset)o).ToArray();
			textAssetsDict.Add(key, ret);
		}
		else
		{
			ret = textAssetsDict[key];
		}
		return ret;
	}
}
