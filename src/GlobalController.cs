/*
 * Runs the app-wide startup and offline flow. It stores configs, users, progress and puzzle boards
 * as JSON in PlayerPrefs, with most keys suffixed by the locale. It chains coroutines that log in,
 * sync offline changes and refresh data from the server, falling back to cached or bundled data.
 * InitializePlayerCoroutine, which LoadMap passes to the loading controller, runs login, offline
 * sync, config, progress, level detection, board fetch and played-board bookkeeping in that order.
 * PlayerData holds the shared state, and the static DownloadingInProgress counter ties the
 * per-board download coroutines to the final save of played boards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valvirex.API;
using System.Linq;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Events;
using Newtonsoft.Json;

public class GlobalController : Singleton<GlobalController>
{

	PointsController pointsController;

	/// <summary>
	/// Values are used as indexes into GameServerURLs, so the enum order and the list order must
	/// stay aligned.
	/// </summary>
	public enum GameServer
	{
		DEV = 0,
		STAGGING,
		PROD,
		OFFLINE
	}

	private static readonly List<string> GameServerURLs = new List<string>()
	{
		"https://puzzles-dev.example",
		"https://puzzles-staging.example",
		"https://puzzles.example",
		string.Empty
	};

	/// <summary>
	/// Casts Server to int to pick the URL, so OFFLINE maps to the fourth entry.
	/// </summary>
	public string GetCurrentServer()
	{
		return GameServerURLs[(int) Server];
	}

	public GameServer Server;

	[Header("Debug")]
	[Tooltip("Use Context Menu to reset PlayerPrefs")]
	public string AlternativeUserID;

	/// <summary>
	/// Handler run on Escape when no override is set; Start and LoadMap both reset it to Exit.
	/// </summary>
	public UnityAction OnBackPressed;
	/// <summary>
	/// When non-null, it takes precedence over OnBackPressed; LoadMap clears it.
	/// </summary>
	public UnityAction OverrideOnBackPressed;
	public static bool HasLaunched;
	public static int LatestPlayedSubIndex = 0;
	/// <summary>
	/// Count of board downloads still awaiting a server reply; WaitForAllProgressCrozzle polls it
	/// until it reaches zero before saving the played boards.
	/// </summary>
	public static int DownloadingInProgress = 0;

	/// <summary>
	/// Set by LoginCoroutine when it went through SetUpAuth; tells UpdateUserFromOffline to add the
	/// offline gem value to the local user, and is cleared once that step finishes.
	/// </summary>
	bool shouldUpdateCurrentUserGemsFromOffline = false;

	int GameRequested;

	/// <summary>
	/// Drops the per-locale queue of games recorded while offline; called once the batch upload
	/// succeeds.
	/// </summary>
	public static void ClearOfflineMode()
	{
		PlayerPrefs.DeleteKey("PlayedOnOfflineMode" + PlayerData.LongLocale);
	}

	/// <summary>
	/// Reads the queued offline game results for the current locale; a null deserialization result
	/// becomes an empty list, so callers can iterate without checks.
	/// </summary>
	public static List<Games.GameRequest> LoadPlayedOnOfflineMode()
	{

		List<Games.GameRequest> requests = JsonConvert.DeserializeObject<List<Games.GameRequest>>(PlayerPrefs.GetString("PlayedOnOfflineMode" + PlayerData.LongLocale));
		if (requests == null)
		{
			requests = new List<Games.GameRequest>();
		}

		return requests;
	}

	/// <summary>
	/// Appends without checking for duplicates, rewrites the whole queue and flushes it to disk at
	/// once.
	/// </summary>
	public static List<Games.GameRequest> AddPlayedOnOfflineMode(Games.GameRequest request)
	{

		List<Games.GameRequest> requests = LoadPlayedOnOfflineMode();

		requests.Add(request);

		string stringRequests = JsonConvert.SerializeObject(requests);

		PlayerPrefs.SetString("PlayedOnOfflineMode" + PlayerData.LongLocale, stringRequests);
		PlayerPrefs.Save();

		return requests;

	}

	// Config

	public static Config LoadCachedConfig()
	{

		// Returns null when no config was cached, and ConfigCoroutine then falls back to a
		// built-in default.
		return JsonConvert.DeserializeObject<Config>(PlayerPrefs.GetString("CachedConfig"));
	}

	/// <summary>
	/// Returns its argument so callers can cache and assign in one expression, as ConfigCoroutine
	/// does.
	/// </summary>
	public static Config SaveCachedConfig(Config config)
	{

		string stringConfig = JsonConvert.SerializeObject(config);

		PlayerPrefs.SetString("CachedConfig", stringConfig);
		PlayerPrefs.Save();

		return config;
	}

	/// <summary>
	/// Puts one played board into PlayerData.pastValvirex, taking it from the locally cached played
	/// boards when its id is there and otherwise requesting it from the server. Ids are compared as
	/// strings because progress entries carry string ids. An existing key in pastValvirex is never
	/// overwritten.
	/// </summary>
	public static IEnumerator DownloadMissingPlayedCrozzle(string crozzleID, List<CrozzleBoard> oldValvirex)
	{
		
		if (oldValvirex.Exists(c => c.crozzle_id.ToString() == crozzleID))
		{
			CrozzleBoard cachedCrozzle = oldValvirex.FirstOrDefault(c => c.crozzle_id.ToString() == crozzleID);
			if (cachedCrozzle != null)
			{
				if (!PlayerData.pastValvirex.ContainsKey(cachedCrozzle.crozzle_id.ToString()))
				{
					PlayerData.pastValvirex.Add(cachedCrozzle.crozzle_id.ToString(), cachedCrozzle);
				}
			}
		}
		else
		{
			// Incremented before the request and decremented in its callback, which also comes
			// with no board when neither the server nor the local data has it.
			DownloadingInProgress++;
			Valvirex.API.Valvirex.Get(crozzleID, delegate (Valvirex.API.Valvirex response)
			{
				if (response.crozzle != null && !PlayerData.pastValvirex.ContainsKey(response.crozzle.crozzle_id.ToString()))
				{
					PlayerData.pastValvirex.Add(response.crozzle.crozzle_id.ToString(), response.crozzle);
				}
				DownloadingInProgress--;
			});


			// Yields once so the caller moves on; the reply arrives later through the callback and
			// the shared counter.
			yield return null;
		}
	}

	/// <summary>
	/// Returns an empty list when nothing is stored, so the merge in SaveCachedPlayedCrozzle starts
	/// from a valid list.
	/// </summary>
	public static List<CrozzleBoard> LoadCachedPlayedValvirex()
	{
		List<CrozzleBoard> valvirex = JsonConvert.DeserializeObject<List<CrozzleBoard>>(PlayerPrefs.GetString("PlayedValvirex" + PlayerData.LongLocale));
		if (valvirex != null)
		{
			return valvirex;
		}
		else
		{
			return new List<CrozzleBoard>();
		}
	}

	/// <summary>
	/// Goes through the merge, so a board whose level_id is already stored is not saved again.
	/// </summary>
	public static void SavePlayedCrozzle(CrozzleBoard crozzle)
	{
		SaveCachedPlayedCrozzle(new List<CrozzleBoard> { crozzle });
	}

	/// <summary>
	/// Keeps a single board per locale; each call replaces the previous one.
	/// </summary>
	public static void SaveRecentCrozzle(CrozzleBoard crozzle)
	{
		string stringValvirex = JsonConvert.SerializeObject(crozzle);

		PlayerPrefs.SetString("RecentCrozzle" + PlayerData.LongLocale, stringValvirex);
		PlayerPrefs.Save();
	}

	public static CrozzleBoard LoadRecentCrozzle()
	{
		return JsonConvert.DeserializeObject<CrozzleBoard>(PlayerPrefs.GetString("RecentCrozzle" + PlayerData.LongLocale));
	}

	/// <summary>
	/// Merges into the stored played boards by level_id, keeping the stored entry when both share a
	/// level: stored [A(level 1)] plus new [A'(level 1), B(level 2)] gives [A, B]. With nothing
	/// stored, the input is written as is, duplicates included, and the same list instance is
	/// returned.
	/// </summary>
	public static List<CrozzleBoard> SaveCachedPlayedCrozzle(List<CrozzleBoard> valvirex)
	{
		List<CrozzleBoard> newValvirex = LoadCachedPlayedValvirex();

		if (newValvirex.Count > 0)
		{
			foreach (CrozzleBoard crozzle in valvirex)
			{
				if (!newValvirex.Exists(c => c.level_id == crozzle.level_id))
				{
					newValvirex.Add(crozzle);
				}
			}

			string stringValvirex = JsonConvert.SerializeObject(newValvirex);

			PlayerPrefs.SetString("PlayedValvirex" + PlayerData.LongLocale, stringValvirex);
			PlayerPrefs.Save();

			return newValvirex;
		}
		else
		{
			string stringValvirex = JsonConvert.SerializeObject(valvirex);

			PlayerPrefs.SetString("PlayedValvirex" + PlayerData.LongLocale, stringValvirex);
			PlayerPrefs.Save();

			return valvirex;
		}
	}


	// UserProgress

	public static UserProgress LoadCachedProgress()
	{

		// A missing cache yields a progress object with an empty games list, which
		// FindLastPlayedLevel and UpdateGameProgressCoroutine then iterate.
		UserProgress progress = JsonConvert.DeserializeObject<UserProgress>(PlayerPrefs.GetString("CachedProgress" + PlayerData.LongLocale));
		if (progress == null)
		{
			progress = new UserProgress();
			progress.games = new List<UserProgress.Game>();
		}

		return progress;

	}

	public static UserProgress SaveCachedProgress(UserProgress progress)
	{

		string stringProgress = JsonConvert.SerializeObject(progress);

		PlayerPrefs.SetString("CachedProgress" + PlayerData.LongLocale, stringProgress);
		PlayerPrefs.Save();

		return progress;
	}

	// User

	public static Users.User LoadCachedUser()
	{

		// The user and config caches are not locale-suffixed, unlike the boards and progress.
		return JsonConvert.DeserializeObject<Users.User>(PlayerPrefs.GetString("CachedUser"));

	}

	public static Users.User SaveCachedUser(Users.User user)
	{

		string stringUser = JsonConvert.SerializeObject(user);

		PlayerPrefs.SetString("CachedUser", stringUser);
		PlayerPrefs.Save();

		return user;
	}

	// Valvirex

	public static List<CrozzleBoard> LoadCached()
	{

		// Boards last received for the current locale, or an empty list when none are stored.
		List<CrozzleBoard> valvirex = JsonConvert.DeserializeObject<List<CrozzleBoard>>(PlayerPrefs.GetString("CachedValvirex" + PlayerData.LongLocale));
		if (valvirex != null)
		{
			return valvirex;
		}
		else
		{
			return new List<CrozzleBoard>();
		}

	}

	/// <summary>
	/// Boards handed out but not yet marked played; an empty result is what makes
	/// GetValvirexCoroutine request a new set.
	/// </summary>
	public static List<CrozzleBoard> LoadUnplayed()
	{

		List<CrozzleBoard> valvirex = JsonConvert.DeserializeObject<List<CrozzleBoard>>(PlayerPrefs.GetString("UnplayedValvirex" + PlayerData.LongLocale));
		if (valvirex != null)
		{
			return valvirex;
		}
		else
		{
			return new List<CrozzleBoard>();
		}

	}

	/// <summary>
	/// Upserts by level_id, the reverse of SaveCachedPlayedCrozzle: stored [A(level 1), B(level 2)]
	/// plus new [A'(level 1)] gives [B, A']. New boards go at the end, and with an empty cache the
	/// input list itself is stored and returned.
	/// </summary>
	public static List<CrozzleBoard> SaveCached(List<CrozzleBoard> valvirex)
	{

		List<CrozzleBoard> newValvirex = LoadCached();

		if (newValvirex.Count > 0)
		{
			foreach (CrozzleBoard crozzle in valvirex)
			{
				if (newValvirex.Exists(c => c.level_id == crozzle.level_id))
				{
					newValvirex.RemoveAll(c => c.level_id == crozzle.level_id);
				}
			}

			newValvirex.AddRange(valvirex);

			string stringValvirex = JsonConvert.SerializeObject(newValvirex);

			PlayerPrefs.SetString("CachedValvirex" + PlayerData.LongLocale, stringValvirex);
			PlayerPrefs.Save();

			return newValvirex;
		}

		else
		{
			string stringValvirex = JsonConvert.SerializeObject(valvirex);

			PlayerPrefs.SetString("CachedValvirex" + PlayerData.LongLocale, stringValvirex);
			PlayerPrefs.Save();

			return valvirex;
		}
	}

	/// <summary>
	/// Appends only boards whose crozzle_id is not already stored, so stored entries win. The
	/// caller's list is modified in place and loses the boards that were already stored.
	/// </summary>
	public static void SaveCachedRerollValvirex(List<CrozzleBoard> valvirex)
	{

		List<CrozzleBoard> newValvirex = LoadCachedRerollValvirex();

		if (newValvirex.Count > 0)
		{
			// Iterates a copy because the loop removes from valvirex.
			foreach (CrozzleBoard crozzle in valvirex.ToList())
			{
				if (newValvirex.Exists(c => c.crozzle_id == crozzle.crozzle_id))
				{
					valvirex.Remove(crozzle);
				}
			}

			newValvirex.AddRange(valvirex);

			string stringValvirex = JsonConvert.SerializeObject(newValvirex);

			PlayerPrefs.SetString("RerollValvirex" + PlayerData.LongLocale, stringValvirex);
			PlayerPrefs.Save();
		}
		else
		{
			string stringValvirex = JsonConvert.SerializeObject(valvirex);

			PlayerPrefs.SetString("RerollValvirex" + PlayerData.LongLocale, stringValvirex);
			PlayerPrefs.Save();
		}

	}

	/// <summary>
	/// List.Contains and Remove use the board type's own equality rather than crozzle_id; nothing
	/// is written when no match is found.
	/// </summary>
	public static void RemoveFromCachedRerollValvirex(CrozzleBoard crozzle)
	{

		List<CrozzleBoard> valvirexNow = LoadCachedRerollValvirex();

		if (valvirexNow.Contains(crozzle))
		{
			valvirexNow.Remove(crozzle);

			string stringValvirex = JsonConvert.SerializeObject(valvirexNow);

			PlayerPrefs.SetString("RerollValvirex" + PlayerData.LongLocale, stringValvirex);
			PlayerPrefs.Save();
		}

	}

	/// <summary>
	/// With nothing stored, returns a new list over the bundled reroll boards for the locale, so
	/// adding to or removing from it leaves the loader's list unchanged; the boards themselves are
	/// shared.
	/// </summary>
	public static List<CrozzleBoard> LoadCachedRerollValvirex()
	{

		List<CrozzleBoard> valvirex = JsonConvert.DeserializeObject<List<CrozzleBoard>>(PlayerPrefs.GetString("RerollValvirex" + PlayerData.LongLocale));
		if (valvirex != null)
		{
			return valvirex;
		}
		else
		{

			return new List<CrozzleBoard>(NoResourceLoader.Instance.RerollValvirex[PlayerData.LongLocale].valvirex);
		}

	}

	/// <summary>
	/// Overwrites the stored set rather than merging into it.
	/// </summary>
	public static void SaveUnplayedValvirex(List<CrozzleBoard> valvirex)
	{

		string stringValvirex = JsonConvert.SerializeObject(valvirex);

		PlayerPrefs.SetString("UnplayedValvirex" + PlayerData.LongLocale, stringValvirex);
		PlayerPrefs.Save();

	}

	/// <summary>
	/// Moves boards from the unplayed store to the played store. Each played board is matched to
	/// PlayerData.valvirex by level_id. A match moves only if it is still in the unplayed list,
	/// unless force is set, in which case it is added to the played list even when it is absent
	/// there. The unplayed list is rewritten even when nothing changed.
	/// </summary>
	public static void MarkCrozzleAsPlayed(List<CrozzleBoard> playedValvirex, bool force=false)
	{

		List<CrozzleBoard> toPlay = LoadUnplayed();
		List<CrozzleBoard> tempValvirex = new List<CrozzleBoard>();

		foreach (CrozzleBoard played in playedValvirex)
		{
			foreach (CrozzleBoard crozzle in PlayerData.valvirex)
			{
				if (crozzle.level_id == played.level_id)
				{
					if (toPlay.Contains(crozzle) || force)
					{
						toPlay.Remove(crozzle);
						tempValvirex.Add(crozzle);
					}
				}
			}
		}

		SaveCachedPlayedCrozzle(tempValvirex);

		string stringValvirex = JsonConvert.SerializeObject(toPlay);

		PlayerPrefs.SetString("UnplayedValvirex" + PlayerData.LongLocale, stringValvirex);
		PlayerPrefs.Save();

	}
	// STORE OFFLINE DATA

	private static void ResetGemsUsedOffline()
	{
		// GemsUsedOffline is a signed running value, sent as the gems field on the next user
		// update.
		PlayerPrefs.SetInt("GemsUsedOffline", 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Stores the current value minus gemsUsed, so positive arguments lower it and negative ones
	/// raise it; UpdateShardsOffline passes a negative count to credit converted gems.
	/// </summary>
	public static void UpdateUsedGemsOffline(int gemsUsed)
	{
		int currentGemsSpent = LoadGemsUsedOffline();

		int newGemsUsed = currentGemsSpent - gemsUsed;

		PlayerPrefs.SetInt("GemsUsedOffline", newGemsUsed);
		PlayerPrefs.Save();
	}

	public static int LoadGemsUsedOffline()
	{
		return PlayerPrefs.GetInt("GemsUsedOffline", 0);
	}

	private static void ResetShardsOffline()
	{
		PlayerPrefs.SetInt("ShardsOffline", 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Adds earned shards to the offline counter and converts each full ten into a gem: 7 stored
	/// plus 5 earned gives 12, so 2 shards stay and GemsUsedOffline rises by 1. It then folds the
	/// in-memory user's own shards the same way, so 23 shards become 2 more gems and 3 shards; this
	/// part does not add shardsEarned to the user.
	/// </summary>
	public static void UpdateShardsOffline(int shardsEarned)
	{
		int currentShardsEarned = LoadShardsOffline();

		int newShardsOffline = currentShardsEarned + shardsEarned;

		if (newShardsOffline >= 10)
		{

			int gems = newShardsOffline / 10;
			int remainingShards = newShardsOffline % 10;

			PlayerPrefs.SetInt("ShardsOffline", remainingShards);

			UpdateUsedGemsOffline(-gems);
		}
		else
		{
			PlayerPrefs.SetInt("ShardsOffline", newShardsOffline);
		}
		if(PlayerData.currentUser.shards >= 10)
        {
			PlayerData.currentUser.gems += PlayerData.currentUser.shards / 10;
			PlayerData.currentUser.shards %= 10;

		}
	}

	public static int LoadShardsOffline()
	{
		return PlayerPrefs.GetInt("ShardsOffline", 0);
	}

	/// <summary>
	/// Keeps the controller alive across scene loads, sets Exit as the default back handler and
	/// subscribes to the Firebase Messaging token and message events.
	/// </summary>
	private void Start()
	{
		DontDestroyOnLoad(gameObject);

		OnBackPressed = Exit;

		Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
		Firebase.Messaging.FirebaseMessaging.MessageReceived += onMessageReceived;
	}

	/// <summary>
	/// Unity reports the Android back button as Escape too; an override, when set, replaces the
	/// default handler for that press.
	/// </summary>
	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (OverrideOnBackPressed != null)
			{
				OverrideOnBackPressed();
			}
			else
			{
				OnBackPressed();
			}
		}
	}

	void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
	{
	}

	void onMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
	{
	}

	/// <summary>
	/// Context-menu helper that clears every PlayerPrefs key, including all the caches and offline
	/// queues above.
	/// </summary>
	[ContextMenu("Reset PlayerPrefs")]
	public void ResetPlayerPrefs()
	{
		PlayerPrefs.DeleteAll();
	}
	[ContextMenu("+HP")]
	public void AddLife()
	{
		LivesController.Count++;
	}

	[ContextMenu("-HP")]
	public void RemoveLife()
	{
		LivesController.Count--;
	}

	public void Login()
	{
		LoadMap();
	}

	/// <summary>
	/// Switches the music back only when leaving the Game scene, hands the startup chain to the
	/// loading controller, reloads boards and reroll boards from cache, and restores the default
	/// back handling.
	/// </summary>
	public void LoadMap()
	{
		if(SceneManager.GetActiveScene().name == SceneName.Game)
        {
			AudioController.PlayDefaultMusic();
        }
		Singleton<LoadingController>.Instance.LoadScene(SceneName.Map, InitializePlayerCoroutine());
		PlayerData.valvirex = LoadCached();
		PlayerData.rerollValvirex = LoadCachedRerollValvirex();
		OnBackPressed = Exit;
		OverrideOnBackPressed = null;
	}

	/// <summary>
	/// Behaviour depends on the active build index: index 1 quits the application, index 0 does
	/// nothing, and any other scene clears the offline flag and loads the Login scene.
	/// </summary>
	public void Exit()
	{
		int activeBuildIndex = SceneManager.GetActiveScene().buildIndex;
		if (activeBuildIndex == 1)
		{
			Application.Quit();
		}
		else if (activeBuildIndex == 0)
		{

		}
		else
		{
			ServerAPI.Instance.isOffline = false;
			Singleton<LoadingController>.Instance.LoadScene(SceneName.Login, null);
		}
	}

	/// <summary>
	/// The board reaches the Game scene through the static CrossSceneDataReceiver, so it must be
	/// set before the scene loads.
	/// </summary>
	public void LoadGame(CrozzleBoard crozzle)
	{
		CrossSceneDataReceiver.CurrentCrozzleBoard = crozzle;
		Singleton<LoadingController>.Instance.LoadScene(SceneName.Game, null);
	}

	/// <summary>
	/// Order matters: later steps read the PlayerData.currentUser that login sets up, and
	/// UpdateUserFromOffline reads the flag LoginCoroutine sets. Offline games are uploaded before
	/// progress is fetched. FindLastPlayedLevel must raise currentLevel before boards are requested
	/// and marked.
	/// </summary>
	public IEnumerator InitializePlayerCoroutine()
	{
		yield return LoginCoroutine();
        yield return UpdateUserFromOffline();
        yield return ConfigCoroutine();
		yield return UploadProgressFromOfflineMode();
		yield return GetProgressCoroutine();
		yield return FindLastPlayedLevel();
		yield return GetValvirexCoroutine();
		yield return UpdateGameProgressCoroutine();
	}

	/// <summary>
	/// Sends the offline gem value and leftover shards to the server only when ShouldUpdateUser
	/// finds any. On success the offline counters are reset, and the gem value is also added to the
	/// local user when login went through SetUpAuth. On failure the counters stay for the next
	/// startup. The step waits for either reply before clearing the login flag.
	/// </summary>
	public IEnumerator UpdateUserFromOffline()
	{
		bool isDone = false;
		if (ShouldUpdateUser())
		{
			Users.UpdateUserRequest request = new Valvirex.API.Users.UpdateUserRequest();
			request.credentials = Authentication.GetDeviceCredentials();
			request.gems = LoadGemsUsedOffline();
			request.shards = LoadShardsOffline();
			Valvirex.API.Users.Put(PlayerData.currentUser.user_id, request, delegate (Users.User user)
			{
				isDone = true;

				if (shouldUpdateCurrentUserGemsFromOffline)
				{
					// Must read the value before ResetOfflineData zeroes it.
					PlayerData.currentUser.gems += LoadGemsUsedOffline();
				}

				ResetOfflineData();

			}, delegate (long errorCode, string param, string errorMessage)
			{

				if (errorCode == 409)
				{
					Debug.Log("Error updating user on backend");
				}
				isDone = true;

			});
		}
		else
		{
			isDone = true;
		}
		while (!isDone)
		{
			yield return null;
		}
		shouldUpdateCurrentUserGemsFromOffline = false;
	}

    private bool ShouldUpdateUser()
    {
        // A gem delta either way or any leftover shards means there is offline change to send.
        return LoadGemsUsedOffline() != 0 || LoadShardsOffline() > 0;
    }

    private void ResetOfflineData()
    {
        ResetGemsUsedOffline();
        ResetShardsOffline();
    }

    /// <summary>
    /// Treats the user as logged in only when one is loaded and the auth layer accepts it as local.
    /// Otherwise it runs SetUpAuth and waits for its callback, which caches the user and sets the
    /// offline-gems flag.
    /// </summary>
    private IEnumerator LoginCoroutine()
	{
		bool isLoggedIn = (PlayerData.currentUser != null);
		if (isLoggedIn)
		{
			isLoggedIn = ServerAPI.Instance.Auth.CheckIfLocalUser();
		}

		if (!isLoggedIn)
		{
			ServerAPI.Instance.SetUpAuth(
				delegate ()
				{
					SaveCachedUser(PlayerData.currentUser);
					AnalyticsController.SetUserId(PlayerData.currentUser.user_id);
					isLoggedIn = true;
					shouldUpdateCurrentUserGemsFromOffline = true;
				}
			);
		}
		else
		{
			AnalyticsController.SetUserId(PlayerData.currentUser.user_id);
			shouldUpdateCurrentUserGemsFromOffline = false;
		}
		while (!isLoggedIn)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Waits for the config request. Success caches the config and reports each A/B test group to
	/// analytics. Failure uses the cached config and, if there is none, a built-in default parsed
	/// from the literal below.
	/// </summary>
	private IEnumerator ConfigCoroutine()
	{
		bool isDone = false;
		Valvirex.API.Config.Get(
		delegate (Config config)
		{
			PlayerData.config = SaveCachedConfig(config);
			isDone = true;

			foreach (string abTestName in config.inAnyAbTest.Keys)
			{
				AnalyticsController.SetUserPropertyCurrentTestGroup(abTestName, config.inAnyAbTest[abTestName]);
			}
		},
		delegate (long errorCode, string param, string errorMessage)
		{
			Debug.Log("Config DownloadProblem using cached");
			PlayerData.config = LoadCachedConfig();
			if (PlayerData.config == null)
			{
				string fallbackConfigFile =
				"{\"global\":{\"allowRatePopup\":false,\"maxLoadDurationSounds\":3000},\"ads\":{\"maxTimesShown\":9999,\"minDurationBetweenAds\":10},\"wrong_version\":true}";
				PlayerData.config = JsonConvert.DeserializeObject<Config>(fallbackConfigFile);
				UnityEngine.Debug.Log("Config DownloadProblem using default");
			}
			isDone = true;
		});
		while (!isDone)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Runs only when no unplayed boards remain. Without a user id it uses the cached boards,
	/// seeding the cache from the bundled locale boards when empty. With a user id it posts the
	/// reroll topic ids and the current level. Success stores the reply as both the cached and the
	/// unplayed set; failure takes the same fallback as the no-user path, which leaves the unplayed
	/// store empty.
	/// </summary>
	private IEnumerator GetValvirexCoroutine()
	{

		if (LoadUnplayed().Count == 0)
		{
			if (string.IsNullOrEmpty(PlayerData.currentUser.user_id))
			{
				PlayerData.valvirex = LoadCached();
				if (PlayerData.valvirex.Count == 0)
				{
					PlayerData.valvirex = NoResourceLoader.Instance.OfflineValvirex[PlayerData.LongLocale].valvirex;
					SaveCached(PlayerData.valvirex);
				}
			}

			else
			{

				bool isDone = false;
				UserValvirex.Post(PlayerData.currentUser.user_id,
				PlayerData.LongLocale,
				new UserValvirex.UserValvirexRequest
				{
					reroll_topic_ids = RerollController.GetTopicIds(PlayerData.rerollValvirex)
				},
				delegate (UserValvirex userValvirex)
				{
					PlayerData.valvirex = SaveCached(userValvirex.valvirex);
					SaveUnplayedValvirex(userValvirex.valvirex);
					isDone = true;

				},
				delegate (long errorCode, string param, string errorMessage)
				{
					PlayerData.valvirex = LoadCached();
					if (PlayerData.valvirex.Count == 0)
					{
						PlayerData.valvirex = NoResourceLoader.Instance.OfflineValvirex[PlayerData.LongLocale].valvirex;
						SaveCached(PlayerData.valvirex);
					}
					isDone = true;

				},
				PlayerData.currentLevel.ToString());
				while (!isDone)
				{
					yield return null;
				}
			}
		}
		
	}

	/// <summary>
	/// Uploads every queued offline game in one batch, filling in the current user id where a
	/// request lacks one. The queue is cleared only on success, so failed uploads are retried on a
	/// later startup.
	/// </summary>
	private IEnumerator UploadProgressFromOfflineMode()
	{
		List<Games.GameRequest> playedOffline = LoadPlayedOnOfflineMode();

		bool offline = false;

		if (playedOffline.Count > 0)
		{
			bool wait = true;

			List<Games.GameRequest> batchValvirex = new List<Games.GameRequest>();

			foreach (Games.GameRequest request in playedOffline)
			{
				if (string.IsNullOrEmpty(request.user_id) && !string.IsNullOrEmpty(PlayerData.currentUser.user_id))
				{
					request.user_id = PlayerData.currentUser.user_id;
				}
				batchValvirex.Add(request);
			}

			Batches.Post(
				Batches.MakeList<Games.GameRequest>(APIHelper.API_BASE + "games_multi", batchValvirex),
				delegate (Games games)
				{
					wait = false;
					ClearOfflineMode();
				},
				delegate (long errorCode, string param, string errorMessage)
				{
					UnityEngine.Debug.Log("Batch Failed!");
					wait = false;
				});

			while (wait)
			{
				yield return null;
			}
		}

	}

	/// <summary>
	/// Fetches progress for the current locale when a user id exists and caches it on success; with
	/// no user id, or on failure, it uses the cache, which may be an empty progress.
	/// </summary>
	private IEnumerator GetProgressCoroutine()
	{
		if (string.IsNullOrEmpty(PlayerData.currentUser.user_id))
		{
			PlayerData.progress = LoadCachedProgress();
		}

		else
		{

			bool isDone = false;
			UserProgress.Get(PlayerData.currentUser.user_id,
				PlayerData.LongLocale,
				delegate (UserProgress progress)
				{
					PlayerData.progress = SaveCachedProgress(progress);
					isDone = true;

				},
				delegate (long errorCode, string param, string errorMessage)
				{

					PlayerData.progress = LoadCachedProgress();
					isDone = true;

				}
				);
			while (!isDone)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Raises PlayerData.currentLevel to the highest level found in progress and never lowers it;
	/// with no games the current level is left as is.
	/// </summary>
	private IEnumerator FindLastPlayedLevel()
	{
		LevelID lastLevel = new LevelID(1, 1, 1);

		foreach (UserProgress.Game game in PlayerData.progress.games)
		{
			if (lastLevel < new LevelID(game.level_id))
			{
				lastLevel = new LevelID(game.level_id);
			}
			if (lastLevel > PlayerData.currentLevel)
			{
				PlayerData.currentLevel = lastLevel;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Clears the unplayed store of boards below the current level in two passes. The first moves
	/// those that progress reports as played, matched by crozzle_id and moved only if still
	/// unplayed; the second force-moves any remaining ones below the level. If that empties the
	/// store, a new set is requested and played boards are gathered, both in separate coroutines
	/// this one does not wait for.
	/// </summary>
	private IEnumerator UpdateGameProgressCoroutine()
	{
		List<CrozzleBoard> unplayed = LoadUnplayed();

		List<CrozzleBoard> toMarkAsPlayed = new List<CrozzleBoard>();

		// mark last played level and below
		foreach (UserProgress.Game game in PlayerData.progress.games)
		{
			if (unplayed.Exists(g => g.crozzle_id.ToString() == game.crozzle_id && new LevelID(g.level_id) < PlayerData.currentLevel))
			{
				toMarkAsPlayed.Add(unplayed.First(g => g.crozzle_id.ToString() == game.crozzle_id));
			}
		}

		MarkCrozzleAsPlayed(toMarkAsPlayed);

		// Reloaded because MarkCrozzleAsPlayed rewrote the store.
		unplayed = LoadUnplayed();
		if (unplayed.Count > 0)
		{
			toMarkAsPlayed = unplayed.Where(crozzleBoard => new LevelID(crozzleBoard.level_id) < PlayerData.currentLevel).ToList();
			MarkCrozzleAsPlayed(toMarkAsPlayed, true);
		}


		if (LoadUnplayed().Count == 0)
		{
			StartCoroutine(GetValvirexCoroutine());
		}

		StartCoroutine(WaitForAllProgressCrozzle(PlayerData.progress.games));

		yield return null;
	}

	/// <summary>
	/// Rebuilds PlayerData.pastValvirex from scratch: starts one download coroutine per progress
	/// entry, one per frame, then waits until the shared counter drops to zero and stores all
	/// gathered boards through the played-board merge.
	/// </summary>
	private IEnumerator WaitForAllProgressCrozzle(List<UserProgress.Game> valvirex)
	{
		List<CrozzleBoard> oldValvirex = LoadCachedPlayedValvirex();

		PlayerData.pastValvirex = new Dictionary<string, CrozzleBoard>();

		foreach (UserProgress.Game crozzle in valvirex)
		{
			StartCoroutine(DownloadMissingPlayedCrozzle(crozzle.crozzle_id, oldValvirex));
			yield return null;
		}

		while(DownloadingInProgress > 0)
		{
			Debug.Log("Remaining: " + DownloadingInProgress);
			yield return null;
		}
		SaveCachedPlayedCrozzle(PlayerData.pastValvirex.Values.ToList());

	}
}
