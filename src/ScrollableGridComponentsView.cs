/*
 * Lays out copies of a prefab in a grid inside a ScrollRect's content, row by row from the top
 * left. Awake caches the RectTransforms that InitComponents needs, so this object needs a
 * ScrollRect with a content object. Start runs the layout once. Each copy that carries a Component
 * subclass receives its index, and the content grows tall enough to hold every row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;




public class ScrollableGridComponentsView : MonoBehaviour
{

	[Serializable]
	public class Margins
	{

		/// <summary>
		/// 対象コンポーネントの上部マージン
		/// </summary>
		[SerializeField]
		public float Top;


		/// <summary>
		/// 対象コンポーネントの下部マージン
		/// </summary>
		[SerializeField]
		public float Buttom;


		/// <summary>
		/// 対象コンポーネントの左部マージン
		/// </summary>
		[SerializeField]
		public float Left;


		/// <summary>
		/// 対象コンポーネントの右部マージン
		/// </summary>
		[SerializeField]
		public float Right;

	}


	/// <summary>
	/// スクロールビュー内に表示する各コンポーネントの基底クラス
	/// </summary>
	public abstract class Component : MonoBehaviour
	{
		public abstract void InitComponent (int index);
	}


	public GameObject ComponentPrefab;

	public int NumberOfColumnPerRow;

	public int NumberOfComponents;

	public Margins Margin;


	private RectTransform rectTransform;

	private ScrollRect scrollRect;

	private RectTransform contentRT;




	void Awake ()
	{
		rectTransform = GetComponent<RectTransform> ();
		scrollRect = GetComponent<ScrollRect> ();
		contentRT = scrollRect.content.GetComponent<RectTransform> ();
	}


	void Start ()
	{
		InitComponents ();
	}


	public void InitComponents ()
	{
		Vector2 compSize = ComponentPrefab.GetComponent<RectTransform> ().sizeDelta;
		float viewWidth = rectTransform.rect.width;
		// One gap is shared by every space between and beside the columns: a width of 1000,
		// margins of 50 each and three columns 200 wide give (1000 - 100 - 600) / 4 = 75.
		float levelSpace = (
			(viewWidth - Margin.Left - Margin.Right - compSize.x * NumberOfColumnPerRow) / (NumberOfColumnPerRow + 1)
		);
		float nextX = levelSpace + Margin.Left;
		float nextY = levelSpace + Margin.Top;


		for (int i = 0; i < NumberOfComponents; i++) {
			// Every NumberOfColumnPerRow items the layout starts a new row, one item height plus
			// one gap lower, so the column count must be above zero.
			if (i > 0 && i % NumberOfColumnPerRow == 0) {
				nextX = levelSpace + Margin.Left;
				nextY += compSize.y + levelSpace;
			}

			GameObject obj = Instantiate (ComponentPrefab);
			RectTransform objRT = obj.GetComponent<RectTransform> ();

			objRT.SetParent (contentRT);
			objRT.localScale = Vector2.one;
			// A top-left anchor and pivot make anchoredPosition the item's top-left corner, so y
			// is negated to move down the content.
			objRT.anchorMin = new Vector2 (0f, 1f);
			objRT.anchorMax = new Vector2 (0f, 1f);
			objRT.pivot = new Vector2 (0f, 1f);
			objRT.anchoredPosition = new Vector2 (nextX, -nextY);

			Component comp = obj.GetComponent<Component> ();
			if (comp != null) {
				comp.InitComponent (i);
			}

			nextX += compSize.x + levelSpace;
		}

		// nextY is the top of the last row, so adding one item height, a gap and the bottom margin
		// gives the full height; the width is kept.
		float contentHeight = (nextY + compSize.y + levelSpace + Margin.Buttom);
		contentRT.sizeDelta = new Vector2 (contentRT.sizeDelta.x, contentHeight);
	}


}
