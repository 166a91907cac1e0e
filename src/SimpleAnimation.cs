using UnityEngine;

/// <summary>
/// Gently bobs the object around its resting place while Active; switching it off puts the object
/// back at rest.
/// </summary>
public class SimpleAnimation : MonoBehaviour
{
	[SerializeField]
	private Vector3 m_Amplitude = new Vector3(0f, 0.25f, 0f);
	[SerializeField]
	private float m_Period = 1.5f;
	[SerializeField]
	private bool m_Active = true;

	private Vector3 mRestPosition;
	private float mTime;

	public bool Active
	{
		get { return m_Active; }
		set
		{
			if (m_Active == value)
				return;
			m_Active = value;
			mTime = 0f;
			transform.localPosition = mRestPosition;
		}
	}

	void Awake()
	{
		mRestPosition = transform.localPosition;
	}

	void Update()
	{
		if (!m_Active)
			return;
		mTime += Time.deltaTime;
		transform.localPosition = mRestPosition + m_Amplitude * Mathf.Sin(mTime * 2f * Mathf.PI / m_Period);
	}
}
