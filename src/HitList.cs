/*
 * Manages a single-instance panel of car-type icons with counts. UpdateHitList changes the count
 * of a car type already listed, or creates an item from the hitListItem template and places it in
 * rows of four. UpdateHitListOrder rewrites the existing items in place to follow a given order.
 * The panel stays transparent until the active player car has crashed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HitList : MonoBehaviour {

	public GameObject		hitListPanel;
	public GameObject		hitListItem;
	public CanvasGroup		hitListPanelCanvasGroup;
	public GameObject[] rows;
	public List<Sprite> UI_Cars;

	/// <summary>
	/// Set in Awake and cleared on destroy only while it still points at this object, so an old
	/// instance cannot clear a newer one.
	/// </summary>
	public static HitList msInstance;
	private List<HitListElement> mList = new List<HitListElement>();

	private static readonly int msItemsPerRow = 4;
	
	public struct HitListElement
	{
		public Image	image;
		public string	carType;
		public Text		text;
	}

	public static HitList Instance
	{
		get { return msInstance; }
	}

	void Awake()
	{
		msInstance		= this;
	}

	void OnDestroy()
	{
		if (msInstance == this)
		{
			msInstance = null;
		}
	}
	// Use this for initialization
	void Start () 
	{
		hitListPanelCanvasGroup.alpha = 0;
	}

	void Update()
	{
		PlayerCar pc = PlayerCar.active;
		if (pc != null)
		{
			if(pc.car.HasCrashed)
			{
				hitListPanelCanvasGroup.alpha = 1;
			}
		}
	}

	public void UpdateHitList(string carType, int value)
	{
		int i;

		for (i = 0; i < mList.Count; i++)
		{
			HitListElement existing = mList[i];
			if (existing.carType == carType)
			{
				// Only the count text changes; the sprite set when the item was created stays.
				existing.text.text = value.ToString();
				return;
			}
		}

		var newItem = GameObject.Instantiate(hitListItem);

		Image image = newItem.GetComponent<Image>();
		// Null when no sprite in UI_Cars has the car type as its name.
		image.sprite = FindSprite(carType);

		image.color = new Color(255,255,255,255);

		Text text = newItem.GetComponentInChildren<Text>();
		text.text = value.ToString();

		Shadow shadow = text.gameObject.AddComponent<Shadow>();
		shadow.effectDistance = new Vector2(1.5f, -1.5f);

		var element = new HitListElement();
		element.carType = carType;
		element.image = image;
		element.text = text;

		// The row comes from the count before Add, which is the new item's index: the fifth item
		// (count 4) goes to row 1.
		int rowIndex = mList.Count / msItemsPerRow;
		if (rowIndex < rows.Length)
		{
			newItem.transform.SetParent(rows [rowIndex].transform);
		}
		else
		{
			// Without a free row the item stays unparented, but it is still added to mList.
			Debug.LogError ("ERROR: not enough rows");
		}

		// Resets local z to 0 while keeping the local x and y that SetParent left.
		newItem.transform.localPosition = new Vector3 (newItem.transform.localPosition.x, newItem.transform.localPosition.y, 0.0f);
		mList.Add(element);

		newItem.transform.localScale = Vector3.one;
	}


	/// <summary>
	/// Rewrites the first order.Count elements in place, so order must not be longer than mList;
	/// elements after that keep their values.
	/// </summary>
	public void UpdateHitListOrder(List<PlayerCar.CrashedCar> order)
	{
		for (int i = 0; i < order.Count; i++)
		{
			HitListElement element = mList[i];
			PlayerCar.CrashedCar crash_car = order[i];

			element.carType			  = crash_car.type;
			element.image.sprite	  = FindSprite (order[i].type); 
			element.text.text		  = crash_car.num.ToString();

			// HitListElement is a struct, so the copy is written back to keep the new carType for
			// later lookups.
			mList[i] = element;
		}
	}

	private Sprite FindSprite(string carType)
	{
		for(int i=0; i < UI_Cars.Count; i++)
		{
			if(UI_Cars[i].name == carType)
			{
				return UI_Cars[i];
			}
		}
		return null;
	}

			
}
