/*
 * Parses one talent's event script into a list of LineData records, one per non-blank line. The
 * text asset is picked from the talent's current page and number. Callers walk the lines in order
 * with NextLine and can reread the last one with CurrentLine; the static helpers choose fade
 * timing and colour from the current page.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EventScriptData : ScriptData
{
    /// <summary>
    /// Points one past the last line returned, so 0 means nothing has been read yet.
    /// </summary>
    private int index = 0;
    private List<LineData> lineDataList = new List<LineData>();

    public EventScriptData(string talentId)
    {
        // Expects a matching text asset to exist for the talent's current page and number.
        TextAsset textAsset = loadTextAsset(talentId);
        load(textAsset);
    }

    private void load(TextAsset textAsset)
    {
		string[] lines = textAsset.text.Split('\n');
        foreach (string line in lines)
        {
            // Trim also drops a trailing carriage return left by Windows line endings, and lines
            // that end up empty are skipped.
            string l = line.Trim();
            if(l.Length == 0) continue;
			LineData lineData = convertToLineData(l);
            lineDataList.Add(lineData);
        }
    }

    /// <summary>
    /// 次の行のデータを返す。なければnullを返す
    /// </summary>
    /// <returns>The line.</returns>
    public LineData NextLine()
    {
        if(index >= lineDataList.Count) { return null; }
        else return lineDataList[index++];
    }

    /// <summary>
    /// 現在の行のデータを返す。まだ一行も読み込んでいない場合、nullを返す
    /// </summary>
    /// <returns>The line.</returns>
    public LineData CurrentLine()
    {
        if(index == 0) { return null; }
        else return lineDataList[index - 1];
    }

    /// <summary>
    /// フェードの時間を返す
    /// Achieveページの場合はとても短い時間を返す
    /// </summary>
    /// <returns>The fade time.</returns>
    /// <param name="talentData">Talent data.</param>
    public static float GetFadeTime( TalentData talentData ) {
        if( talentData.CurrentPage == TalentData.Page.Achieve )
            return 0.5f;
        else
            return 2f;
    }

    /// <summary>
    /// ページごとにフェードカラーを可変にするメソッド
    /// </summary>
    /// <returns>The fade color.</returns>
    /// <param name="talentData">Talent data.</param>
    public static Color GetFadeColor( TalentData talentData ) {
        if( talentData.CurrentPage == TalentData.Page.Achieve )
            return Color.white;
        else
            return Color.black;
    }


    /// <summary>
    /// テキストデータが一行で渡されるので、このクラス内利用したいデータタイプに用意したデータの置き場所に入れてあげる
    /// カンマでデータが区切られている
    /// 例：talentName, 台詞セリフ, 立ち絵/表情, 背景画像
    /// </summary>
    /// <returns>The line data.</returns>
    /// <param name="line">Line.</param>
    private LineData convertToLineData(string line)
    {
        // Each line needs at least two fields, name and text. Example: "A, Hi, b1/f2/zoom, room"
        // yields name A, text Hi, body and face types from b1 and f2, Zoom set, and background
        // room.
        string[] strArray = line.Split(',');
		LineData lineData = new LineData
		{
			TalentName = strArray[0].Trim(),
			Text = strArray[1].Trim()
		};
		if (3 <= strArray.Length)
		{
            string t = strArray[2].Trim();

            // Body and face are set only when there are two or more slash parts; a single part
            // leaves both at their default enum values.
            string[] talentAssetData = t.Split('/');
			if (0 < talentAssetData.Length)
			{
				if (2 <= talentAssetData.Length)
				{
					lineData.TalentBodyType = TalentImage.GetBodyType(talentAssetData[0]);
					lineData.TalentFaceType = TalentImage.GetFaceType(talentAssetData[1]);
				}
				if (3 <= talentAssetData.Length)
				{
					// Compared case-insensitively after trimming, so "Zoom" also sets the flag.
					if( talentAssetData[2].Trim().ToLower().Equals("zoom") )
						lineData.Zoom = true;
				}
			}
		}
		if (4 <= strArray.Length)
		{
			lineData.BackgroundImageName = strArray[3].Trim();
		}
        /// 選択肢データがあるかどうか？
        if (8 <= strArray.Length && strArray[4].Trim().Length > 0)
        {
            // Choices need all eight fields and a non-empty fifth one; captions and reactions are
            // stored untrimmed, unlike the other fields.
            lineData.SelectDataGood = new SelectData();
            lineData.SelectDataBad = new SelectData();

            lineData.SelectDataGood.Caption = strArray[4];
            lineData.SelectDataGood.ReAction = strArray[5];

            lineData.SelectDataBad.Caption = strArray[6];
            lineData.SelectDataBad.ReAction = strArray[7];
        }
        return lineData;
    }

    /// <summary>
    /// 各行ごとのデータクラス
    /// キャラ名、セリフ、キャラ操作情報、背景画像情報、選択肢を持たせる
    /// </summary>
    public class LineData
    {
        public string TalentName;
        public string Text;
        public TalentImage.BodyTypes TalentBodyType;
        public TalentImage.FaceTypes TalentFaceType;
		public bool Zoom;
        public string BackgroundImageName;

        public SelectData SelectDataGood;
        public SelectData SelectDataBad;
    }

    /// <summary>
    /// 選択肢クラス
    /// </summary>
    public class SelectData
    {
        public string Caption;
        public string ReAction;
    }
}
