/*
 * Runs the post-game shards popup. Awake rolls 3 to 5 earned shards, shows that many shard
 * objects, and starts a slider at the user's stored shards out of 10. UpdateShardsBar adds the
 * earned shards to the slider, and ValueChange retargets the animation. Update then moves the
 * drawn fill and handle toward the target, playing particles while it moves and starting the gem
 * reward animations when the target is 10. Continue raises PostGameEvent and sends the shards to
 * the server.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using Valvirex.API;

public class ShardsController : PopupPanel {
    [SerializeField]
    private Button continueButton;

    [SerializeField]
    private TextMeshProUGUI shardCountText;

    [SerializeField]
    private List<GameObject> shards;

    [SerializeField]
    private GameObject shardGlow;

    [SerializeField]
    private GameObject gem;

    [SerializeField]
    private GameObject gemReward;

    [SerializeField]
    private GameObject rewardRays;

    private Slider _slider;

    private RectTransform _fillRect;

    private RectTransform _handleRect;   

    private float _targetValue;

    private float _currValue;

    /// <summary>
    /// Rolled once in Awake: 3, 4 or 5.
    /// </summary>
    public int _shardsEarned;

    private int _currentShards;

    public Sprite NormalBg;
    public Sprite FullBarBg;

    /// <summary>
    /// While false, Update rewrites the "GemCount" label from the user's gems every frame. The
    /// field is static and reset to false in Awake.
    /// </summary>
    public static bool lockGemCountText;

    private void Awake() {
        continueButton.onClick.AddListener(OnContinueButtonClick);

        _slider = GetComponent<Slider>();
        _slider.value = PlayerData.currentUser.shards;
        // Slider changes, such as those from UpdateShardsBar, feed ValueChange, which sets a new
        // target.
        _slider.onValueChanged.AddListener((float a) => ValueChange());
        shardCountText.text = (_slider.value) + "/10";
        lockGemCountText = false;


        _fillRect = _slider.fillRect;
        _handleRect = _slider.handleRect;
        // The drawn value starts equal to the target, so nothing animates until the slider moves.
        _targetValue = _currValue = _slider.value;
        _currentShards = (int)(_currValue);

        //Stop the particle system at the beginning
        _handleRect.GetChild(0).GetComponent<ParticleSystem>().Stop();

        _shardsEarned = Random.Range(3, 6);

        //Sets unearned Shards 4,5 inactive
        for (int i = 5; i > _shardsEarned; i--) {
            // For example, 3 earned hides shards[4] and shards[3]; 5 earned hides none. The list
            // needs at least 5 entries.
            shards[i - 1].SetActive(false);
        }
    }

    private void Start() {
        shards[0].GetComponent<Animator>().SetTrigger("PopGem");
        shardGlow.GetComponent<Animator>().SetBool("Glow", true);

    }


    public int GetCurrentShardsCount() {
        return _currentShards;
    }

    public void UpdateCurrentShardsCount() {
        _currentShards++;
    }

    public void ValueChange() {
        _targetValue = _slider.value;
        //Set particle system as active for the time we need the particles to be playing
        _handleRect.GetChild(0).GetComponent<ParticleSystem>().Play();
    }

    public void UpdateShardsBar() {

        // Slider clamps its value to maxValue, so 8 stored plus 4 earned stops at the maximum.
        _slider.value += _shardsEarned;
        UpdateShardsBarUi();
    }

    private void Update() {

        // MoveTowards never overshoots and moves at most 4 units per second, so going from 6 to 9
        // takes 0.75 s.
        _currValue = Mathf.MoveTowards(_currValue, _targetValue, 4f * Time.deltaTime);
        UpdateShardsBarUi();

        //check if values are the equal
        if (_currValue.Equals(_targetValue)) {
            //if they are the equal then deactivate child particle system
            _handleRect.GetChild(0).GetComponent<ParticleSystem>().Stop();

            //if the diamond bar is full set the sprite for diamond bar and set animation for falling diamond 
            if (_targetValue.Equals(10)) {
                gem.GetComponent<Image>().sprite = FullBarBg;
                gemReward.GetComponent<Animator>().SetTrigger("StartAnimation");
                rewardRays.GetComponent<Animator>().SetBool("ShowRays", true);
            }
        }

        if (lockGemCountText == false) {
            GameObject.Find("GemCount").GetComponent<TextMeshProUGUI>().text = PlayerData.currentUser.gems.ToString();
        }

    }

    private void UpdateShardsBarUi() {

        Vector2 fillAnchorMax = _fillRect.anchorMax;
        // Drawn progress is a fraction of maxValue clamped to 0..1. The handle's min and max
        // anchors get the same x, so it sits on the fill's edge.
        fillAnchorMax.x = Mathf.Clamp01(_currValue / _slider.maxValue);
        _fillRect.anchorMax = fillAnchorMax;

        Vector2 handleAnchorMax = _handleRect.anchorMax;
        Vector2 handleAnchorMin = _handleRect.anchorMin;
        handleAnchorMax.x = Mathf.Clamp01(_currValue / _slider.maxValue);
        handleAnchorMin.x = Mathf.Clamp01(_currValue / _slider.maxValue);
        _handleRect.anchorMax = handleAnchorMax;
        _handleRect.anchorMin = handleAnchorMin;
    }

    private void PostShards(int earnedShards) {
        // The user id comes from PlayerPrefs key "UserID".
        Valvirex.API.Users.Put(PlayerPrefs.GetString("UserID", null), new Valvirex.API.Users.GetShardsRequest {
            credentials = Authentication.GetDeviceCredentials(false),
            shards = earnedShards
        }, (Valvirex.API.Users.User user) => {
            // On success, 8 stored plus 4 earned gives 12, which becomes 2 shards and adds one
            // gem.
            PlayerData.currentUser.shards += earnedShards;
            if (PlayerData.currentUser.shards >= 10) {
                int shardsLeftOver = PlayerData.currentUser.shards % 10;
                PlayerData.currentUser.shards = shardsLeftOver;
                PlayerData.currentUser.gems += 1;
            }
        }, (long errorCode, string param, string errorMessage) => {
            // On error, the shards are added and stored for offline sync, without wrapping at 10.
            // It uses the _shardsEarned field, which equals the argument when called from
            // OnContinueButtonClick.
            PlayerData.currentUser.shards += _shardsEarned;
            GlobalController.UpdateShardsOffline(_shardsEarned);
            GlobalController.SaveCachedUser(PlayerData.currentUser);
        });
    }

    private void OnContinueButtonClick() {
        Singleton<EventManager>.Instance.Invoke(new PostGameEvent(false, true));
        PostShards(_shardsEarned);
    }
}
