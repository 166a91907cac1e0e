/*
 * Shows one of two objects according to a serialized flag; setting Checked stores the value and
 * reapplies visibility, and Start applies the inspector value once.
 */
using UnityEngine;

public class Checkbox : MonoBehaviour
{

    public GameObject objectUnchecked;
    public GameObject objectChecked;

    [SerializeField]
    private bool m_checked;

    public bool Checked
    {
        get
        {
            return m_checked;
        }
        set
        {
            SetChecked(value);
        }
    }

    private void Start()
    {
        UpdateState();
    }

    /// <summary>
    /// A null object is skipped, so a checkbox can have just one visual.
    /// </summary>
    private void UpdateState()
    {
        if (objectUnchecked != null)
        {
            objectUnchecked.SetActive(m_checked == false);
        }
        if (objectChecked != null)
        {
            objectChecked.SetActive(m_checked == true);
        }
    }

    private void SetChecked(bool value)
    {
        m_checked = value;
        UpdateState();
    }
}
