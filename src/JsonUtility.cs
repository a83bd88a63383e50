using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Reads JSON from Resources and keeps JSON under a key through PlayerPrefs.
/// </summary>
public static class JsonUtility
{
	public static T LoadFromResources<T>(string path)
	{
		TextAsset asset = Resources.Load(path) as TextAsset;
		return JsonConvert.DeserializeObject<T>(asset.text);
	}

	public static void SaveToLocal<T>(T obj, string key)
	{
		PlayerPrefs.SetString(key, JsonConvert.SerializeObject(obj));
	}

	// Returns null when nothing is kept under key.
	public static T LoadFromLocal<T>(string key) where T : class
	{
		if (!PlayerPrefs.HasKey(key)) {
			return null;
		}
		return JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(key));
	}
}
