using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The car park's button group: holds the sprites that mark the selected parking space and clears
/// that mark from every button in the group.
/// </summary>
public class CarParkElementsManager : MonoBehaviour
{
	public static CarParkElementsManager current { get; private set; }

	[SerializeField]
	private Sprite m_Checked;
	[SerializeField]
	private Sprite m_Unchecked;

	public Sprite Checked
	{
		get { return m_Checked; }
	}

	void Awake()
	{
		current = this;
	}

	void OnDestroy()
	{
		if (current == this)
			current = null;
	}

	/// <summary>
	/// Every button of the group that shows the checked sprite gets the unchecked one.
	/// </summary>
	public void UncheckAll()
	{
		foreach (Button btn in GetComponentsInChildren<Button>(true))
		{
			Image image = btn.image;
			if (image != null && image.sprite == m_Checked)
				image.sprite = m_Unchecked;
		}
	}
}
