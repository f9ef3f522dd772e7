/*
 * Shows lives and gem counts. Lives update from LivesCountChangedEvent, and Refresh reloads both
 * values on request.
 */
using UnityEngine;
using TMPro;

public class PointsController : Singleton<PointsController>
{
    public TextMeshProUGUI Lives;
    public TextMeshProUGUI Gems;

    private void Start()
    {
        Singleton<EventManager>.Instance.AddListener<LivesCountChangedEvent>(OnLivesCountChanged);
    }

    /// <summary>
    /// Reads currentUser.gems without a null check, so a user must be loaded first.
    /// </summary>
    public void Refresh()
    {
        Lives.text = LivesController.Count.ToString();
        Gems.text = PlayerData.currentUser.gems.ToString();
    }

    void RefreshLives(int currentLivesCount)
    {
        Lives.text = currentLivesCount.ToString();
    }

    void OnLivesCountChanged(LivesCountChangedEvent e)
    {
        RefreshLives(e.CurrentLivesCount);
    }
}
