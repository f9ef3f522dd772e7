/*
 * A map loot box that can be opened once the player's current level reaches its map, level and
 * sublevel. A click checks the connection and whether the box ID is already among the opened
 * boxes. It then asks the backend for three gems, and only after that grant succeeds is the box ID
 * saved as opened. Used blocks repeat clicks while the request is pending.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Valvirex.API;

public class LootBoxUI : MonoBehaviour, IPointerClickHandler
{
	public int map;
	public int level;
    public int sublevel;
    
    [Header("LootBoxID")]
    [SerializeField] string LootBoxID;
    /// <summary>
    /// An inspector button that runs OnInspectorButtonClicked, giving the box a new ID.
    /// </summary>
    [InspectorButton("OnInspectorButtonClicked")]
	public bool Generate;

    public UnityEvent OnClick;
	public GameObject activeEffect;
    private bool Used;

    private void OnInspectorButtonClicked()
    {
        // IDs are BOX- followed by 20 random letters and digits.
        LootBoxID = "BOX-" + RandomString(20);
    }

	public string ID
	{
		get { return LootBoxID; }
	}
	
	void Start()
	{
	}

	void Update()
	{
        
		LevelID id = PlayerData.currentLevel;
		// The box becomes available when its map comes before the current map, when it is on the
		// same map with an earlier level, or when the map and level match and its sublevel is not
		// past the current one. With a current level of 2/3/2, for example, boxes 2/3/1 and 1/9/9
		// qualify, but 2/3/3 does not.
		if((map == id.map && level == id.level&& sublevel <= id.sublevel && !Used) || (map < id.map  && !Used)|| (map == id.map && level < id.level && !Used))//only open when all valvirex is done
        {
			// Update only ever switches the effect on.
			activeEffect.SetActive(true);
        }
	}

    public void OnPointerClick(PointerEventData eventData)
    {
		LevelID id = PlayerData.currentLevel;
		if((map == id.map && level == id.level && sublevel <= id.sublevel && !Used) || (map < id.map && !Used)|| (map == id.map && level < id.level && !Used))//only open when all valvirex is done
        {
			StartCoroutine(Singleton<ConnectionManager>.Instance.CheckInternetConnection(internetConnection => 
			{
				// The box opens only when there is a connection and this ID is not already
				// recorded as opened in the player's progress.
				if(internetConnection && !PlayerData.progress.user.OpenedBoxes.Contains(LootBoxID))
				{
					GetComponent<Animator>().SetTrigger("Click");
					Singleton<MapTheme>.Instance.OnLootBoxUIClick(this);
                    GivePlayerGems(3);
                    // Used is set before the backend answers, so repeat clicks are ignored while
                    // gems are being granted.
                    Used = true;
                    AnalyticsController.LogEventLootBoxOpened(LootBoxID);
                    
				}
			}));
        }
	}

    private void SaveOpenedLootBox()
    {
		string userId = PlayerPrefs.GetString("UserID", null);
        Users.LootBoxRequest lootBoxRequest = new Users.LootBoxRequest()
        {
            credentials = Authentication.GetDeviceCredentials(false),
            opened_lootbox_id = LootBoxID
        };

        Users.Put(userId, lootBoxRequest, user =>
        {
        },
        (errorCode, param, errorMessage) =>
        {
            // Only a 409 error code is logged; other errors are dropped silently.
            if(errorCode == 409)
            {
                Debug.Log("Error saving opened_lootboc_id to backend");
            }
        });
    }

	public void GivePlayerGems(int amount)
    {
		string userId = PlayerPrefs.GetString("UserID", null);
        Users.GetGemsRequest getGemsRequest = new Users.GetGemsRequest()
        {
            credentials = Authentication.GetDeviceCredentials(false),
            gems = amount
        };

        Users.Put(userId, getGemsRequest, user =>
        {
            // The local gem count rises by the requested amount instead of reading a total from
            // the response.
            PlayerData.currentUser.gems += amount;
            // The box is saved as opened only once its gems are granted.
            SaveOpenedLootBox();
        },
        (errorCode, param, errorMessage) =>
        {
            if(errorCode == 409)
            {
                Debug.Log("Error getting gems from backend");
            }
            // Any failure clears Used, so the box can be clicked again.
            Used = false;
        });
    }

    private string RandomString(int length) 
	{
		const string characters = "qwertyuiopasdfghjklzxcvbnmQWERTYUIOPASDFGHJKLZXCVBNM1234567890";
		string result = string.Empty;
		for (int i = 0; i < length; i++)
		{
			// Random.Range with int bounds excludes the upper bound, so every index stays inside
			// the characters string.
			result += characters[UnityEngine.Random.Range(0, characters.Length)];
		}

		return result;
    }
}
