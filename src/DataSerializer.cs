/*
 * Stores values as JSON strings in PlayerPrefs and reads them back with the same settings. GetData
 * falls back to defaultValue only when the key is missing, not when the stored JSON holds null.
 * SetData calls PlayerPrefs.Save only when save is true.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// PlayerPrefsにJSONで保存する
/// </summary>
public static class DataSerializer
{
	// [Serializable]なクラスは全フィールドをそのまま読み書きし、コンストラクタやsetterは通さない
	private static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
		ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false }
	};

	public static void SetData<T> (string key, T value, bool save = false)
	{
		PlayerPrefs.SetString (key, JsonConvert.SerializeObject (value, settings));
		if (save) {
			PlayerPrefs.Save ();
		}
	}

	public static T GetData<T> (string key, T defaultValue = default(T))
	{
		if (!PlayerPrefs.HasKey (key)) {
			return defaultValue;
		}
		return JsonConvert.DeserializeObject<T> (PlayerPrefs.GetString (key), settings);
	}

	public static bool ExistsData (string key)
	{
		return PlayerPrefs.HasKey (key);
	}
}
