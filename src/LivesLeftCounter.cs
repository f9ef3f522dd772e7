/*
 * Shows lives left by using the label's starting text as a format string and filling it with the
 * count from each LivesCountChangedEvent.
 */
using UnityEngine;
using TMPro;

public class LivesLeftCounter : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI text;

	private string formatString;

	void Awake()
	{
		// The initial text is kept as the template, so "{0} lives" with Refresh(3) becomes "3
		// lives".
		formatString = text.text;
		Singleton<EventManager>.Instance.AddListener<LivesCountChangedEvent>(OnLivesCountChanged);
	}

	public void Refresh(int livesLeftCount)
	{
		text.text = string.Format(formatString, livesLeftCount);
	}

	private void OnLivesCountChanged(LivesCountChangedEvent e)
	{
		Refresh(e.CurrentLivesCount);
	}
}
