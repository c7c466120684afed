/*
 * Holds one talent's fixed display data, read from a JSON resource, and its progress, stored as a
 * whole dictionary of talents under one DataSerializer key. GetData returns the stored record or
 * builds and stores a new one; SelectTalent also records which talent is current. Every progress
 * setter calls saveData, which reloads the stored dictionary, puts this instance under its Id and
 * writes the dictionary back, so each change is written as it happens.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class TalentData
{
	public enum Page
	{
		Event, Achieve, Main
	}

	[System.Serializable]
	private class TalentProperties
	{
		public string name;
		public string description;
		public float position_x;
		public float position_y;
		public float scale;
		public float position_x_zoom1;
		public float position_y_zoom1;
		public float scale_zoom1;
		public float position_x_zoom2;
		public float position_y_zoom2;
		public float scale_zoom2;
	}

	[System.Serializable]
	public class PositionData
	{
		public float x;
		public float y;
		public float scale;

		public PositionData( float x, float y, float scale )
		{
			this.x = x;
			this.y = y;
			this.scale = scale;
		}

		public Vector2 vec2
		{
			get { return new Vector2( x , y ); }
		}
	}

	public string Id;
	public string Name;
	public string Description;
	public PositionData NormalPosition;
	public PositionData Zoom1Position;
	public PositionData Zoom2Position;

	private TalentData(string id)
	{
		this.Id = id;
		// Reads the resource at "<id>/TalentProperties"; the three position sets come from flat
		// JSON fields.
		TextAsset jsonFile = Resources.Load<TextAsset>( id + "/TalentProperties" );
		TalentProperties talentProperties = JsonUtility.FromJson<TalentProperties>( jsonFile.text );

		this.Name = talentProperties.name;
		this.Description = talentProperties.description;
		this.NormalPosition = 
			new PositionData(
				talentProperties.position_x,
				talentProperties.position_y, 
				talentProperties.scale
			);
		this.Zoom1Position =
			new PositionData(
				talentProperties.position_x_zoom1, 
				talentProperties.position_y_zoom1, 
				talentProperties.scale_zoom1
			);
		this.Zoom2Position =
			new PositionData(
				talentProperties.position_x_zoom2, 
				talentProperties.position_y_zoom2, 
				talentProperties.scale_zoom2
			);
	}

	private Page _currentPage;
	public Page CurrentPage
	{
		get { return this._currentPage; }
		set 
		{
			this._currentPage = value;
			saveData();
		}
	}

	/// <summary>
	/// Maps to the counter of the current page; on Main the getter gives 0 and the setter changes
	/// nothing.
	/// </summary>
	public int CurrentNumber
	{
		get
		{
			if (this._currentPage == Page.Event)
			{
				return this.CurrentEventNumber;
			}
			if (this._currentPage == Page.Achieve)
			{
				return this.CurrentAchieveNumber;
			}
			return 0;
		}
		set
		{
			if (this._currentPage == Page.Event)
			{
				this.CurrentEventNumber = value;
			}
			else if (this._currentPage == Page.Achieve)
			{
				this.CurrentAchieveNumber = value;
			}
		}
	}

	[SerializeField]
	private int _currentEventNumber = 1;
	public int CurrentEventNumber
	{
		get { return this._currentEventNumber; }
		set 
		{ 
			this._currentEventNumber = value; 
			saveData();
		}
	}

	[SerializeField]
	private int _currentAchieveNumber = 1;
	public int CurrentAchieveNumber
	{
		get { return this._currentAchieveNumber; }
		set 
		{ 
			this._currentAchieveNumber = value; 
			saveData();
		}
	}

	[SerializeField]
	private int _tvViewPercent = 0;
	public int TvViewingPercent
	{
		get { return this._tvViewPercent; }
		set 
		{ 
			this._tvViewPercent = value; 
			saveData();
		}
	}

	private bool _eventFinishFlag = false;
	public bool EventFinishFlag
	{
		get { return this._eventFinishFlag; }
		set 
		{ 
			this._eventFinishFlag = value; 
			saveData();
		}
	}

	private bool _cleared = false;
	public bool Cleared
	{
		get { return this._cleared; }
		set
		{
			this._cleared = value;
			saveData();
		}
	}

	private void saveData()
	{
		// Rereads the stored dictionary rather than keeping one in memory, so the write keeps
		// entries saved by other instances.
		Dictionary<string, TalentData> dict = getTalentDataDict();
		dict[this.Id] = this;
		DataSerializer.SetData( DataKeys.TalentDataDict.ToString() , dict, true);
	}

	public static string[] GetTalentIds()
	{
		Dictionary<string, TalentData> dict = DataSerializer.GetData<Dictionary<string,TalentData>>( DataKeys.TalentDataDict.ToString() );
		// Returns an empty array when nothing has been stored yet.
		if (dict == null) return new string[0];
		return new List<string>( dict.Keys ).ToArray();
	}

	public static TalentData GetData(string talentId = null)
	{
		if (talentId == null)
		{
			// With no id given, uses the stored current id, falling back to
			// Constants.DefaultTalentId.
			talentId = ( DataSerializer.GetData<string>( DataKeys.CurrentTalentId.ToString() , Constants.DefaultTalentId) );
		}
		TalentData ret = null;
		Dictionary<string,TalentData> dict = getTalentDataDict();
		if (dict.ContainsKey(talentId))
		{
			ret = dict[talentId];
		}
		// A talent with no stored record, or a null one, is built from its JSON and saved at once,
		// so GetTalentIds includes it afterwards.
		if( ret == null )
		{
			ret = new TalentData(talentId);
			ret.saveData();
		}
		return ret;
	}

	public static TalentData SelectTalent(string id)
	{
		// Stores the id as current before loading it, so later GetData calls with no id return
		// this talent.
		DataSerializer.SetData( DataKeys.CurrentTalentId.ToString(), id ,true);
		return GetData( id );
	}

	private static Dictionary<string, TalentData> getTalentDataDict()
	{
		Dictionary<string, TalentData> dictionary = DataSerializer.GetData<Dictionary<string,TalentData>>(DataKeys.TalentDataDict.ToString());
		// Nothing stored yet gives null here, so the caller starts from an empty dictionary.
		if (dictionary == null)
		{
			dictionary = new Dictionary<string, TalentData>();
		}
		return dictionary;
	}
}
